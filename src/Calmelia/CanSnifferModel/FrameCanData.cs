/*
 * One CAN data frame, received (In) or sent (Out). Its payload on the wire is
 *   flags (bit 0: 29-bit header, bit 1: remote, bit 2: timestamp follows),
 *   header (2 bytes for 11-bit, 4 for 29-bit, LSB first), timestamp (4 bytes, ms, LSB first, only
 *   with bit 2), data length (0-8), data.
 * Frames keep reference equality: the display managers look them up by reference.
 */
namespace Calmelia.CanSnifferModel
{
    using System;

    [Serializable]
    public class FrameCanData : FrameLLC
    {
        public FrameCanData()
        {
            Header = new byte[2];
            Data = new byte[0];
        }

        /// <summary>
        /// For decorators, whose properties stand for another frame's: sets nothing.
        /// </summary>
        protected FrameCanData(FrameCanData decorated)
        {
        }

        public FrameCanData(byte[] header, byte[] data, FrameSources frameSource = FrameSources.Out, bool remote = false)
        {
            Header = header;
            Data = data ?? new byte[0];
            FrameSource = frameSource;
            Remote = remote;
        }

        /// <summary>
        /// LSB first: 2 bytes for an 11-bit header, 4 for a 29-bit one.
        /// </summary>
        public virtual byte[] Header { get; set; }

        public virtual byte[] Data { get; set; }

        public virtual bool Remote { get; set; }

        public virtual FrameSources FrameSource { get; set; }

        /// <summary>
        /// The device's time stamp in ms, when the device sends time stamps.
        /// </summary>
        public virtual uint? TimeStamp { get; set; }

        public bool IsLongHeader => Header != null && Header.Length > 2;

        public override byte FrameType => FrameSource == FrameSources.In ? FrameTypes.CanDataIn : FrameTypes.CanDataOut;

        public override byte[] Payload
        {
            get
            {
                byte[] header = Header ?? new byte[2];
                byte[] data = Data ?? new byte[0];
                int headerLength = header.Length > 2 ? 4 : 2;
                int timeLength = TimeStamp.HasValue ? 4 : 0;
                var payload = new byte[1 + headerLength + timeLength + 1 + data.Length];
                payload[0] = (byte)((headerLength == 4 ? 1 : 0) | (Remote ? 2 : 0) | (TimeStamp.HasValue ? 4 : 0));
                Array.Copy(header, 0, payload, 1, Math.Min(header.Length, headerLength));
                if (TimeStamp.HasValue)
                    Array.Copy(BitConverter.GetBytes(TimeStamp.Value), 0, payload, 1 + headerLength, 4);
                payload[1 + headerLength + timeLength] = (byte)data.Length;
                Array.Copy(data, 0, payload, 2 + headerLength + timeLength, data.Length);
                return payload;
            }
        }

        /// <summary>
        /// Reads a payload written by Payload; null when it is broken.
        /// </summary>
        public static FrameCanData FromPayload(byte[] payload, FrameSources frameSource)
        {
            if (payload.Length < 4)
                return null;
            int headerLength = (payload[0] & 1) != 0 ? 4 : 2;
            int timeLength = (payload[0] & 4) != 0 ? 4 : 0;
            int lengthIndex = 1 + headerLength + timeLength;
            if (payload.Length <= lengthIndex || payload[lengthIndex] > 8 || payload.Length != lengthIndex + 1 + payload[lengthIndex])
                return null;
            var frame = new FrameCanData
            {
                Header = new byte[headerLength],
                Data = new byte[payload[lengthIndex]],
                Remote = (payload[0] & 2) != 0,
                FrameSource = frameSource
            };
            Array.Copy(payload, 1, frame.Header, 0, headerLength);
            if (timeLength > 0)
                frame.TimeStamp = BitConverter.ToUInt32(payload, 1 + headerLength);
            Array.Copy(payload, lengthIndex + 1, frame.Data, 0, frame.Data.Length);
            return frame;
        }
    }

    public enum FrameSources
    {
        All,
        In,
        Out
    }
}
