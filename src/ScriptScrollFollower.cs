/*
 * Keeps a ScrollViewer scrolled to the script line being executed. Change notifications from the
 * script runner only set a flag. A timer tick every 100 ms checks the flag and scrolls once, so
 * bursts of command changes cost at most one scroll per tick.
 */
namespace CanSnifferWPF
{
    using System;
    using System.ComponentModel;
    using System.Timers;
    using System.Windows.Controls;
    using Calmelia.CanSnifferModel;

    [Obsolete]
    public class ScriptScrollFollower : RefreshingTimer
    {
        StandardScriptRunner standardScriptRunner;
        ScrollViewer scrollViewer;

        bool refreshDemanded;
        double lineHeight;
        bool disposed;

        public ScriptScrollFollower(StandardScriptRunner standardScriptRunner, ScrollViewer scrollViewer, double lineHeight) : base(100)
        {
            this.lineHeight = lineHeight;
            this.standardScriptRunner = standardScriptRunner;
            this.standardScriptRunner.PropertyChanged += OnPropertyChanged;
            this.scrollViewer = scrollViewer;
        }

        protected override void OnElapsed(object sender, ElapsedEventArgs e)
        {
            if (refreshDemanded)
            {
                // Cleared before scrolling, so a change that arrives meanwhile triggers another
                // scroll on the next tick.
                refreshDemanded = false;

                if (scrollViewer != null)
                {
                    // The offset is the command number times the line height: command 12 with
                    // 15-unit lines scrolls to 180. The scroll goes through DispatcherExtension
                    // because timer ticks run off the UI thread that owns the ScrollViewer.
                    DispatcherExtension.BeginInvokeIfRequired(()
                        => scrollViewer.ScrollToVerticalOffset(standardScriptRunner.CommandNumber * lineHeight));
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of CommandNumber asks for a scroll; other runner properties are
            // ignored.
            if (e.PropertyName == "CommandNumber")
            {
                refreshDemanded = true;
            }
        }

        /// <summary>
        /// Unsubscribes from the runner whatever the disposing flag says, then lets the base class
        /// stop the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            this.standardScriptRunner.PropertyChanged -= OnPropertyChanged;
            base.Dispose(disposing);

            disposed = true;
        }
    }
}
