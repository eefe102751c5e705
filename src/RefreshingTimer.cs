/*
 * Base class for periodic work. At construction it starts a System.Timers.Timer that calls the
 * subclass's OnElapsed every interval milliseconds, on thread-pool threads, until it is disposed.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Timers;

    public abstract class RefreshingTimer : IDisposable
    {
        protected abstract void OnElapsed(object sender, ElapsedEventArgs e);

        private Timer timer;
        private bool alreadyDisposed;

        public RefreshingTimer(int timeInterval)
        {
            timer = new Timer();
            timer.Interval = timeInterval;
            timer.Elapsed += OnElapsed;
            // Because the timer starts here, OnElapsed can run before a subclass constructor body
            // has finished.
            timer.Start();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first return at once.
            if (alreadyDisposed)
                return;

            if (disposing)
            {
                timer.Dispose();
            }

            alreadyDisposed = true;
        }
    }
}
