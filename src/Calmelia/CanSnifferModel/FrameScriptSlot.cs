/*
 * The device's script slots on the wire. A sniffer that runs scripts (ATMX965) keeps
 * ConstValues.MaxValidSenders sender slots and as many responder slots and runs them itself.
 * FrameScriptSlot (type ScriptSlot from the PC, ScriptSlotAnswer from the device) has the payload
 *   kind (0 sender, 1 responder), slot number,
 *   flags (bit 0 enabled, bit 1 header trigger, bit 2 data trigger, bit 3 remote trigger),
 *   interval (4 bytes, ms, LSB first),
 *   length of the sent frame, the sent frame as a FrameCanData payload,
 *   length of the trigger frame, the trigger frame as a FrameCanData payload (responders; else 0).
 * FrameScriptSlotRequest (ScriptSlotRequest) has one byte, the kind: the device answers with one
 * ScriptSlotAnswer per slot of that kind, empty slots included.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public enum ScriptSlotKinds : byte
    {
        Sender = 0,
        Responder = 1
    }

    [Serializable]
    public class FrameScriptSlot : FrameLLC
    {
        /// <summary>
        /// True for the device's report of a slot, false for the PC's configuration of it.
        /// </summary>
        public bool Answer { get; set; }

        public ScriptSlotKinds Kind { get; set; }

        public byte SlotNumber { get; set; }

        public bool Enabled { get; set; }

        public bool HeaderTrigger { get; set; }

        public bool DataTrigger { get; set; }

        public bool RemoteTrigger { get; set; }

        /// <summary>
        /// Sending period of a sender in ms.
        /// </summary>
        public uint Interval { get; set; }

        /// <summary>
        /// The frame the slot sends; null for an empty slot.
        /// </summary>
        public FrameCanData Frame { get; set; }

        /// <summary>
        /// The frame a responder slot answers; null for senders.
        /// </summary>
        public FrameCanData Trigger { get; set; }

        public override byte FrameType => Answer ? FrameTypes.ScriptSlotAnswer : FrameTypes.ScriptSlot;

        public override byte[] Payload
        {
            get
            {
                var payload = new List<byte>
                {
                    (byte)Kind,
                    SlotNumber,
                    (byte)((Enabled ? 1 : 0) | (HeaderTrigger ? 2 : 0) | (DataTrigger ? 4 : 0) | (RemoteTrigger ? 8 : 0))
                };
                payload.AddRange(BitConverter.GetBytes(Interval));
                foreach (var frame in new[] { Frame, Trigger })
                {
                    byte[] framePayload = frame?.Payload ?? new byte[0];
                    payload.Add((byte)framePayload.Length);
                    payload.AddRange(framePayload);
                }
                return payload.ToArray();
            }
        }

        /// <summary>
        /// Reads a payload written by Payload; null when it is broken.
        /// </summary>
        public static FrameScriptSlot FromPayload(byte[] payload, bool answer)
        {
            if (payload.Length < 9 || payload[0] > (byte)ScriptSlotKinds.Responder)
                return null;
            var slot = new FrameScriptSlot
            {
                Answer = answer,
                Kind = (ScriptSlotKinds)payload[0],
                SlotNumber = payload[1],
                Enabled = (payload[2] & 1) != 0,
                HeaderTrigger = (payload[2] & 2) != 0,
                DataTrigger = (payload[2] & 4) != 0,
                RemoteTrigger = (payload[2] & 8) != 0,
                Interval = BitConverter.ToUInt32(payload, 3)
            };
            int index = 7;
            var frames = new FrameCanData[2];
            for (int i = 0; i < 2; i++)
            {
                if (index >= payload.Length || index + 1 + payload[index] > payload.Length)
                    return null;
                int length = payload[index];
                if (length > 0)
                {
                    var framePayload = new byte[length];
                    Array.Copy(payload, index + 1, framePayload, 0, length);
                    if ((frames[i] = FrameCanData.FromPayload(framePayload, FrameSources.Out)) == null)
                        return null;
                }
                index += 1 + length;
            }
            if (index != payload.Length)
                return null;
            slot.Frame = frames[0];
            slot.Trigger = frames[1];
            return slot;
        }

        /// <summary>
        /// True when the other frame describes the same slot with the same settings.
        /// </summary>
        public bool SameConfiguration(FrameScriptSlot other)
        {
            return other != null && Payload.SequenceEqual(other.Payload);
        }
    }

    [Serializable]
    public class FrameScriptSlotRequest : FrameLLC
    {
        public ScriptSlotKinds Kind { get; set; }

        public override byte FrameType => FrameTypes.ScriptSlotRequest;

        public override byte[] Payload => new[] { (byte)Kind };

        public static FrameScriptSlotRequest FromPayload(byte[] payload)
        {
            if (payload.Length != 1 || payload[0] > (byte)ScriptSlotKinds.Responder)
                return null;
            return new FrameScriptSlotRequest { Kind = (ScriptSlotKinds)payload[0] };
        }
    }
}
