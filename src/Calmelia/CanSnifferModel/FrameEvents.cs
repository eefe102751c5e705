/*
 * Frame batches move from sources to sinks: GetFrames has the EventHandler signature, so a sink's
 * GetFrames can be attached directly to a source's FramesReceived, and the event arguments carry
 * the batch.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;

    public class FrameReceivedEventArgs<T> : EventArgs
    {
        public FrameReceivedEventArgs(IEnumerable<T> frames)
        {
            // The sequence is kept as passed, not copied; the senders shown pass fresh lists or
            // arrays.
            Frames = frames;
        }

        public IEnumerable<T> Frames { get; private set; }
    }

    /// <summary>
    /// A source of frame batches.
    /// </summary>
    public interface IFrameDeliverable<T>
    {
        event EventHandler<FrameReceivedEventArgs<T>> FramesReceived;
    }

    /// <summary>
    /// A sink of frame batches.
    /// </summary>
    public interface IFrameGetable<T>
    {
        void GetFrames(object sender, FrameReceivedEventArgs<T> e);
    }

    public interface IClearable
    {
        void Clear();
    }
}
