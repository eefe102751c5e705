/*
 * Small stages of the frame pipeline: each takes batches with GetFrames and hands on what passes
 * with FramesReceived. Empty batches are not handed on.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Merges batches that come from several threads (the parser and the sender's previews) into
    /// one stream: they are queued and handed on one at a time by a thread of its own, so no
    /// sender (the UI thread included) waits for storage or display.
    /// </summary>
    public class FrameSynchronizer<T> : IFrameGetable<T>, IFrameDeliverable<T>
    {
        private readonly BlockingCollection<List<T>> batches = new BlockingCollection<List<T>>();

        public FrameSynchronizer()
        {
            new Thread(HandOn) { IsBackground = true, Name = nameof(FrameSynchronizer<T>) }.Start();
        }

        public event EventHandler<FrameReceivedEventArgs<T>> FramesReceived;

        public void GetFrames(object sender, FrameReceivedEventArgs<T> e)
        {
            var frames = e.Frames.ToList();
            if (frames.Count > 0)
                batches.Add(frames);
        }

        private void HandOn()
        {
            foreach (var frames in batches.GetConsumingEnumerable())
            {
                try
                {
                    FramesReceived?.Invoke(this, new FrameReceivedEventArgs<T>(frames));
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                }
            }
        }
    }

    /// <summary>
    /// Hands on only CAN data frames (no configuration or script answers).
    /// </summary>
    public class OnlyCanDataFrameFilter : IFrameGetable<FrameLLC>, IFrameDeliverable<FrameLLC>
    {
        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> FramesReceived;

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            var frames = e.Frames.Where(x => x is FrameCanData).ToList();
            if (frames.Count > 0)
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(frames));
        }
    }

    /// <summary>
    /// Hands on the frames of the chosen direction, all of them for All. The direction is the
    /// frame's additional property under the key when it has one (frames loaded from a file), else
    /// its FrameSource.
    /// </summary>
    public class SourceFilter : IFrameGetable<FrameLLC>, IFrameDeliverable<FrameLLC>, INotifyPropertyChanged
    {
        private readonly string sourceKey;
        private FrameSources frameSource;

        public SourceFilter(string sourceKey)
        {
            this.sourceKey = sourceKey;
        }

        public FrameSources FrameSource
        {
            get => frameSource;
            set
            {
                frameSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FrameSource)));
            }
        }

        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> FramesReceived;

        public event PropertyChangedEventHandler PropertyChanged;

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            FrameSources source = frameSource;
            var frames = e.Frames.Where(x => source == FrameSources.All || SourceOf(x) == source).ToList();
            if (frames.Count > 0)
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(frames));
        }

        private FrameSources? SourceOf(FrameLLC frame)
        {
            if (frame is FrameCanDataDecorator decorator
                && decorator.AdditionalProperties.TryGetValue(sourceKey, out object value)
                && value is FrameSources source)
                return source;
            return (frame as FrameCanData)?.FrameSource;
        }
    }
}
