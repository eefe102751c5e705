/*
 * Drives paging and filtered display for one auxiliary frame view over a
 * StorageToDisplayChainManager. Picking a page index refreshes the chain's display and a
 * FiltersAndFrameSourceFilterView built over the default collection view of the header-unique
 * display manager's data. Changes from the source filter, the software filter manager and each
 * individual filter all go to one handler. That handler re-syncs the frame source and, when the
 * filter state calls for it, refreshes both displays. Prev, Next and CurrentPage commands page
 * through storage, and their enabled state is re-checked whenever storage or the chain's selected
 * index changes; Dispose detaches all of these subscriptions.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class AuxiliaryTerminalViewModel<T> : IDisposable, INotifyPropertyChanged
        where T : class
    {
        private bool alreadyDisposed;
        private StorageToDisplayChainManager<T> storageToDisplayChainManager;
        private DisplayManager<T> headerUniqueReceivedDisplayManager;
        private FiltersAndFrameSourceFilterView filtersAndFrameSourceFilterView;
        private SourceFilter sourceFilter;
        private SoftwareFiltersManager softwareFilters;

        public StorageToDisplayChainManager<T> StorageToDisplayChainManager
        {
            get { return storageToDisplayChainManager; }
        }

        /// <summary>
        /// Index -1 means the current page rather than a stored one. The setter refreshes the chain
        /// display before the filter view so the view sees the new page, then notifies bindings.
        /// </summary>
        public int SelectedIndex
        {
            get { return storageToDisplayChainManager.SelectedIndex; }
            set 
            {
                storageToDisplayChainManager.SelectedIndex = value;
                this.StorageToDisplayChainManager.UpdateDisplay();
                filtersAndFrameSourceFilterView.Update();
                NotifyPropertyChange("SelectedIndex");
            }
        }

        private MyCommand prevCommand;
        public MyCommand PrevCommand
        {
            get
            {
                return prevCommand;
            }
        }

        private MyCommand nextCommand;
        public MyCommand NextCommand
        {
            get
            {
                return nextCommand;
            }
        }

        private MyCommand currentPageCommand;
        public MyCommand CurrentPageCommand
        {
            get
            {
                return currentPageCommand;
            }
        }

        /// <summary>
        /// Handler order matters here: OnDisplayChanged is attached to FilterAdded before
        /// OnFilterAdded, so the display is refreshed for an added filter before that filter's own
        /// PropertyChanged gets hooked.
        /// </summary>
        public AuxiliaryTerminalViewModel(
            StorageToDisplayChainManager<T> storageToDisplayChainManager, 
            SourceFilter sourceFilter,
            SoftwareFiltersManager softwareFilters,
            DisplayManager<T> headerUniqueReceivedDisplayManager)
        {
            this.storageToDisplayChainManager = storageToDisplayChainManager;
            this.headerUniqueReceivedDisplayManager = headerUniqueReceivedDisplayManager;
            this.sourceFilter = sourceFilter;
            this.softwareFilters = softwareFilters;

            filtersAndFrameSourceFilterView = new FiltersAndFrameSourceFilterView()
            {
                FrameSource = this.sourceFilter.FrameSource
            };
            filtersAndFrameSourceFilterView.View = CollectionViewSource.GetDefaultView(this.headerUniqueReceivedDisplayManager.Data);
            filtersAndFrameSourceFilterView.SoftwareFilterManager = this.softwareFilters;

            this.sourceFilter.PropertyChanged += OnDisplayChanged;            
            // Only filters already present are hooked here; later additions and removals are
            // tracked through OnFilterAdded and OnFilterRemoved.
            foreach (Filter f in this.softwareFilters.Filters)
                f.PropertyChanged += OnDisplayChanged;
            this.softwareFilters.FilterAdded += OnDisplayChanged;
            this.softwareFilters.FilterRemoved += OnDisplayChanged;
            this.softwareFilters.FiltersCleared += OnDisplayChanged;

            this.softwareFilters.FilterAdded += OnFilterAdded;
            this.softwareFilters.FilterRemoved += OnFilterRemoved;
            this.softwareFilters.FiltersCleared += OnFilterCleared;

            this.softwareFilters.PropertyChanged += OnDisplayChanged;

            prevCommand = new MyCommand(PrevExecute, CanPrevExecute);
            nextCommand = new MyCommand(NextExecute, CanNextExecute);
            currentPageCommand = new MyCommand(CurrentPageExecute, CanCurrentPageExecute);
            this.storageToDisplayChainManager.Storage.PropertyChanged += OnCommandUpdate;
            this.storageToDisplayChainManager.PropertyChanged += OnIndexChange;
        }

        /// <summary>
        /// Relays index changes made directly on the chain manager, such as TerminalViewModel
        /// resetting it to -1, so bindings and command states follow even when the SelectedIndex
        /// setter was bypassed.
        /// </summary>
        private void OnIndexChange(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                NotifyPropertyChange("SelectedIndex");
                OnCommandUpdate(this, null);
            }
        }

        /// <summary>
        /// Sender and args are ignored, which lets OnIndexChange call it with null args.
        /// </summary>
        private void OnCommandUpdate(object sender, PropertyChangedEventArgs e)
        {
            prevCommand.FireCanExecutedChanged();
            nextCommand.FireCanExecutedChanged();
            currentPageCommand.FireCanExecutedChanged();
        }

        private bool CanCurrentPageExecute()
        {
            return SelectedIndex != -1;
        }

        private void CurrentPageExecute()
        {
            SelectedIndex = -1;
        }

        /// <summary>
        /// With CurrentPageIndex 3, pages 0 to 2 can advance, so the highest reachable index is 3,
        /// while -1 cannot advance at all.
        /// </summary>
        private bool CanNextExecute()
        {
            return SelectedIndex >=0 && SelectedIndex < storageToDisplayChainManager.Storage.CurrentPageIndex;
        }

        private void NextExecute()
        {
            SelectedIndex++;
        }

        /// <summary>
        /// From -1 this is allowed whenever at least one page precedes CurrentPageIndex; from a
        /// stored page it is allowed for any page but the first.
        /// </summary>
        private bool CanPrevExecute()
        {
            return storageToDisplayChainManager.Storage.CurrentPageIndex > 0 && SelectedIndex != 0;
        }

        /// <summary>
        /// From -1, Prev jumps to CurrentPageIndex - 1 (3 gives 2); otherwise it steps back by one.
        /// </summary>
        private void PrevExecute()
        {
            if (SelectedIndex == -1)
                SelectedIndex = storageToDisplayChainManager.Storage.CurrentPageIndex - 1;
            else
                SelectedIndex--;
        }

        private void OnFilterAdded(object sender, FilterEventArgs e)
        {
            e.Filter.PropertyChanged += OnDisplayChanged;
        }

        private void OnFilterRemoved(object sender, FilterEventArgs e)
        {
            e.Filter.PropertyChanged -= OnDisplayChanged;
        }

        /// <summary>
        /// Detaches only from the filters still listed in Filters when the event is raised.
        /// </summary>
        private void OnFilterCleared(object sender, EventArgs e)
        {
            foreach (Filter f in softwareFilters.Filters)
                f.PropertyChanged -= OnDisplayChanged;
        }

        /// <summary>
        /// The frame source is copied before the filter check, so it stays in sync even when the
        /// refresh is skipped.
        /// </summary>
        private void OnDisplayChanged(object sender, EventArgs e)
        {   
            filtersAndFrameSourceFilterView.FrameSource = sourceFilter.FrameSource;

            // The refresh is skipped only while FilterType is None and the event comes from an
            // individual Filter, or from the filter manager with args that are not
            // PropertyChangedEventArgs. Events from any other sender, and property changes of the
            // manager itself, always refresh.
            if (!((!(sender is Filter) && (sender != this.softwareFilters || e is PropertyChangedEventArgs)) || this.softwareFilters.FilterType != SoftwareFilterType.None))
                return;

            storageToDisplayChainManager.UpdateDisplay();
            filtersAndFrameSourceFilterView.Update();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }
        
        /// <summary>
        /// Unsubscribes everything the constructor hooked, plus the filters still in the list;
        /// filters removed earlier were already detached by OnFilterRemoved. The flag turns repeat
        /// calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;

            if (disposing)
            {
                foreach (Filter f in softwareFilters.Filters)
                    f.PropertyChanged -= OnDisplayChanged;
                softwareFilters.FilterAdded -= OnDisplayChanged;
                softwareFilters.FilterRemoved -= OnDisplayChanged;
                softwareFilters.FiltersCleared -= OnDisplayChanged;

                softwareFilters.FilterAdded -= OnFilterAdded;
                softwareFilters.FilterRemoved -= OnFilterRemoved;
                softwareFilters.FiltersCleared -= OnFilterCleared;

                softwareFilters.PropertyChanged -= OnDisplayChanged;

                storageToDisplayChainManager.Storage.PropertyChanged -= OnCommandUpdate;
                storageToDisplayChainManager.PropertyChanged -= OnIndexChange;

                sourceFilter.PropertyChanged -= OnDisplayChanged;
            }
            alreadyDisposed = true;
        }

        #endregion
    }
}
