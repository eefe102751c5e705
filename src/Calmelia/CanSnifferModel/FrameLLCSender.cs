/*
 * The program's sending gate: previews each frame (so that frames the device does not return can
 * still be stored) and then writes its wire bytes to the serial link. Nothing is sent while the
 * link is closed or while Silent is set.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.ComponentModel;
    using OblaLia.CommunicationClassLibrary;

    public class FrameLLCSender : IFrameLLCSender
    {
        private readonly ICommunication communication;
        private bool silent;

        public FrameLLCSender(ICommunication communication)
        {
            this.communication = communication;
            communication.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ICommunication.IsConnected))
                    NotifyPropertyChange(nameof(CanSend));
            };
        }

        /// <summary>
        /// Set while a device that only listens (silent mode) is connected: frames are not sent.
        /// </summary>
        public bool Silent
        {
            get { return silent; }
            set
            {
                if (silent == value)
                    return;
                silent = value;
                NotifyPropertyChange(nameof(Silent));
                NotifyPropertyChange(nameof(CanSend));
            }
        }

        public bool CanSend => communication.IsConnected && !silent;

        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> PreviewFramesSent;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Send(FrameLLC frame)
        {
            if (frame == null || !CanSend)
                return false;
            PreviewFramesSent?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(new[] { frame }));
            byte[] bytes = frame.DataToBeSent;
            return communication.Send(bytes, (uint)bytes.Length);
        }

        private void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
