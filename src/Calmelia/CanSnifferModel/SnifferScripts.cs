/*
 * Device script slots: a sniffer that runs scripts (ATMX965) keeps senders and responders in
 * numbered slots and runs them itself. Modules (senders, responders, parameter senders) get a slot
 * number from their list, upload their settings into it and can check the device's copy. The
 * requester asks the device for its sender slots; the validator re-sends what differs.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public static class ConstValues
    {
        /// <summary>
        /// Number of device script slots of each kind (senders, responders).
        /// </summary>
        public const byte MaxValidSenders = 16;
    }

    /// <summary>
    /// Something that works differently while the device runs scripts.
    /// </summary>
    public interface ISnifferScriptable
    {
        bool Script { get; set; }
    }

    /// <summary>
    /// A module that can run in a device script slot: ScriptNumber is its slot, valid when below
    /// MaxScriptNumber.
    /// </summary>
    public interface IModuleSnifferScriptable
    {
        bool Script { get; set; }

        byte ScriptNumber { get; set; }

        byte MaxScriptNumber { set; }

        /// <summary>
        /// True when the module should run (on the device, in script mode).
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Stores the module's settings in its slot, when the slot is valid.
        /// </summary>
        void SendConfigurationFrame();
    }

    /// <summary>
    /// A cyclic sender driven by the timer's ticks.
    /// </summary>
    public interface ISendRunner
    {
        void Run(object sender, TimeEventArgs e);

        bool IsRunning { get; set; }

        int SendingNumber { get; }
    }

    /// <summary>
    /// A cyclic sender whose device slot can be checked against the device's answer.
    /// </summary>
    public interface ISnifferSciptableWithValidation : IModuleSnifferScriptable, ISendRunner
    {
        /// <summary>
        /// False when the device's slots (ScriptSlotAnswer frames) do not hold the module's
        /// settings.
        /// </summary>
        bool Validate(IEnumerable<FrameLLC> frames);
    }

    public class ConfigurationReceivedEventArgs : EventArgs
    {
        public ConfigurationReceivedEventArgs(List<FrameLLC> frameList)
        {
            FrameList = frameList;
        }

        public List<FrameLLC> FrameList { get; private set; }
    }

    /// <summary>
    /// Asks the device for its script slots and reports the whole answer.
    /// </summary>
    public abstract class SnifferScriptRequester : IFrameGetable<FrameLLC>
    {
        public event EventHandler<ConfigurationReceivedEventArgs> ConfigurationReceived;

        public abstract void Send();

        /// <summary>
        /// Drops an answer that is not complete yet.
        /// </summary>
        public abstract void Reset();

        public abstract void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e);

        protected void OnConfigurationReceived(List<FrameLLC> frames)
        {
            ConfigurationReceived?.Invoke(this, new ConfigurationReceivedEventArgs(frames));
        }
    }

    /// <summary>
    /// Asks for the sender slots; when all slots have been answered within the timeout, raises
    /// ConfigurationReceived with them, ordered by slot.
    /// </summary>
    public class SnifferSendingScriptRequester : SnifferScriptRequester
    {
        private readonly IFrameLLCSender frameLLCSender;
        private readonly int maxValidSenders;
        private readonly int timeout;
        private readonly Stopwatch sinceRequest = new Stopwatch();
        private readonly Dictionary<byte, FrameScriptSlot> slots = new Dictionary<byte, FrameScriptSlot>();
        private readonly object synchObject = new object();
        private bool waiting;

        public SnifferSendingScriptRequester(IFrameLLCSender frameLLCSender, int maxValidSenders, int timeout)
        {
            this.frameLLCSender = frameLLCSender;
            this.maxValidSenders = maxValidSenders;
            this.timeout = timeout;
        }

        public override void Send()
        {
            lock (synchObject)
            {
                slots.Clear();
                waiting = true;
                sinceRequest.Restart();
            }
            frameLLCSender.Send(new FrameScriptSlotRequest { Kind = ScriptSlotKinds.Sender });
        }

        public override void Reset()
        {
            lock (synchObject)
            {
                slots.Clear();
                waiting = false;
            }
        }

        public override void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            List<FrameLLC> complete = null;
            lock (synchObject)
            {
                foreach (var slot in e.Frames.OfType<FrameScriptSlot>())
                {
                    if (!waiting || sinceRequest.ElapsedMilliseconds > timeout)
                    {
                        slots.Clear();
                        waiting = false;
                        break;
                    }
                    if (slot.Answer && slot.Kind == ScriptSlotKinds.Sender && slot.SlotNumber < maxValidSenders)
                        slots[slot.SlotNumber] = slot;
                    if (slots.Count == maxValidSenders)
                    {
                        complete = slots.OrderBy(x => x.Key).Select(x => (FrameLLC)x.Value).ToList();
                        slots.Clear();
                        waiting = false;
                        break;
                    }
                }
            }
            if (complete != null)
                OnConfigurationReceived(complete);
        }
    }

    /// <summary>
    /// Compares the device's slots with the modules: a module in script mode whose slot differs
    /// uploads its settings again, and an enabled slot that no module owns is switched off.
    /// </summary>
    public class SnifferScriptConsistencyValidator
    {
        private readonly IFrameLLCSender frameLLCSender;

        public SnifferScriptConsistencyValidator(IFrameLLCSender frameLLCSender)
        {
            this.frameLLCSender = frameLLCSender;
        }

        public void Validate(IEnumerable<FrameLLC> deviceFrames, IEnumerable<ISnifferSciptableWithValidation> modules)
        {
            var scripted = modules.Where(x => x.Script).ToList();
            foreach (var module in scripted)
            {
                if (!module.Validate(deviceFrames))
                    module.SendConfigurationFrame();
            }
            foreach (var slot in deviceFrames.OfType<FrameScriptSlot>())
            {
                if (slot.Enabled && !scripted.Any(x => x.ScriptNumber == slot.SlotNumber))
                    frameLLCSender.Send(new FrameScriptSlot { Kind = slot.Kind, SlotNumber = slot.SlotNumber });
            }
        }
    }
}
