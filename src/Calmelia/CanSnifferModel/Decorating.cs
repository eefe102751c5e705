/*
 * Decorating: FrameCanDataDecoratingManagement wraps every CAN frame of a batch in a
 * FrameCanDataDecorator (unless it already is one), lets its modules write additional properties
 * in the order they were added, and hands the batch on. The modules read keys that earlier modules
 * wrote. Times are double milliseconds; a module that lacks its input key leaves the frame alone.
 * Clear starts every module afresh (the storage was cleared).
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public interface IFrameCanDataDecoratingModule
    {
        void Decorate(FrameCanDataDecorator frame);
    }

    public class FrameCanDataDecoratingManagement : IFrameGetable<FrameLLC>, IFrameDeliverable<FrameLLC>
    {
        private readonly List<IFrameCanDataDecoratingModule> modules = new List<IFrameCanDataDecoratingModule>();
        private readonly object synchObject = new object();

        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> FramesReceived;

        public void AddDecoratingModules(params IFrameCanDataDecoratingModule[] newModules)
        {
            lock (synchObject)
                modules.AddRange(newModules);
        }

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            var frames = new List<FrameLLC>();
            lock (synchObject)
            {
                foreach (var frame in e.Frames)
                {
                    if (frame is FrameCanData canData)
                    {
                        var decorator = canData as FrameCanDataDecorator ?? new FrameCanDataDecorator(canData);
                        foreach (var module in modules)
                            module.Decorate(decorator);
                        frames.Add(decorator);
                    }
                    else
                        frames.Add(frame);
                }
            }
            if (frames.Count > 0)
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(frames));
        }

        internal static bool TryGetTime(FrameCanDataDecorator frame, string key, out double time)
        {
            time = 0;
            if (!frame.AdditionalProperties.TryGetValue(key, out object value) || !(value is double))
                return false;
            time = (double)value;
            return true;
        }

        /// <summary>
        /// Frames with the same header and direction share one key (one row of the unique-header
        /// view).
        /// </summary>
        internal static string HeaderKey(FrameCanData frame)
        {
            return frame.FrameSource + ":" + StringConversion.ByteArrayToString(frame.Header ?? new byte[0], 16);
        }
    }

    /// <summary>
    /// T: the frame's time in ms since the first frame after Clear. A frame with a device time
    /// stamp gets the stamp's distance from the first stamp, counted from the PC time at which that
    /// first stamp came. A frame that already has T (loaded from a file) keeps it.
    /// </summary>
    public class FrameTimeDecoratingModule : IFrameCanDataDecoratingModule, IClearable
    {
        private readonly string timeKey;
        private readonly Stopwatch clock = new Stopwatch();
        private readonly object synchObject = new object();
        private uint? firstStamp;
        private double firstStampTime;

        public FrameTimeDecoratingModule(string timeKey)
        {
            this.timeKey = timeKey;
        }

        public void Decorate(FrameCanDataDecorator frame)
        {
            if (frame.AdditionalProperties.ContainsKey(timeKey))
                return;
            double time;
            lock (synchObject)
            {
                time = clock.IsRunning ? clock.Elapsed.TotalMilliseconds : 0;
                clock.Start();
                if (frame.TimeStamp.HasValue)
                {
                    if (!firstStamp.HasValue)
                    {
                        firstStamp = frame.TimeStamp;
                        firstStampTime = time;
                    }
                    time = firstStampTime + unchecked(frame.TimeStamp.Value - firstStamp.Value);
                }
            }
            frame.AdditionalProperties[timeKey] = time;
        }

        public void Clear()
        {
            lock (synchObject)
            {
                clock.Reset();
                firstStamp = null;
            }
        }
    }

    /// <summary>
    /// DT: T minus the T of the frame before (0 before the first frame after Clear, so the first DT
    /// is its T and the running sum of DT gives T back).
    /// With an ID key the frame before is the one whose ID is one less, remembered for the last
    /// <c>capacity</c> frames, so replayed pages get the same DT as when they were stored; when that
    /// frame is not known, a DT the frame already has stays, else the frame before in this stream
    /// is taken.
    /// </summary>
    public class DifferenceTimeDecoratingModule : IFrameCanDataDecoratingModule, IClearable
    {
        private readonly string timeKey;
        private readonly string idKey;
        private readonly string differenceKey;
        private readonly int capacity;
        private readonly Dictionary<long, double> timesById = new Dictionary<long, double>();
        private readonly Queue<long> ids = new Queue<long>();
        private readonly object synchObject = new object();
        private double previousTime;

        public DifferenceTimeDecoratingModule(string timeKey, string differenceKey)
        {
            this.timeKey = timeKey;
            this.differenceKey = differenceKey;
        }

        public DifferenceTimeDecoratingModule(string timeKey, string idKey, string differenceKey, int capacity)
            : this(timeKey, differenceKey)
        {
            this.idKey = idKey;
            this.capacity = capacity;
        }

        public void Decorate(FrameCanDataDecorator frame)
        {
            if (!FrameCanDataDecoratingManagement.TryGetTime(frame, timeKey, out double time))
                return;
            lock (synchObject)
            {
                double before = previousTime;
                previousTime = time;
                if (idKey != null && frame.AdditionalProperties.TryGetValue(idKey, out object value) && value is long id)
                {
                    if (!timesById.ContainsKey(id))
                    {
                        ids.Enqueue(id);
                        if (ids.Count > capacity)
                            timesById.Remove(ids.Dequeue());
                    }
                    timesById[id] = time;
                    if (id == 0)
                        before = 0;
                    else if (timesById.TryGetValue(id - 1, out double idBefore))
                        before = idBefore;
                    else if (frame.AdditionalProperties.ContainsKey(differenceKey))
                        return;
                }
                frame.AdditionalProperties[differenceKey] = time - before;
            }
        }

        public void Clear()
        {
            lock (synchObject)
            {
                previousTime = 0;
                timesById.Clear();
                ids.Clear();
            }
        }
    }

    /// <summary>
    /// DTSH: T minus the T of the previous frame with the same header and direction (the first
    /// such frame gets none); FN: the running number (long) of frames with that header, from 1.
    /// </summary>
    public class DifferenceTimeFromPreviousFrameWithTheSameHeaderAndHeaderNumberDecoratorModule : IFrameCanDataDecoratingModule, IClearable
    {
        private readonly string timeKey;
        private readonly string differenceKey;
        private readonly string numberKey;
        private readonly Dictionary<string, double> lastTimes = new Dictionary<string, double>();
        private readonly Dictionary<string, long> numbers = new Dictionary<string, long>();
        private readonly object synchObject = new object();

        public DifferenceTimeFromPreviousFrameWithTheSameHeaderAndHeaderNumberDecoratorModule(string timeKey, string differenceKey, string numberKey)
        {
            this.timeKey = timeKey;
            this.differenceKey = differenceKey;
            this.numberKey = numberKey;
        }

        public void Decorate(FrameCanDataDecorator frame)
        {
            if (!FrameCanDataDecoratingManagement.TryGetTime(frame, timeKey, out double time))
                return;
            string key = FrameCanDataDecoratingManagement.HeaderKey(frame);
            lock (synchObject)
            {
                if (lastTimes.TryGetValue(key, out double last))
                    frame.AdditionalProperties[differenceKey] = time - last;
                lastTimes[key] = time;
                numbers.TryGetValue(key, out long number);
                numbers[key] = ++number;
                frame.AdditionalProperties[numberKey] = number;
            }
        }

        public void Clear()
        {
            lock (synchObject)
            {
                lastTimes.Clear();
                numbers.Clear();
            }
        }
    }

    /// <summary>
    /// The largest and smallest DTSH seen so far for the frame's header and direction, written on
    /// each frame that has a DTSH.
    /// </summary>
    public class MaxAdnMinDifferenceTimeWithTheSameHeaderDecoratorModule : IFrameCanDataDecoratingModule, IClearable
    {
        private readonly string differenceKey;
        private readonly string maxKey;
        private readonly string minKey;
        private readonly Dictionary<string, double> maxima = new Dictionary<string, double>();
        private readonly Dictionary<string, double> minima = new Dictionary<string, double>();
        private readonly object synchObject = new object();

        public MaxAdnMinDifferenceTimeWithTheSameHeaderDecoratorModule(string differenceKey, string maxKey, string minKey)
        {
            this.differenceKey = differenceKey;
            this.maxKey = maxKey;
            this.minKey = minKey;
        }

        public void Decorate(FrameCanDataDecorator frame)
        {
            if (!FrameCanDataDecoratingManagement.TryGetTime(frame, differenceKey, out double difference))
                return;
            string key = FrameCanDataDecoratingManagement.HeaderKey(frame);
            lock (synchObject)
            {
                double max = maxima.TryGetValue(key, out double oldMax) ? Math.Max(oldMax, difference) : difference;
                double min = minima.TryGetValue(key, out double oldMin) ? Math.Min(oldMin, difference) : difference;
                maxima[key] = max;
                minima[key] = min;
                frame.AdditionalProperties[maxKey] = max;
                frame.AdditionalProperties[minKey] = min;
            }
        }

        public void Clear()
        {
            lock (synchObject)
            {
                maxima.Clear();
                minima.Clear();
            }
        }
    }

    /// <summary>
    /// ID: the frame's running number as a long, from 0 after Clear.
    /// </summary>
    public class FrameIDDecoratingModule : IFrameCanDataDecoratingModule, IClearable
    {
        private readonly string idKey;
        private long nextId;

        public FrameIDDecoratingModule(string idKey)
        {
            this.idKey = idKey;
        }

        public void Decorate(FrameCanDataDecorator frame)
        {
            frame.AdditionalProperties[idKey] = System.Threading.Interlocked.Increment(ref nextId) - 1;
        }

        public void Clear()
        {
            System.Threading.Interlocked.Exchange(ref nextId, 0);
        }
    }
}
