namespace Calmelia.CanSnifferModel
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The single gate through which the program sends frames to the sniffer.
    /// </summary>
    public interface IFrameLLCSender : INotifyPropertyChanged
    {
        bool CanSend { get; }

        /// <summary>
        /// False when the frame could not be sent.
        /// </summary>
        bool Send(FrameLLC frame);

        /// <summary>
        /// Raised before a frame is sent, so that sent frames can be stored where the device does not
        /// echo them.
        /// </summary>
        event EventHandler<FrameReceivedEventArgs<FrameLLC>> PreviewFramesSent;
    }

    public class TimeEventArgs : EventArgs
    {
        public TimeEventArgs(long time)
        {
            Time = time;
        }

        /// <summary>
        /// Milliseconds since the timer started.
        /// </summary>
        public long Time { get; private set; }
    }

    public interface ITimeManagable
    {
        event EventHandler<TimeEventArgs> Elapsed;
    }
}
