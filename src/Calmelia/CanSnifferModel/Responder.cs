/*
 * Answers received frames: while running, a received frame that passes every enabled trigger
 * (header equal to ReceiveHeader, data equal to ReceiveData, remote request) is answered with the
 * frame SendHeader/SendData. Header and data texts follow StringConversion. While the device runs
 * scripts and the responder has a valid slot, the device answers instead and the responder only
 * uploads its settings.
 */
namespace Calmelia.CanSnifferModel
{
    using System.Linq;

    /// <summary>
    /// Answers are sent from the thread that calls GetFrames, one per matching frame, so a batch
    /// with three matching frames sends three answers.
    /// </summary>
    public class Responder : SendRunner, IFrameGetable<FrameLLC>
    {
        private string receiveHeader = string.Empty;
        private string receiveData = string.Empty;
        private string sendHeader = string.Empty;
        private string sendData = string.Empty;
        /// <summary>
        /// Header matching is on by default, so a new responder reacts to its receive header alone
        /// until other triggers are switched on.
        /// </summary>
        private bool headerTrigger = true;
        private bool dataTrigger;
        private bool remoteTrigger;

        public Responder(IFrameLLCSender frameLLCSender) : base(frameLLCSender)
        {
        }

        public string ReceiveHeader
        {
            get { return receiveHeader; }
            // Null becomes an empty string, so the field never holds null when it is parsed in
            // Matches, CreateResponse or CreateSlotFrame.
            set { SetSetting(ref receiveHeader, value ?? string.Empty, nameof(ReceiveHeader)); }
        }

        public string ReceiveData
        {
            get { return receiveData; }
            set { SetSetting(ref receiveData, value ?? string.Empty, nameof(ReceiveData)); }
        }

        public string SendHeader
        {
            get { return sendHeader; }
            set { SetSetting(ref sendHeader, value ?? string.Empty, nameof(SendHeader)); }
        }

        public string SendData
        {
            get { return sendData; }
            set { SetSetting(ref sendData, value ?? string.Empty, nameof(SendData)); }
        }

        public bool HeaderTrigger
        {
            get { return headerTrigger; }
            set { SetSetting(ref headerTrigger, value, nameof(HeaderTrigger)); }
        }

        public bool DataTrigger
        {
            get { return dataTrigger; }
            set { SetSetting(ref dataTrigger, value, nameof(DataTrigger)); }
        }

        public bool RemoteTrigger
        {
            get { return remoteTrigger; }
            set { SetSetting(ref remoteTrigger, value, nameof(RemoteTrigger)); }
        }

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            // When the device runs the slot it answers by itself, so answering here as well would
            // put two answers on the bus.
            if (!IsRunning || RunsOnDevice)
                return;
            // Only In frames are checked, so an Out frame, this responder's own answer included,
            // never triggers another answer.
            foreach (var frame in e.Frames.OfType<FrameCanData>().Where(x => x.FrameSource == FrameSources.In).ToList())
            {
                // SendingNumber counts only the answers that Send reported as sent.
                if (Matches(frame) && FrameLLCSender.Send(CreateResponse()))
                    SendingNumber++;
            }
        }

        private bool Matches(FrameCanData frame)
        {
            // With every trigger off nothing matches; without this check the conditions below
            // would all hold and every received frame would be answered.
            if (!headerTrigger && !dataTrigger && !remoteTrigger)
                return false;
            // The texts are parsed again for each frame, so a changed setting applies from the
            // next frame on; data must be equal byte for byte, so a frame with one extra byte does
            // not match.
            return (!headerTrigger || receiveHeader.StringToByteArrayHeader('l').SequenceEqual(frame.Header))
                && (!dataTrigger || receiveData.StringToByteArray().SequenceEqual(frame.Data))
                && (!remoteTrigger || frame.Remote);
        }

        private FrameCanData CreateResponse()
        {
            return new FrameCanData(sendHeader.StringToByteArrayHeader('l'), sendData.StringToByteArray(), FrameSources.Out);
        }

        /// <summary>
        /// Responders are fed with received frames, not with timer ticks.
        /// </summary>
        public override void Run(object sender, TimeEventArgs e)
        {
        }

        /// <summary>
        /// The slot holds the same trigger and answer the PC would use, with the remote trigger
        /// stored as the trigger frame's remote flag; Interval stays 0.
        /// </summary>
        protected override FrameScriptSlot CreateSlotFrame()
        {
            return new FrameScriptSlot
            {
                Kind = ScriptSlotKinds.Responder,
                SlotNumber = ScriptNumber,
                Enabled = IsEnabled,
                HeaderTrigger = headerTrigger,
                DataTrigger = dataTrigger,
                RemoteTrigger = remoteTrigger,
                Trigger = new FrameCanData(receiveHeader.StringToByteArrayHeader('l'), receiveData.StringToByteArray(), FrameSources.In, remoteTrigger),
                Frame = CreateResponse()
            };
        }
    }
}
