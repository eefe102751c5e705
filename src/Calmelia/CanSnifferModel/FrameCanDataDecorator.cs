/*
 * A CAN frame with a bag of additional properties (time, differences, ID, source...). Everything
 * else, the wire bytes included, is the wrapped frame's. Storage holds decorators, and the
 * decorating modules write into the same objects after they are stored.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Concurrent;

    [Serializable]
    public class FrameCanDataDecorator : FrameCanData
    {
        private readonly FrameCanData frame;

        public FrameCanDataDecorator(FrameCanData frame) : base(frame)
        {
            this.frame = frame;
            AdditionalProperties = new ConcurrentDictionary<string, object>();
        }

        /// <summary>
        /// The decorated frame.
        /// </summary>
        public FrameCanData Frame => frame;

        /// <summary>
        /// Values by key; they must be serializable (the file storage saves them).
        /// </summary>
        public ConcurrentDictionary<string, object> AdditionalProperties { get; private set; }

        public override byte[] Header
        {
            get => frame.Header;
            set => frame.Header = value;
        }

        public override byte[] Data
        {
            get => frame.Data;
            set => frame.Data = value;
        }

        public override bool Remote
        {
            get => frame.Remote;
            set => frame.Remote = value;
        }

        public override FrameSources FrameSource
        {
            get => frame.FrameSource;
            set => frame.FrameSource = value;
        }

        public override uint? TimeStamp
        {
            get => frame.TimeStamp;
            set => frame.TimeStamp = value;
        }

        public override byte FrameType => frame.FrameType;

        public override byte[] Payload => frame.Payload;
    }
}
