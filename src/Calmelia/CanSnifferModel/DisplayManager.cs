/*
 * Base of the frame displays at the end of the display chain. GetFrames only buffers; a worker
 * thread hands the buffered frames to AddFrames, so the receiving thread never waits for the
 * display. The chain manager brackets every page replay with StopUpdate (a batch opens) and
 * StartUpdate (what is buffered is added, then the batch ends); Clear (new page) and Reset
 * (storage cleared) drop what is buffered, since the replay that follows brings it again.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public abstract class DisplayManager<T> : IFrameGetable<T> where T : class
    {
        private readonly object processLock = new object();
        private readonly object bufferLock = new object();
        private readonly AutoResetEvent framesWaiting = new AutoResetEvent(false);
        private List<object> buffer = new List<object>();

        protected DisplayManager()
        {
            InitializeData();
            new Thread(Work) { IsBackground = true, Name = GetType().Name }.Start();
        }

        /// <summary>
        /// The displayed rows: one instance for the manager's life.
        /// </summary>
        public abstract IEnumerable<T> Data { get; }

        public event EventHandler StopUpdated;

        public event EventHandler StartUpdated;

        public void GetFrames(object sender, FrameReceivedEventArgs<T> e)
        {
            lock (bufferLock)
                buffer.AddRange(e.Frames);
            framesWaiting.Set();
        }

        public void Clear()
        {
            lock (processLock)
            {
                DropBuffer();
                ClearData();
            }
        }

        public void Reset()
        {
            lock (processLock)
            {
                DropBuffer();
                ResetData();
            }
        }

        public void StopUpdate()
        {
            lock (processLock)
            {
                Flush();
                BatchUpdate();
            }
            StopUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void StartUpdate()
        {
            lock (processLock)
            {
                Flush();
                EndBatch();
            }
            StartUpdated?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void AddFrames(List<object> values);

        protected abstract void ClearData();

        /// <summary>
        /// The storage was cleared; by default the same as ClearData.
        /// </summary>
        protected virtual void ResetData()
        {
            ClearData();
        }

        protected abstract void EndBatch();

        protected abstract void BatchUpdate();

        protected abstract void InitializeData();

        private void Flush()
        {
            List<object> frames;
            lock (bufferLock)
            {
                frames = buffer;
                buffer = new List<object>();
            }
            if (frames.Count > 0)
                AddFrames(frames);
        }

        private void DropBuffer()
        {
            lock (bufferLock)
                buffer = new List<object>();
        }

        private void Work()
        {
            while (true)
            {
                framesWaiting.WaitOne();
                try
                {
                    lock (processLock)
                        Flush();
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e);
                }
            }
        }
    }
}
