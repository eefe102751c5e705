/*
 * The paged in-memory log of frames. GetFrames appends to the current (last) page and opens a new
 * page once the current one holds framesPerPage frames. Every stored batch goes out at once on
 * NewFramesReceived (decorating, counters, formulas: in subscription order). The display gets
 * FramesReceived: the frames stored since the last hand-over, every transfer interval while the
 * transfer runs (between StartTransfer and StopTransfer), and whole pages on GetSelectedPage. A
 * page hand-over covers everything stored so far, so the frames waiting for the transfer are
 * dropped then. All of it runs under synchObject, so a hand-over never overlaps a page replay.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    public class Page<T>
    {
        public Page(int number)
        {
            Number = number;
            Data = new List<T>();
        }

        /// <summary>
        /// The page's number since the storage was cleared (it stays when older pages go).
        /// </summary>
        public int Number { get; private set; }

        public List<T> Data { get; private set; }

        public override string ToString()
        {
            return Number.ToString();
        }
    }

    public abstract class Storage<T> : IFrameGetable<T>, IFrameDeliverable<T>, INotifyPropertyChanged
    {
        protected IEnumerable<Page<T>> pages;
        protected readonly object synchObject = new object();
        protected Page<T> currentPage;

        private readonly int framesPerPage;
        private readonly Timer transferTimer;
        private List<T> waitingFrames = new List<T>();
        private bool transferring = true;
        private volatile int currentPageIndex;

        /// <param name="framesPerPage">Frames on one page.</param>
        /// <param name="transferInterval">Ms between hand-overs of new frames to the display.</param>
        protected Storage(int framesPerPage, int transferInterval)
        {
            this.framesPerPage = framesPerPage;
            InitializePages();
            currentPage = new Page<T>(0);
            AddPage(currentPage);
            transferTimer = new Timer(OnTransfer, null, transferInterval, transferInterval);
        }

        public IEnumerable<Page<T>> Pages => pages;

        /// <summary>
        /// Index of the current (last) page in Pages. It takes no lock, so the UI thread may read
        /// it while a receiving thread waits for the UI to add a page.
        /// </summary>
        public int CurrentPageIndex => currentPageIndex;

        public event EventHandler<FrameReceivedEventArgs<T>> FramesReceived;

        public event EventHandler<FrameReceivedEventArgs<T>> NewFramesReceived;

        public event EventHandler Cleared;

        /// <summary>
        /// Raised when a page was handed over by GetSelectedPage.
        /// </summary>
        public event EventHandler PageGot;

        public event PropertyChangedEventHandler PropertyChanged;

        protected abstract void AddPage(Page<T> page);

        protected abstract void ClearPages();

        protected abstract void InitializePages();

        protected abstract bool RemovePage(Page<T> page);

        public void GetFrames(object sender, FrameReceivedEventArgs<T> e)
        {
            bool pageAdded = false;
            lock (synchObject)
            {
                var stored = new List<T>();
                foreach (var frame in e.Frames)
                {
                    if (currentPage.Data.Count >= framesPerPage)
                    {
                        currentPage = new Page<T>(currentPage.Number + 1);
                        AddPage(currentPage);
                        currentPageIndex = pages.Count() - 1;
                        pageAdded = true;
                    }
                    currentPage.Data.Add(frame);
                    stored.Add(frame);
                }
                if (stored.Count == 0)
                    return;
                NewFramesReceived?.Invoke(this, new FrameReceivedEventArgs<T>(stored));
                waitingFrames.AddRange(stored);
            }
            if (pageAdded)
                OnPagesChanged();
        }

        /// <summary>
        /// Hands over page n, or the current page when there is no page n; returns whether there was.
        /// </summary>
        public virtual bool GetSelectedPage(int n)
        {
            bool result;
            lock (synchObject)
            {
                var all = pages.ToArray();
                result = n >= 0 && n < all.Length;
                DeliverFrames(result ? all[n].Data : currentPage.Data);
                FirePageGotEvent();
            }
            return result;
        }

        public void StopTransfer()
        {
            lock (synchObject)
                transferring = false;
        }

        public void StartTransfer()
        {
            lock (synchObject)
                transferring = true;
        }

        public void Clear()
        {
            lock (synchObject)
            {
                ClearPages();
                currentPage = new Page<T>(0);
                AddPage(currentPage);
                currentPageIndex = pages.Count() - 1;
                waitingFrames = new List<T>();
            }
            Cleared?.Invoke(this, EventArgs.Empty);
            OnPagesChanged();
        }

        /// <summary>
        /// Drops the oldest page unless it is the current one; returns whether a page went.
        /// </summary>
        public bool RemoveOldestPage()
        {
            bool removed;
            lock (synchObject)
            {
                var oldest = pages.FirstOrDefault();
                removed = oldest != null && oldest != currentPage && RemovePage(oldest);
                currentPageIndex = pages.Count() - 1;
            }
            if (removed)
                OnPagesChanged();
            return removed;
        }

        /// <summary>
        /// Hands frames (a page) to the display in one batch.
        /// </summary>
        protected void DeliverFrames(IEnumerable<T> frames)
        {
            lock (synchObject)
            {
                waitingFrames = new List<T>();
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<T>(frames.ToList()));
            }
        }

        protected void FirePageGotEvent()
        {
            PageGot?.Invoke(this, EventArgs.Empty);
        }

        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnPagesChanged()
        {
            NotifyPropertyChange(nameof(Pages));
            NotifyPropertyChange(nameof(CurrentPageIndex));
        }

        private void OnTransfer(object state)
        {
            lock (synchObject)
            {
                if (!transferring || waitingFrames.Count == 0)
                    return;
                var frames = waitingFrames;
                waitingFrames = new List<T>();
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<T>(frames));
            }
        }
    }

    /// <summary>
    /// Keeps memory in bounds: every interval, while the managed heap is above the limit, the
    /// oldest page of the storage goes.
    /// </summary>
    public class StorageRamSafer<T> : IDisposable
    {
        private readonly Storage<T> storage;
        private readonly long maxBytes;
        private readonly Timer timer;

        /// <param name="intervalSeconds">Seconds between checks.</param>
        /// <param name="maxBytes">Limit of the managed heap in bytes.</param>
        public StorageRamSafer(Storage<T> storage, double intervalSeconds, long maxBytes)
        {
            this.storage = storage;
            this.maxBytes = maxBytes;
            int interval = (int)(intervalSeconds * 1000);
            timer = new Timer(x => Check(), null, interval, interval);
        }

        /// <summary>
        /// Removes oldest pages while memory is above the limit; returns how many went.
        /// </summary>
        public int Check()
        {
            int removed = 0;
            while (GC.GetTotalMemory(false) > maxBytes && storage.RemoveOldestPage())
            {
                removed++;
                GC.Collect();
            }
            return removed;
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
