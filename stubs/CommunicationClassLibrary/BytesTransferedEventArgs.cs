/*
 * Stand-in for the outside communication library (OblaLia.CommunicationClassLibrary): the chunk of
 * bytes that the serial link received.
 */
namespace OblaLia.CommunicationClassLibrary.FramesTransfer
{
    using System;

    public class BytesTransferedEventArgs : EventArgs
    {
        public BytesTransferedEventArgs(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; private set; }
    }
}
