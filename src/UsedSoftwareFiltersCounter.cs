/*
 * Counts how many filters of a SoftwareFiltersManager have IsUsed set, and raises PropertyChanged
 * for Counter on each change. The constructor counts the filters already present and subscribes to
 * the manager's add, remove and clear events and to each filter's PropertyChanged. After that the
 * count only moves by one step per event and is never recomputed, so it stays correct only while
 * every used filter passes through these handlers. Dispose unhooks the manager and the filters it
 * lists at that moment.
 */
using System;
using Calmelia.CanSnifferModel;
using System.ComponentModel;

namespace CanSnifferWPF
{
    public class UsedSoftwareFiltersCounter : IDisposable, INotifyPropertyChanged
    {
        public int Counter
        {
            get
            {
                return counter;
            }
            set
            {
                counter = value;
                NotifyPropertyChange("Counter");
            }
        }

        private int counter;

        private SoftwareFiltersManager softwareFilterManager;

        private bool disposed;

        public UsedSoftwareFiltersCounter(SoftwareFiltersManager softwareFilterManager)
        {
            this.softwareFilterManager = softwareFilterManager;
            this.softwareFilterManager.FilterAdded += OnFilterAdded;
            this.softwareFilterManager.FilterRemoved += OnFilterRemoved;
            this.softwareFilterManager.FiltersCleared += OnFilterCleared;
            // The initial count writes the field, not the property, so no Counter notification
            // fires during construction.
            foreach (Filter filter in this.softwareFilterManager.Filters)
            {
                filter.PropertyChanged += OnFilterPropertyChanged;
                if (filter.IsUsed)
                    counter++;
            }
        }

        private void OnFilterCleared(object sender, EventArgs e)
        {
            Counter = 0;
        }
        private void OnFilterRemoved(object sender, FilterEventArgs e)
        {
            if (e.Filter.IsUsed)
                Counter--;
            // Unhooking on removal stops a removed filter's later IsUsed changes from moving the
            // count.
            e.Filter.PropertyChanged -= OnFilterPropertyChanged;
        }

        private void OnFilterAdded(object sender, FilterEventArgs e)
        {
            if (e.Filter.IsUsed)
                Counter++;
            // Hooking each added filter is what lets OnFilterPropertyChanged track its later
            // IsUsed toggles.
            e.Filter.PropertyChanged += OnFilterPropertyChanged;
        }

        private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Example: two used filters give Counter 2; switching one to unused gives 1, and
            // switching it back gives 2.
            if (e.PropertyName == "IsUsed")
            {
                Filter filter = sender as Filter;
                if (filter.IsUsed)
                    Counter++;
                else
                    Counter--;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged; // copy of reference keeps tread safety
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return at once, so handlers are not removed twice.
            if (disposed) return;
            if (disposing)
            {
                softwareFilterManager.FilterAdded -= OnFilterAdded;
                softwareFilterManager.FilterRemoved -= OnFilterRemoved;
                softwareFilterManager.FiltersCleared -= OnFilterCleared;
                foreach (Filter filter in softwareFilterManager.Filters)
                {
                    filter.PropertyChanged -= OnFilterPropertyChanged;
                }
            }
            disposed = true;
        }
    }
}
