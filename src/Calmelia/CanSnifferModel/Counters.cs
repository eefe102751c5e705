/*
 * Counters for the status bar. FramesCounter counts the frames it lets through and hands them on;
 * its Count is announced (PropertyChanged) at most once per refresh interval. TimeFramesCounter
 * works out frames per second from the frames' own times, so loaded files count as well as live
 * traffic. BytesCounter takes the link's byte chunks.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using CanSnifferWPF;
    using OblaLia.CommunicationClassLibrary.FramesTransfer;

    public class FramesCounter<T> : RefreshingTimer, IFrameGetable<T>, IFrameDeliverable<T>, IClearable, INotifyPropertyChanged
    {
        private long count;
        private long announcedCount;

        public FramesCounter(int refreshInterval) : base(refreshInterval)
        {
        }

        public long Count => Interlocked.Read(ref count);

        public event EventHandler<FrameReceivedEventArgs<T>> FramesReceived;

        public event PropertyChangedEventHandler PropertyChanged;

        public void GetFrames(object sender, FrameReceivedEventArgs<T> e)
        {
            var frames = e.Frames.Where(Counts).ToList();
            if (frames.Count == 0)
                return;
            Interlocked.Add(ref count, frames.Count);
            FramesReceived?.Invoke(this, new FrameReceivedEventArgs<T>(frames));
        }

        public void Clear()
        {
            Interlocked.Exchange(ref count, 0);
        }

        /// <summary>
        /// Whether the frame is counted (and handed on).
        /// </summary>
        protected virtual bool Counts(T frame)
        {
            return true;
        }

        protected override void OnElapsed(object sender, ElapsedEventArgs e)
        {
            long current = Count;
            if (Interlocked.Exchange(ref announcedCount, current) != current)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }
    }

    /// <summary>
    /// Counts the CAN frames of one direction and hands on just those.
    /// </summary>
    public class SourceFramesCounter : FramesCounter<FrameLLC>
    {
        private readonly FrameSources frameSource;

        public SourceFramesCounter(FrameSources frameSource, int refreshInterval) : base(refreshInterval)
        {
            this.frameSource = frameSource;
        }

        protected override bool Counts(FrameLLC frame)
        {
            return frame is FrameCanData canData && (frameSource == FrameSources.All || canData.FrameSource == frameSource);
        }
    }

    /// <summary>
    /// Frames per second from the times (ms) under the key: the frames of each second of frame time
    /// are counted, and FramesPerSecond is announced when a frame opens the next second.
    /// </summary>
    public class TimeFramesCounter : IFrameGetable<FrameLLC>, IClearable, INotifyPropertyChanged
    {
        private readonly string timeKey;
        private readonly object synchObject = new object();
        private double? windowStart;
        private int framesInWindow;

        public TimeFramesCounter(string timeKey)
        {
            this.timeKey = timeKey;
        }

        public double FramesPerSecond { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            bool changed = false;
            lock (synchObject)
            {
                foreach (var frame in e.Frames.OfType<FrameCanDataDecorator>())
                {
                    if (!FrameCanDataDecoratingManagement.TryGetTime(frame, timeKey, out double time))
                        continue;
                    if (!windowStart.HasValue)
                        windowStart = time;
                    if (time - windowStart.Value >= 1000)
                    {
                        FramesPerSecond = framesInWindow * 1000 / (time - windowStart.Value);
                        windowStart = time;
                        framesInWindow = 0;
                        changed = true;
                    }
                    framesInWindow++;
                }
            }
            if (changed)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FramesPerSecond)));
        }

        public void Clear()
        {
            lock (synchObject)
            {
                windowStart = null;
                framesInWindow = 0;
                FramesPerSecond = 0;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FramesPerSecond)));
        }
    }

    /// <summary>
    /// Counts the bytes of the chunks given to GetBytes; every interval BytesPerSecond is worked
    /// out from the bytes of that interval.
    /// </summary>
    public class BytesCounter : RefreshingTimer, IClearable, INotifyPropertyChanged
    {
        private readonly int refreshInterval;
        private long count;
        private long countAtLastRefresh;

        public BytesCounter(int refreshInterval) : base(refreshInterval)
        {
            this.refreshInterval = refreshInterval;
        }

        public long Count => Interlocked.Read(ref count);

        public double BytesPerSecond { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void GetBytes(object sender, BytesTransferedEventArgs e)
        {
            Interlocked.Add(ref count, e.Bytes.Length);
        }

        public void Clear()
        {
            Interlocked.Exchange(ref count, 0);
            Interlocked.Exchange(ref countAtLastRefresh, 0);
        }

        protected override void OnElapsed(object sender, ElapsedEventArgs e)
        {
            long current = Count;
            long before = Interlocked.Exchange(ref countAtLastRefresh, current);
            double perSecond = Math.Max(0, current - before) * 1000.0 / refreshInterval;
            if (perSecond == BytesPerSecond && current == before)
                return;
            BytesPerSecond = perSecond;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BytesPerSecond)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }
    }
}
