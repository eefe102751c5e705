/*
 * Exposes the script runner's current command as SelectedItem at a throttled rate. Any property
 * change on the runner only raises a flag. On each timer tick, at the interval given to the
 * constructor, a set flag is cleared and SelectedItem is refreshed, so many changes within one
 * interval produce a single update.
 */
namespace CanSnifferWPF
{
    using System.ComponentModel;
    using System.Timers;
    using Calmelia.CanSnifferModel;

    public class CurrentCommandOfScriptPresenter : RefreshingTimer, INotifyPropertyChanged
    {
        StandardScriptRunner standardScriptRunner;

        bool refreshDemanded;
        object selectedItem;
        bool disposed;

        public object SelectedItem
        {
            get
            {
                return selectedItem;
            }

            private set
            {
                selectedItem = value;
                NotifyPropertyChange("SelectedItem");
            }
        }

        public CurrentCommandOfScriptPresenter(StandardScriptRunner standardScriptRunner, int interval) : base (interval)
        {
            this.standardScriptRunner = standardScriptRunner;
            this.standardScriptRunner.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to every property name, not only to a change of command.
            refreshDemanded = true;
        }

        protected override void OnElapsed(object sender, ElapsedEventArgs e)
        {
            if (refreshDemanded)
            {
                // Cleared before reading, so a change that arrives during the update triggers
                // another one on the next tick.
                refreshDemanded = false;
                // With a 200 ms interval, ten runner changes inside one tick give one SelectedItem
                // update. The event is raised on the timer's thread-pool thread, not on the UI
                // thread.
                SelectedItem = standardScriptRunner.CurrentCommand;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes from the runner only when disposing explicitly, then stops the timer
        /// through the base class; repeat calls return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                standardScriptRunner.PropertyChanged -= OnPropertyChanged;
            }

            base.Dispose(disposing);
            disposed = true;
        }
    }
}
