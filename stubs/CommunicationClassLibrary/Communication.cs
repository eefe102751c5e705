/*
 * Replacement for the outside communication library (OblaLia.CommunicationClassLibrary): the
 * contract of a link to a device and the base that delivers the received bytes.
 */
namespace OblaLia.CommunicationClassLibrary
{
    using System;
    using System.ComponentModel;
    using OblaLia.CommunicationClassLibrary.FramesTransfer;

    public interface ICommunication : INotifyPropertyChanged
    {
        bool IsConnected { get; }

        /// <summary>
        /// Opens the link: a port name, then optionally a baud rate. False when it cannot open.
        /// </summary>
        bool EstablishCommunication(params object[] parameters);

        /// <summary>
        /// Closes the link; does nothing when it is closed.
        /// </summary>
        void EndCommunication();

        /// <summary>
        /// Writes the first length bytes; false when the link is closed or the write failed.
        /// Safe to call from any thread.
        /// </summary>
        bool Send(byte[] data, uint length);
    }

    public abstract class BasicCommunication : ICommunication
    {
        private bool isConnected;

        protected BasicCommunication()
        {
            BytesReceivedDeliverer = new BytesDeliverer();
        }

        /// <summary>
        /// Hands on every received chunk, in order, one at a time.
        /// </summary>
        public BytesDeliverer BytesReceivedDeliverer { get; private set; }

        public bool IsConnected
        {
            get { return isConnected; }
            protected set
            {
                if (isConnected == value)
                    return;
                isConnected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
            }
        }

        /// <summary>
        /// Raised before the link closes, whether the program closes it or the device drops it.
        /// </summary>
        public event EventHandler PreviewDisconnected;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract bool EstablishCommunication(params object[] parameters);

        public abstract void EndCommunication();

        public abstract bool Send(byte[] data, uint length);

        protected void OnPreviewDisconnected()
        {
            PreviewDisconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace OblaLia.CommunicationClassLibrary.FramesTransfer
{
    using System;

    public class BytesDeliverer
    {
        private readonly object deliverLock = new object();

        public event EventHandler<BytesTransferedEventArgs> BytesTransfered;

        public void Deliver(object sender, byte[] bytes)
        {
            lock (deliverLock)
                BytesTransfered?.Invoke(sender, new BytesTransferedEventArgs(bytes));
        }
    }
}
