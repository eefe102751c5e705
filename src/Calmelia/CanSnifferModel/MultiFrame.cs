/*
 * Multi-frame (ISO 15765-2) transfers to the PC: the sender of a long message starts with a first
 * frame (first data byte 0x1_) and waits for a flow-control frame before it sends the rest. When
 * switched on, MultiFrameManager answers each received first frame on Header with a flow-control
 * frame "continue to send, no block limit, no separation time" on ResponseHeader.
 */
namespace Calmelia.CanSnifferModel
{
    using System.ComponentModel;
    using System.Linq;

    public class MultiFrameSettings : INotifyPropertyChanged
    {
        private bool enabled;
        private string header = string.Empty;
        private string responseHeader = string.Empty;

        /// <summary>
        /// Answer first frames on the defined header.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; OnPropertyChanged(nameof(Enabled)); }
        }

        /// <summary>
        /// Header of the transfer's frames, as text (see StringConversion).
        /// </summary>
        public string Header
        {
            get { return header; }
            set { header = value ?? string.Empty; OnPropertyChanged(nameof(Header)); }
        }

        /// <summary>
        /// Header of the flow-control answer, as text.
        /// </summary>
        public string ResponseHeader
        {
            get { return responseHeader; }
            set { responseHeader = value ?? string.Empty; OnPropertyChanged(nameof(ResponseHeader)); }
        }

        public void Clear()
        {
            Enabled = false;
            Header = string.Empty;
            ResponseHeader = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class MultiFrameManager : IFrameGetable<FrameLLC>
    {
        /// <summary>
        /// Flow status "continue to send", block size 0 (no limit), separation time 0, padding.
        /// </summary>
        private static readonly byte[] FlowControlData = { 0x30, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private readonly IFrameLLCSender frameLLCSender;

        public MultiFrameManager(IFrameLLCSender frameLLCSender, MultiFrameSettings multiFrameSettings)
        {
            this.frameLLCSender = frameLLCSender;
            MultiFrameSettings = multiFrameSettings;
        }

        public MultiFrameSettings MultiFrameSettings { get; private set; }

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            MultiFrameSettings settings = MultiFrameSettings;
            if (!settings.Enabled || settings.Header.Trim().Length == 0 || settings.ResponseHeader.Trim().Length == 0)
                return;
            byte[] header = settings.Header.StringToByteArrayHeader('l');
            foreach (var frame in e.Frames.OfType<FrameCanData>().ToList())
            {
                if (frame.FrameSource == FrameSources.In && !frame.Remote && frame.Data.Length > 1
                    && (frame.Data[0] & 0xF0) == 0x10 && header.SequenceEqual(frame.Header))
                {
                    frameLLCSender.Send(new FrameCanData(settings.ResponseHeader.StringToByteArrayHeader('l'), (byte[])FlowControlData.Clone(), FrameSources.Out));
                }
            }
        }
    }
}
