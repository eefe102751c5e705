/*
 * Clears IsRunning on the ReqParam of request gauges that leave the dashboard view model's control
 * collection. Removing a single ReqReciveGaugeViewModel clears it only if no remaining request
 * gauge uses the same parameter. Replacing the whole collection clears it for every request gauge
 * in the old one and then subscribes to the new collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CanSnifferWPF
{
    /// <summary>
    /// Klasa powstała w wyniku naprawiania błędu CAN_68
    /// Obsugiwać ma wyłączenie nadawania ramek dla parametru na wyrzuconej kontrolce
    /// </summary>
    public class DashboardOnControlRemoveSendingBreaker
    {
        private DashboardViewModel2 dashboardViewModel;

        public DashboardOnControlRemoveSendingBreaker(DashboardViewModel2 dashboardViewModel)
        {
            this.dashboardViewModel = dashboardViewModel;
            this.dashboardViewModel.PropertyChanged += OnPropertyChanged;
            if(this.dashboardViewModel.ControlsViewModelCollection != null)
                this.dashboardViewModel.ControlsViewModelCollection.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Only Remove actions are handled. The collection raises the event after the item has left
        /// it, so the FirstOrDefault search sees only the remaining controls. Example: two gauges
        /// share one parameter; removing the first leaves the parameter running, and removing the
        /// second sets IsRunning to false.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:

                    foreach( var oldItem in e.OldItems )
                    {
                        var vm = (oldItem as ReqReciveGaugeViewModel);
                        if(vm != null && vm.ReqParam != null )
                        {
                            if ( dashboardViewModel.ControlsViewModelCollection.FirstOrDefault(
                                y => (y is ReqReciveGaugeViewModel) && ( ( ReqReciveGaugeViewModel ) y ).ReqParam == vm.ReqParam ) == null)
                                vm.ReqParam.IsRunning = false;
                        }
                    }
                    break;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ControlsViewModelCollection":
                    // The old collection is known only when the event carries
                    // PropertyChangedEventArgsWithOldValue; with plain arguments, the old gauges
                    // are left as they are. No shared-use check is made here, since the whole old
                    // collection has been replaced.
                    var argsWithOldValue = e as PropertyChangedEventArgsWithOldValue;
                    if (argsWithOldValue != null)
                    {
                        var oldControls = argsWithOldValue.OldValue as ObservableCollection<CanSnifferControlViewModel>;
                        if (oldControls != null)
                        {
                            foreach (var p in oldControls)
                            {
                                var vm = (p as ReqReciveGaugeViewModel);
                                if (vm != null && vm.ReqParam != null)
                                    vm.ReqParam.IsRunning = false;
                            }
                        }
                    }

                    if(dashboardViewModel.ControlsViewModelCollection != null)
                        dashboardViewModel.ControlsViewModelCollection.CollectionChanged += OnCollectionChanged;
                    break;
            }
        }
    }
}
