/*
 * Keeps a list of named dashboard panels, each wrapping a DashboardViewModel2, and offers Add and
 * Delete commands over that list. New panels come from the assigned view model factory and get the
 * first free name of the form Panel1, Panel2 and so on, with the Add command limited to ten
 * panels. The selected panel cannot be deleted, and a panel that holds controls is deleted unless
 * the user answers No. PanelItem sends each rename back through its owner so that no two panels
 * share a name, and Clear disposes every panel's view model before emptying the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MPProject.XMLLibrary;

namespace CanSnifferWPF
{
    public class MultipleDashboardViewModel : IReloadable, INotifyPropertyChanged
    {
        #region Private fields
        private RelayCommand delete;
        private RelayCommand add;
        /// <summary>
        /// Both CanDeleteExecute and DeleteExecute check this field, so the selected panel can
        /// never be deleted.
        /// </summary>
        private PanelItem selectedItem;
        #endregion
        #region Static Fields
        private static readonly string DashboardOriginalName = "Panel";
        /// <summary>
        /// Applies only to the Add command: CanAddExecute is true while fewer than ten panels
        /// exist, and AddViewModel adds without this check.
        /// </summary>
        private static readonly int MaxPanels = 10;
        #endregion

        #region Properties
        public ObservableCollection<PanelItem> PanelItems { get; private set; } 
        #region Commands
        public RelayCommand Delete
        {
            get { return delete; }
        }

        public RelayCommand Add
        {
            get { return add; }
        }
        #endregion
        public PanelItem SelectedItem
        {
            get { return selectedItem; }
            // Refreshes the newly selected dashboard's dictionary chooser only when every link in
            // the chain is set; setting null only raises the change.
            set
            {
                selectedItem = value;
                if (selectedItem != null && selectedItem.DashboardViewModel != null && selectedItem.DashboardViewModel.DictionaryChooser != null)
                    selectedItem.DashboardViewModel.DictionaryChooser.Refresh();
                NotifyPropertyChange("SelectedItem");
            }
        }

        private IViewModelFactory dashboardViewModelFactory;

        public IViewModelFactory DashboardViewModelFactory
        {
            // Other code can only write this property. AddExecute reads the backing field and
            // casts the Create result to DashboardViewModel2, so the factory must be assigned
            // before the Add command runs.
            private get { return dashboardViewModelFactory; }
            set { dashboardViewModelFactory = value; }
        } 
        #endregion

        public MultipleDashboardViewModel()
        {
            PanelItems = new ObservableCollection<PanelItem>();

            add = new RelayCommand(AddExecute, CanAddExecute);
            delete = new RelayCommand(DeleteExecute, CanDeleteExecute);
        }

        /// <summary>
        /// Wraps a view model built elsewhere and keeps its current name; this path neither checks
        /// that name against the other panels nor applies MaxPanels.
        /// </summary>
        public void AddViewModel(DashboardViewModel2 vm)
        {
            PanelItems.Add(new PanelItem(this, vm));
        }

        /// <summary>
        /// True when no other panel already has newName; the panel being renamed is left out of the
        /// check, so keeping its own name passes. With Panel1 and Panel2, renaming Panel1 to Panel2
        /// gives false and to Panel1 gives true. It also raises Name on this owner before checking.
        /// </summary>
        private bool CheckNameValidity(string newName, PanelItem dashboardItem)
        {
            NotifyPropertyChange("Name");
            return !PanelItems.Any(x => x != dashboardItem && x.Name == newName);
        }

        /// <summary>
        /// Disabled for anything that is not a PanelItem and for the selected panel.
        /// </summary>
        private bool CanDeleteExecute(object obj)
        {
            return obj is PanelItem && selectedItem != obj;
        }

        private void DeleteExecute(object obj)
        {
            var panelToRemove = obj as PanelItem;
            if (panelToRemove != null)
            {
                // Repeats the selection check because an ICommand's Execute can be called without
                // CanExecute; in that case the user sees an error and nothing is removed.
                if(panelToRemove == selectedItem)
                {
                    ShowRemovalError();
                    return;
                }

                // A panel with a null or empty controls collection is removed without asking.
                if(panelToRemove.DashboardViewModel.ControlsViewModelCollection != null && 
                   panelToRemove.DashboardViewModel.ControlsViewModelCollection.Count > 0)
                {
                    if (!AskRemoval())
                        return;
                }

                // The view model is disposed only after the panel leaves the list; a No answer
                // leaves both untouched.
                PanelItems.Remove(panelToRemove);
                panelToRemove.DashboardViewModel.Dispose();
            }
        }

        private static void ShowRemovalError()
        {
            System.Windows.MessageBox.Show(Properties.Resources.PanelRemovalError,
                Properties.Resources.PanelRemovalTitle,
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }

        private static bool AskRemoval()
        {
            // Only an explicit No keeps the panel.
            return System.Windows.MessageBox.Show(Properties.Resources.PanelRemovalQuestion,
                Properties.Resources.PanelRemovalTitle,
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) != System.Windows.MessageBoxResult.No;
        }

        private bool CanAddExecute(object obj)
        {
            return PanelItems.Count < MaxPanels;
        }

        private void AddExecute(object obj)
        {
            // A string argument is used as the name exactly as given. Otherwise Panel1, Panel2 and
            // so on are tried until one is unused: with Panel1 and Panel3 present the loop stops
            // at Panel2. The lambda reads candidateName as it stands at each test.
            var candidateName = obj as string;
            if (candidateName == null)
            {
                var i = 1;
                do
                {
                    candidateName = DashboardOriginalName + i++;
                } while (PanelItems.Any(x => x.Name == candidateName));
            }

            var viewModel = dashboardViewModelFactory.Create() as DashboardViewModel2;
            viewModel.Name = candidateName;
            PanelItems.Add(new PanelItem(this, viewModel));
        }

        /// <summary>
        /// Disposes each wrapped view model first and then empties the list.
        /// </summary>
        public void Clear()
        {
            foreach (var item in PanelItems)
            {
                item.DashboardViewModel.Dispose();
            } 
            PanelItems.Clear();
        }

        public void Reload()
        {
            
        }

        #region Subclass Panel

        /// <summary>
        /// Exposes the dashboard view model's name for binding and sends every rename through the
        /// owner's uniqueness check.
        /// </summary>
        public class PanelItem : INotifyPropertyChanged
        {
            private MultipleDashboardViewModel parent;
            private DashboardViewModel2 dashboardViewModel;

            public string Name
            {
                get { return dashboardViewModel.Name; }
                set
                {
                    // A duplicate name is dropped and the old one is kept. Name is raised either
                    // way, so listeners reread the name that is actually held.
                    if(parent.CheckNameValidity(value, this))
                    {
                        dashboardViewModel.Name = value;
                    }
                    NotifyPropertyChange("Name");
                }
            }

            public DashboardViewModel2 DashboardViewModel
            {
                get { return dashboardViewModel; }
            }
            
            public PanelItem(MultipleDashboardViewModel parent, DashboardViewModel2 dashboardViewModel)
            {
                this.parent = parent;
                this.dashboardViewModel = dashboardViewModel;
            }

            #region NotifyPropertyChange

            public event PropertyChangedEventHandler PropertyChanged;
            protected void NotifyPropertyChange(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
        #endregion

        #region NotifyPropertyChange

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
