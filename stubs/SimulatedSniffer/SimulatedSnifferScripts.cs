/*
 * Stand-in for the sniffer device (part of SimulatedSniffer): its script slots. It stores the
 * sender and responder slots the PC uploads and answers a slot request with one ScriptSlotAnswer
 * per slot of the asked kind, empty slots included. It does not run the slots: it is a stand-in,
 * not firmware.
 */
namespace SnifferSimulation
{
    using System.Collections.Generic;
    using Calmelia.CanSnifferModel;

    public partial class SimulatedSniffer
    {
        private readonly Dictionary<ScriptSlotKinds, FrameScriptSlot[]> scriptSlots = new Dictionary<ScriptSlotKinds, FrameScriptSlot[]>
        {
            { ScriptSlotKinds.Sender, new FrameScriptSlot[ConstValues.MaxValidSenders] },
            { ScriptSlotKinds.Responder, new FrameScriptSlot[ConstValues.MaxValidSenders] }
        };

        partial void OnOtherFrame(FrameLLC frame)
        {
            var slot = frame as FrameScriptSlot;
            if (slot != null && !slot.Answer && slot.SlotNumber < ConstValues.MaxValidSenders)
                scriptSlots[slot.Kind][slot.SlotNumber] = slot;
            var request = frame as FrameScriptSlotRequest;
            if (request == null)
                return;
            FrameScriptSlot[] slots = scriptSlots[request.Kind];
            for (byte i = 0; i < slots.Length; i++)
            {
                FrameScriptSlot stored = slots[i] ?? new FrameScriptSlot { Kind = request.Kind, SlotNumber = i };
                SendToPc(FrameScriptSlot.FromPayload(stored.Payload, true));
            }
        }
    }
}
