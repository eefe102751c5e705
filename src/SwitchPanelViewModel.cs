/*
 * Decides which panel fills the main area and builds it: the dashboard, one of three terminal
 * layouts, the parameters view, or a dashboard picked by name from the panel list. Each switch
 * first tears down the shown panel. That means saving and clearing a dashboard, releasing a
 * non-terminal factory's view model, unhooking grid column listeners and stopping cyclic sending.
 * Only then is the new control and its view model built. The terminal layouts share one
 * MainViewModel, made on first use and kept until Reload discards it. Frames the basic model
 * receives pass through one filter that is handed to every dashboard control, and a UI language
 * change rebuilds the shown panel. A separate parameters window can also be opened, one at a time.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using MPProject.XMLLibrary;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class SwitchPanelViewModel : INotifyPropertyChanged, IReloadable
    {
        #region Private fields
        private RelayCommand switchCommand;
        private RelayCommand showParameters;
        private RelayCommand closeParameters;
        private FrameworkElement currentPanel;
        private BasicModel basicModel;
        private MainModel terminalModel;
        private ParametersModel parametersModel;
        /// <summary>
        /// Factory for the shown panel's view model. DisposeCurrentPanelDataContext releases
        /// through it unless it is the terminal factory, and then sets it to null.
        /// </summary>
        private IViewModelFactory factory;
        private PanelTypes currentPanelType;
        private MainViewModel mainViewModel;
        private MainViewModelFactory mainViewModelFactory;
        private RelayCommand saveCommand;
        private MultipleDashboardViewModel multipleDashboardViewModel;
        private string currentPanelName;
        private ParametersCalculator parametersCalculator;
        /// <summary>
        /// Subscribed to FramesStorage in the constructor and set as FrameSource on each dashboard
        /// control, so all dashboards read from this one instance.
        /// </summary>
        private OnlyCanDataFrameFilter dashboardFrames = new OnlyCanDataFrameFilter();
        #endregion
        #region WindowData
        /// <summary>
        /// Non-null only while the parameters window is open; the window's Closed handler resets
        /// it.
        /// </summary>
        private ParametersWindow parametersWindow;
        #endregion

        #region events
        /// <summary>
        /// Raised by Clear; this class does nothing else when the configuration is cleared.
        /// </summary>
        public event EventHandler ConfigCleared;
        #endregion

        #region Properties
        #region Commands
        public RelayCommand SwitchCommand
        {
            get { return switchCommand; }
        }

        public RelayCommand CloseParametersWindowCommand
        {
            get { return closeParameters; }
        }

        public RelayCommand ShowParametersWindowCommand
        {
            get { return showParameters; }
        }

        public RelayCommand SaveCommand
        {
            get { return saveCommand; }
        }
        #endregion
        public FrameworkElement CurrentPanel
        {
            get { return currentPanel; }
            // Only switchExecute assigns the control, and each assignment raises CurrentPanel for
            // bindings.
            private set
            {
                currentPanel = value;
                NotifyPropertyChange("CurrentPanel");

            }
        }

        public string CurrentPanelName
        {
            get { return currentPanelName; }
            set
            {
                currentPanelName = value;
                NotifyPropertyChange("CurrentPanelName");
            }
        }

        public PanelTypes CurrentPanelType
        {
            get { return currentPanelType; }
            set
            {
                currentPanelType = value;
                NotifyPropertyChange("CurrentPanelType");
            }
        }

        /// <summary>
        /// Set from outside. CreateMainViewModel adds it to the reloadable list only if it was set
        /// before the first terminal panel is built.
        /// </summary>
        public MultipleDashboardViewModel MultipleDashboardViewModel
        {
            get { return multipleDashboardViewModel; }
            set
            {
                multipleDashboardViewModel = value;
                NotifyPropertyChange("MultipleDashboardViewModel");
            }
        }

        /// <summary>
        /// The frames the program receives, as the parameters calculator gets them; each dashboard
        /// panel hands them to the text-value controls dropped on it.
        /// </summary>
        public IFrameDeliverable<FrameLLC> DashboardFrames
        {
            get { return dashboardFrames; }
        }

        private DashboardViewsDic dashboardViewsDic;
        public DashboardViewsDic DashboardViewsDic
        {
            get { return dashboardViewsDic; }
            set { dashboardViewsDic = value; }
        }

        #endregion
        /// <summary>
        /// The commands are made here. From this point on, received frames flow into
        /// dashboardFrames whether or not a dashboard is shown.
        /// </summary>
        public SwitchPanelViewModel(BasicModel basicModel, MainModel terminalModel, ParametersModel parametersModel,
                                    ParametersCalculator parametersCalculator)
        {
            this.basicModel = basicModel;
            this.terminalModel = terminalModel;
            this.parametersModel = parametersModel;
            this.parametersCalculator = parametersCalculator;
            showParameters = new RelayCommand(ShowParametersExecute);
            closeParameters = new RelayCommand(CloseParametersExecute);
            switchCommand = new RelayCommand(switchExecute, canSwitchExecute);
            saveCommand = new RelayCommand(saveExecute);
            basicModel.FramesStorage.NewFramesReceived += dashboardFrames.GetFrames;
        }


        /// <summary>
        /// Blocks only a repeat of the current PanelTypes value; a dashboard name or any other
        /// argument is always allowed. With Terminal shown, Terminal gives false, while Parameters
        /// or "Panel2" gives true.
        /// </summary>
        private bool canSwitchExecute(object obj)
        {
            if(obj is PanelTypes)
            {
                return !(currentPanelType == (PanelTypes)obj); //Disable the button, when the current page is selected
            }
            else
                return true;
        }

        private void switchExecute(object obj)
        {
            // Arguments that are neither a PanelTypes value nor a dashboard name do nothing.
            if (obj is PanelTypes || obj is string)
            {
                // The selection is cleared on every switch; the named-dashboard path sets it again
                // to the matched item.
                if (multipleDashboardViewModel != null) multipleDashboardViewModel.SelectedItem = null;
                FrameworkElement panel = null;
                if (obj is PanelTypes)
                {
                    CurrentPanelType = (PanelTypes)obj;
                    // Runs while currentPanel still holds the old control, so its listeners are
                    // removed and a shown dashboard is saved before CreateDashboard reads the XML
                    // again.
                    DisposeCurrentPanelDataContext();
                    // A value without a case here leaves panel null and CurrentPanel unchanged.
                    switch ((PanelTypes)obj)
                    {
                        case PanelTypes.DashBoard:
                            panel = CreateDashboard();
                            break;
                        case PanelTypes.Terminal:
                            panel = CreateTerminalPanel();
                            break;
                        case PanelTypes.SimplifiedTerminal:
                            panel = CreateSimplifiedTerminalPanel();
                            break;
                        case PanelTypes.NewTerminal:
                            panel = CreateNewStyleTerminalPanel();
                            break;
                        case PanelTypes.Parameters:
                            panel = CreateParametersPanel();
                            break;
                    }
                }

                if (obj is string)
                {
                    // A name always counts as a dashboard switch, so while this panel is shown,
                    // canSwitchExecute blocks the plain DashBoard type.
                    CurrentPanelType = PanelTypes.DashBoard;
                    DisposeCurrentPanelDataContext();
                    panel = CreateDashboard((string)obj);
                }
                // IsCounted is true only while the DashBoard type is current and false for every
                // other panel.
                parametersModel.ParametersCalculator.IsCounted = currentPanelType == PanelTypes.DashBoard; 
                if (panel != null)
                {
                    CurrentPanel = panel;
                    // From the first panel shown on, a language change builds the shown panel again.
                    Infralution.Localization.Wpf.CultureManager.UICultureChanged -= OnUICultureChanged;
                    Infralution.Localization.Wpf.CultureManager.UICultureChanged += OnUICultureChanged;
                }

                System.ComponentModel.DependencyPropertyDescriptor dpd;
                // For these two layouts, each change to the grid's ColumnInfo is reported to the
                // configuration change tracker. The matching RemoveValueChanged runs in
                // DisposeCurrentPanelDataContext, and NewSnifferUserControl is not hooked.
                if (CurrentPanel is MainSnifferUserControl)
                {
                    dpd = DependencyPropertyDescriptor.FromProperty(EnhancedDataGrid.ColumnInfoProperty, typeof (EnhancedDataGrid));
                    if (dpd != null)
                    {
                        dpd.AddValueChanged((CurrentPanel as MainSnifferUserControl).terminal.listBox, basicModel.ConfigurationChangeTracker.OnConfigurationChanged);
                    }
                }
                if (CurrentPanel is SimplifiedMainSnifferControl)
                {
                    dpd = DependencyPropertyDescriptor.FromProperty(EnhancedDataGrid.ColumnInfoProperty, typeof(EnhancedDataGrid));
                    if (dpd != null)
                    {
                        dpd.AddValueChanged((CurrentPanel as SimplifiedMainSnifferControl).terminal.listBox, basicModel.ConfigurationChangeTracker.OnConfigurationChanged);
                    }
                }
            }
        }

        /// <summary>
        /// The shown panel's texts are read when it is built, so it is built again in the new
        /// language, keeping its view model.
        /// </summary>
        private void OnUICultureChanged(object sender, EventArgs e)
        {
            // Execute is called directly with the current type, so the rebuild goes through
            // switchExecute and its full teardown, including saving a shown dashboard.
            switchCommand.Execute(currentPanelType);
        }

        /// <summary>
        /// Passes false, so the shown dashboard is saved but its view model is not cleared.
        /// </summary>
        private void saveExecute(object obj)
        {
            SaveDashboard(false);
        }

        /// <summary>
        /// Acts only when a dashboard control is shown. It turns edit mode off, saves the whole XML
        /// configuration, and clears the view model only when leaving is true. Other panel types
        /// save nothing here.
        /// </summary>
        private void SaveDashboard(bool leaving = true) //Not good, because of different panel types, but no other way
        {
            if (currentPanel is DashBoardUserControl)
            {
                var dashboardViewModel = (currentPanel as DashBoardUserControl).DataContext as DashboardViewModel2;
                if(dashboardViewModel != null)
                {
                    if (dashboardViewModel.DictionaryChooser != null)
                        dashboardViewModel.DictionaryChooser.SaveOnSwitch(false);
                    dashboardViewModel.IsEditionMode = false;
                }
                basicModel.XmlSaver.Save();
                if (dashboardViewModel != null && leaving)
                    dashboardViewModel.Clear();
            }
        }

        private MainSnifferUserControl CreateTerminalPanel()
        {
            var terminalPanel = new MainSnifferUserControl();
            CreateMainViewModel();
            terminalPanel.DataContext = mainViewModel;
            return terminalPanel;
        }

        private SimplifiedMainSnifferControl CreateSimplifiedTerminalPanel()
        {
            var terminalPanel = new SimplifiedMainSnifferControl();
            CreateMainViewModel();
            // The simplified layout sets TimeStampWithoutNotify on the shared communication
            // settings before it binds the view model.
            basicModel.CommunicationSettings.TimeStampWithoutNotify = true;
            terminalPanel.DataContext = mainViewModel;
            return terminalPanel;
        }

        private NewSnifferUserControl CreateNewStyleTerminalPanel()
        {
            var terminalPanel = new NewSnifferUserControl();
            CreateMainViewModel();            
            terminalPanel.DataContext = mainViewModel;
            return terminalPanel;
        }

        /// <summary>
        /// Builds the shared terminal view model only when none exists, so switching among the
        /// three terminal layouts reuses it. The reloadable list takes this object, both models,
        /// and whichever dashboard holders are set at that moment.
        /// </summary>
        private void CreateMainViewModel()
        {
            if(mainViewModel == null)
            {
                mainViewModelFactory = new MainViewModelFactory();
                mainViewModelFactory.ReloadableList.Add(this);
                mainViewModelFactory.ReloadableList.Add(basicModel);
                mainViewModelFactory.ReloadableList.Add(terminalModel);
                if (this.MultipleDashboardViewModel != null)
                    mainViewModelFactory.ReloadableList.Add(this.MultipleDashboardViewModel);
                if (this.DashboardViewsDic != null)
                {
                    mainViewModelFactory.ReloadableList.Add(this.DashboardViewsDic);
                }
                // Stored as factory, but DisposeCurrentPanelDataContext skips
                // MainViewModelFactory, so the shared view model survives switches and is released
                // only by Reload.
                factory = mainViewModelFactory;
                mainViewModelFactory.BasicModel = basicModel;
                mainViewModelFactory.TerminalModel = terminalModel;
                mainViewModelFactory.ParametersModel = parametersModel;
                mainViewModel = factory.Create() as MainViewModel;
            }
        }

        /// <summary>
        /// Builds a fresh dashboard view model and fills it by reading the configuration through
        /// the registered DashboardXmlSaver; when no such saver exists, the view model keeps its
        /// defaults.
        /// </summary>
        private FrameworkElement CreateDashboard()
        {
            var dashboardPanel = new DashBoardUserControl { FrameSource = dashboardFrames };
            var dashboardViewModel = new DashboardViewModel2(parametersModel);
            var xmlSaver =
                basicModel.XmlSaver.XMLSavers.FirstOrDefault(x => x is DashboardXmlSaver) as DashboardXmlSaver;
            if (xmlSaver != null)
            {
                xmlSaver.DashboardViewModel = dashboardViewModel;
                basicModel.XmlSaver.Read(xmlSaver);
            }
            CurrentPanelName = dashboardViewModel.Name;
            dashboardPanel.DataContext = dashboardViewModel;
            return dashboardPanel;
        }

        /// <summary>
        /// Reuses the view model of the panel item with this name. With items Panel1 and Panel2,
        /// "Panel2" binds Panel2's view model and selects that item. If nothing matches or no list
        /// is set, the control gets no DataContext and CurrentPanelName keeps its old value.
        /// </summary>
        private FrameworkElement CreateDashboard(string name)
        {
            var dashboardPanelControl = new DashBoardUserControl { FrameSource = dashboardFrames };
            if (multipleDashboardViewModel != null)
            {
                var item = multipleDashboardViewModel.PanelItems.FirstOrDefault(y => y.Name == name);
                if (item != null)
                {
                    var dashboardViewModel = item.DashboardViewModel;
                    // Assigned on every show, so the reused view model works with this object's
                    // parameters model.
                    dashboardViewModel.ParamsModel = parametersModel;
                    dashboardPanelControl.DataContext = dashboardViewModel;
                    CurrentPanelName = dashboardViewModel.Name;
                    multipleDashboardViewModel.SelectedItem = item;
                }
            }
            return dashboardPanelControl;
        }

        private ParametersUserControl CreateParametersPanel()
        {
            var parametersPanelControl = new ParametersUserControl();
            // Kept in factory so that the next teardown calls its DisposeCurrentViewModel.
            factory = new ParametersCompositeViewModelFactory{ParametersModel = parametersModel, Saver = basicModel.XmlSaver};
            var compositeViewModel = factory.Create();
            parametersPanelControl.DataContext = compositeViewModel;
            return parametersPanelControl;
        }

        /// <summary>
        /// At most one window exists at a time; later calls restore it from minimized and focus it
        /// instead of opening another.
        /// </summary>
        private void ShowParametersExecute(object obj)
        {
            if (parametersWindow == null)
            {
                parametersWindow = new ParametersWindow();
                // Clearing the field when the window closes lets the next call open a new window.
                parametersWindow.Closed += (sender, e) => parametersWindow = null;
                parametersWindow.DataContext = new ParametersCompositeViewModel(parametersModel, basicModel.XmlSaver);
                parametersWindow.Show();
            }
            if (parametersWindow.WindowState == WindowState.Minimized)
                parametersWindow.WindowState = WindowState.Normal;
            parametersWindow.Focus();
        }

        private void CloseParametersExecute(object obj)
        {
            if (parametersWindow != null)
                parametersWindow.Close();
        }

        /// <summary>
        /// Works on currentPanel before switchExecute replaces it. First the old factory's view
        /// model is released and the column listeners are removed from the outgoing control. Then
        /// SaveDashboard handles a shown dashboard, factory is reset and cyclic sending stops. The
        /// teardown ends with a full collection that waits for finalizers.
        /// </summary>
        private void DisposeCurrentPanelDataContext()
        {
            if (factory != null && !(factory is MainViewModelFactory))
                factory.DisposeCurrentViewModel();
            System.ComponentModel.DependencyPropertyDescriptor dpd;
            if (currentPanel is MainSnifferUserControl)
            {
                dpd = DependencyPropertyDescriptor.FromProperty(EnhancedDataGrid.ColumnInfoProperty, typeof(EnhancedDataGrid));
                if (dpd != null)
                {
                    dpd.RemoveValueChanged((currentPanel as MainSnifferUserControl).terminal.listBox, basicModel.ConfigurationChangeTracker.OnConfigurationChanged);
                }
            }
            if (currentPanel is SimplifiedMainSnifferControl)
            {
                dpd = DependencyPropertyDescriptor.FromProperty(EnhancedDataGrid.ColumnInfoProperty, typeof(EnhancedDataGrid));
                if (dpd != null)
                {
                    dpd.RemoveValueChanged((currentPanel as SimplifiedMainSnifferControl).terminal.listBox, basicModel.ConfigurationChangeTracker.OnConfigurationChanged);
                }
            }
            // Uses the default leaving value of true, so a dashboard's view model is cleared after
            // saving.
            SaveDashboard();
            factory = null;
            parametersCalculator.StopCyclicSending();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }

        #region NotifyPropertyChange

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IReloadable

        /// <summary>
        /// Only raises ConfigCleared and disposes nothing itself.
        /// </summary>
        public void Clear()
        {
            if (ConfigCleared != null)
                ConfigCleared(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposes and drops the shared terminal view model, then rebuilds the current panel type,
        /// so a terminal layout gets a new MainViewModel. Because only the type is passed, a
        /// dashboard that was shown by name is rebuilt as the unnamed dashboard.
        /// </summary>
        public void Reload()
        {
            if (mainViewModelFactory != null) 
                mainViewModelFactory.DisposeCurrentViewModel();
            mainViewModel = null;
            switchCommand.Execute(currentPanelType);
        }
        #endregion
    }
}
