/*
 * Reads frames of the wire format (see FrameLLC) out of byte chunks. Bytes before a start byte,
 * frames with a bad checksum and frames the factory does not know are skipped; an unfinished frame
 * at the end of a chunk is kept for the next one.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OblaLia.CommunicationClassLibrary.FramesTransfer;

    public interface IFrameFactory<T>
    {
        /// <summary>
        /// The frame for a type code and its payload; default(T) when the type or payload is unknown.
        /// </summary>
        T Create(byte frameType, byte[] payload);
    }

    public class CanFrameFactory : IFrameFactory<FrameLLC>
    {
        public FrameLLC Create(byte frameType, byte[] payload)
        {
            switch (frameType)
            {
                case FrameTypes.CanDataIn:
                    return FrameCanData.FromPayload(payload, FrameSources.In);
                case FrameTypes.CanDataOut:
                    return FrameCanData.FromPayload(payload, FrameSources.Out);
                case FrameTypes.Configuration:
                    return FrameConfiguration.FromPayload(payload);
                case FrameTypes.Bootloader:
                    return payload.Length == 0 ? new FrameBootloader() : null;
                case FrameTypes.ScriptSlot:
                case FrameTypes.ScriptSlotAnswer:
                    return FrameScriptSlot.FromPayload(payload, frameType == FrameTypes.ScriptSlotAnswer);
                case FrameTypes.ScriptSlotRequest:
                    return FrameScriptSlotRequest.FromPayload(payload);
                default:
                    return null;
            }
        }
    }

    public class FrameParserHelper<T>
    {
        private readonly IFrameFactory<T> frameFactory;

        public FrameParserHelper(IFrameFactory<T> frameFactory)
        {
            this.frameFactory = frameFactory;
        }

        /// <summary>
        /// Parses whole frames; consumed tells how many bytes were used, so an unfinished tail stays.
        /// </summary>
        public List<T> GetBytes(byte[] bytes, out int consumed)
        {
            var frames = new List<T>();
            int i = 0;
            while (i < bytes.Length)
            {
                if (bytes[i] != FrameLLC.StartByte)
                {
                    i++;
                    continue;
                }
                if (i + 3 > bytes.Length || i + 4 + bytes[i + 2] > bytes.Length)
                    break;
                int length = bytes[i + 2];
                if (FrameLLC.Checksum(bytes, i + 1, length + 2) != bytes[i + 3 + length])
                {
                    i++;
                    continue;
                }
                var payload = new byte[length];
                Array.Copy(bytes, i + 3, payload, 0, length);
                T frame = frameFactory.Create(bytes[i + 1], payload);
                if (frame != null)
                    frames.Add(frame);
                i += length + 4;
            }
            consumed = i;
            return frames;
        }
    }

    public class FrameParser<T> : IFrameDeliverable<T>
    {
        private readonly FrameParserHelper<T> helper;
        private readonly object synchObject = new object();
        private byte[] tail = new byte[0];

        public FrameParser(IFrameFactory<T> frameFactory)
        {
            helper = new FrameParserHelper<T>(frameFactory);
        }

        public event EventHandler<FrameReceivedEventArgs<T>> FramesReceived;

        /// <summary>
        /// Handler of the serial link's BytesTransfered: raises FramesReceived once per chunk.
        /// </summary>
        public void GetBytes(object sender, BytesTransferedEventArgs e)
        {
            List<T> frames;
            lock (synchObject)
            {
                byte[] bytes = tail.Concat(e.Bytes).ToArray();
                frames = helper.GetBytes(bytes, out int consumed);
                tail = bytes.Skip(consumed).ToArray();
            }
            if (frames.Count > 0)
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<T>(frames));
        }

        public void Clear()
        {
            lock (synchObject)
                tail = new byte[0];
        }
    }
}
