/*
 * Builds the application's models, registers every persisted setting with one XML configuration
 * saver, marks the configuration as changed when a saved setting changes, and raises DeviceChanged
 * on device notifications from the window's message loop. A derived window must call
 * InitializeBeforeUIComponents, then its own InitializeComponent, then InitializeAfterUIComponents
 * with the first panel to show. The first call creates the saver, the change tracker and the
 * models. The second registers section savers, reads the file and only then subscribes change
 * handlers. Loading the window starts a background device scan, and source initialization installs
 * the message hook.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using DataGridSorting;
using MPProject.CommunicationClassLibrary;
using MPProject.XMLLibrary;
using WpfControl.CustomControl;
using Application = System.Windows.Application;


namespace CanSnifferWPF
{
    /// <summary>
    /// The window itself is handed to BasicModel's constructor, and it exposes DeviceChanged as its
    /// IDeviceChangedInformable member.
    /// </summary>
    public class WindowBase : Window, IDeviceChangedInformable
    {
        /// <summary>
        /// Holds the thread started in OnLoaded, which runs DevicesScanner.Scan once.
        /// </summary>
        protected Thread scanThread;
        protected BasicModel basicModel;
        protected MainModel terminalModel;
        protected ParametersModel parametersModel;
        /// <summary>
        /// Shared by SwitchPanelViewModel, DashboardViewsDicXmlSaver and DashboardViewModelFactory,
        /// so all of them see the same dashboard views.
        /// </summary>
        protected DashboardViewsDic dashboardViewDic;
        /// <summary>
        /// Stays null when basicModel.FrameLLCSender is null, because the calculator is built
        /// around that sender.
        /// </summary>
        protected ParametersCalculator parametersCalculator;
        /// <summary>
        /// Receives every OnConfigurationChanged call wired in InitializeAfterUIComponents, and
        /// OnFileRead resets its UnsavedChanges flag.
        /// </summary>
        public ConfigurationChangeTracker ConfigurationChangeTracker { get; private set; }
        /// <summary>
        /// A single saver that every section serializer is added to; it opens the file named in
        /// config.txt, or config.xml when none is recorded.
        /// </summary>
        public XMLSaver XmlSaver { get; private set; }
        public VersionInfoWithDate VersionInfo { get; private set; }
        public SwitchPanelViewModel SwitchPanelViewModel { get; private set; }
        /// <summary>
        /// Runs on FileSaved: it notifies the tracker, then records the saved file name so the next
        /// start opens the same file.
        /// </summary>
        private void OnFileSaved(object sender, PropertyChangedEventArgs e)
        {
            ConfigurationChangeTracker.OnConfigurationSaved(sender, e);
            FirstLineStringWriter.WriteFile("config.txt", XmlSaver.FileName);
        }
        /// <summary>
        /// Once a file has been read, the in-memory state matches it, so the unsaved flag is
        /// cleared; the file name is recorded the same way as after a save.
        /// </summary>
        private void OnFileRead(object sender, PropertyChangedEventArgs e)
        {
            FirstLineStringWriter.WriteFile("config.txt", XmlSaver.FileName);
            ConfigurationChangeTracker.UnsavedChanges = false;
        }
        /// <summary>
        /// Only subscribes Loaded; the models come from the Initialize methods, so OnLoaded depends
        /// on a derived constructor having called them first.
        /// </summary>
        public WindowBase()
        {
            Loaded += OnLoaded;
        }
        /// <summary>
        /// Builds objects in dependency order: saver, tracker, BasicModel, MainModel wrapping it,
        /// then the calculator and ParametersModel that use both.
        /// </summary>
        protected void InitializeBeforeUIComponents()
        {
            WinApi.TimeBeginPeriod(1);
            VersionInfo = new VersionInfoWithDate(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string fileName;
            // When ReadFile returns false, no remembered file name is available and the default
            // config.xml is used.
            if (FirstLineStringWriter.ReadFile("config.txt", out fileName))
            {
                XmlSaver = new XMLSaver(fileName, "config");
            }
            else
            {
                XmlSaver = new XMLSaver("config.xml", "config");
            }
            // Subscribed before any Read call, so the first read already clears the unsaved flag
            // and records the file name.
            XmlSaver.FileSaved += OnFileSaved;
            XmlSaver.FileRead += OnFileRead;
            ConfigurationChangeTracker = new ConfigurationChangeTracker();
            basicModel = new BasicModel(XmlSaver, ConfigurationChangeTracker, this);
            terminalModel = new MainModel(basicModel);
            if (basicModel.FrameLLCSender != null)
            {
                parametersCalculator = new ParametersCalculator(ParameterIdManager.Instance, basicModel.FrameLLCSender)
                {
                    ParametersSenders = terminalModel.SendersList
                };
            }
            else
            {
                parametersCalculator = null;
            }
            parametersModel = new ParametersModel()
            {
                MainComponent = new Composite(),
                ParametersCalculator = parametersCalculator
            };
            dashboardViewDic = new DashboardViewsDic();
            // Each batch of frames reported by FramesStorage is passed to the calculator's
            // GetFrames, when there is one.
            if (parametersCalculator != null)
                basicModel.FramesStorage.NewFramesReceived += parametersModel.ParametersCalculator.GetFrames;
            SwitchPanelViewModel = new SwitchPanelViewModel(basicModel, terminalModel, parametersModel, parametersCalculator);
            SwitchPanelViewModel.DashboardViewsDic = dashboardViewDic;
            // Clearing the configuration also returns the window to the size defined in resources.
            SwitchPanelViewModel.ConfigCleared += (obj, e) => RestoreDefaultSize();
        }
        /// <summary>
        /// Because change handlers are subscribed only after the reads below, values loaded from
        /// the file are not reported to the tracker.
        /// </summary>
        protected void InitializeAfterUIComponents(PanelTypes panelType)
        {
            // Puts the resource default size in place before the saved window size is read.
            RestoreDefaultSize();
            
            var sizeXmlSaver = new WindowSizeXmlSaver(this, "WindowSize");
            var columnInfoXmlSaver = new ColumnInfoXmlSaver("DataGridSettings");
            var componentSaver = new ComponentSaver("Parameters");
            componentSaver.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
            componentSaver.AdditionalComponentSavers.Add(new SpecializedCompositeSaver());
            
            var multiFrameSettingsSaver = new XmlPropertiesSerializer(terminalModel.MultiFrameManager.MultiFrameSettings, "MultiFrame");
            XmlSaver.Add(multiFrameSettingsSaver);
            // CreationArguments passes the frame sender to each recreated sender item, and
            // ParameterSender items are excluded from this section.
            XmlSaver.Add(new XmlSerializationOfExtendableList(terminalModel.SendersList, "LoopRunner")
                {CreationArguments = new object[] {basicModel.FrameLLCSender}, ExcludedTypes = new[] { typeof(ParameterSender) }});
            XmlSaver.Add(new XmlSerializationOfExtendableList(terminalModel.RespondersList, "Responders")
                {CreationArguments = new object[] {basicModel.FrameLLCSender}});
            XmlSaver.Add(new XmlPropertiesSerializer(basicModel.CommunicationSettings, "CommunicationSettings"));
            XmlSaver.Add(new SoftwareFiltersXmlSaver(terminalModel.SoftwareFilters));
            XmlSaver.Add(new FormulaManagerXmlSaver(terminalModel.FormulaManager, "Formulas"));
            XmlSaver.Add(new XmlPropertiesSerializer(terminalModel.DisplaySettings, "DisplaySettings"));
            XmlSaver.Add(new XmlPropertiesSerializer(terminalModel.SendersSettings, "SendersSettings"));
            XmlSaver.Add(columnInfoXmlSaver);
            XmlSaver.Add(sizeXmlSaver);
            XmlSaver.Add(componentSaver);
            // Reads every section added so far; the savers added later depend on objects set up
            // from this read, so each one is added and then read on its own with Read(saver).
            XmlSaver.Read();

            // When the shown panel becomes one of the two sniffer controls, the column layout read
            // from the file is applied to its grid; nothing is applied while ColumnInfo is null.
            SwitchPanelViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentPanel")
                {
                    if (columnInfoXmlSaver.ColumnInfo != null)
                    {
                        if (SwitchPanelViewModel.CurrentPanel is MainSnifferUserControl)
                        {
                            (SwitchPanelViewModel.CurrentPanel as MainSnifferUserControl)!.terminal.listBox.ColumnInfo = columnInfoXmlSaver.ColumnInfo;
                        }
                        if (SwitchPanelViewModel.CurrentPanel is SimplifiedMainSnifferControl)
                        {
                            (SwitchPanelViewModel.CurrentPanel as SimplifiedMainSnifferControl)!.terminal.listBox.ColumnInfo = columnInfoXmlSaver.ColumnInfo;
                        }
                    }
                }
            };
            // After a clear, panels shown later keep their current columns instead of the saved
            // layout.
            SwitchPanelViewModel.ConfigCleared += (obj, e) =>
            {
                columnInfoXmlSaver.ColumnInfo = null;
            };

            // Before each save, the current sniffer panel's grid columns are copied into
            // columnInfoXmlSaver so the file stores the layout on screen; for any other panel the
            // last copied layout is written.
            XmlSaver.FilePreviewSaved += (sender, e) =>
                {
                    if (SwitchPanelViewModel.CurrentPanel is MainSnifferUserControl)
                    {
                        columnInfoXmlSaver.ColumnInfo = (SwitchPanelViewModel.CurrentPanel as MainSnifferUserControl)!.terminal.listBox.ColumnInfo;
                    }
                    if (SwitchPanelViewModel.CurrentPanel is SimplifiedMainSnifferControl)
                    {
                        columnInfoXmlSaver.ColumnInfo = (SwitchPanelViewModel.CurrentPanel as SimplifiedMainSnifferControl)!.terminal.listBox.ColumnInfo;
                    }
                };

            // If the file held no parameter tree, or a root that is not a Composite, an empty
            // group named Parameter Group becomes the root.
            if (!(componentSaver.Component is Composite))
            {
                componentSaver.Component = new Composite() { Name = "Parameter Group" } ;
            }
            parametersModel.MainComponent = componentSaver.Component as Composite;
            // Read only after MainComponent is set, because this saver works on parametersModel.
            DashboardViewsDicXmlSaver panelViewsXmlSaver = new DashboardViewsDicXmlSaver("PanelViews", dashboardViewDic, parametersModel);
            XmlSaver.Add(panelViewsXmlSaver);
            XmlSaver.Read(panelViewsXmlSaver);
            var currentParameterGroupManagerSaver = new CurrentParameterGroupManagerSaver("TerminalDictionary",
                terminalModel.CurrentParameterGroupManager);
            currentParameterGroupManagerSaver.ParametersModel = parametersModel;
            XmlSaver.Add(currentParameterGroupManagerSaver);
            XmlSaver.Read(currentParameterGroupManagerSaver);
            // One factory shared by the dashboards saver and the dashboard view model, so
            // dashboards loaded from the file and dashboards created later are built the same way.
            DashboardViewModelFactory dashboardViewModelFactory = new DashboardViewModelFactory(
                parametersModel,
                XmlSaver,
                dashboardViewDic,
                new CommunicationViewModel(
                    basicModel.Communication,
                    basicModel.DevicesScanner,
                    basicModel.DeviceStorage,
                    basicModel.CommunicationSettings,
                    new ISnifferScriptable[]
                    {
                        terminalModel.SendersSnifferExtension,
                        terminalModel.RespondersSnifferExtension,
                        terminalModel.SnifferScriptChecker
                    }
                ),
                parametersCalculator
            );
            MultipleDashboardsXmlSaver multipleDashboardsXmlSaver = new MultipleDashboardsXmlSaver("dashboard")
            {
                DashboardViewModelFactory = dashboardViewModelFactory
            };
            XmlSaver.Add(multipleDashboardsXmlSaver);
            XmlSaver.Read(multipleDashboardsXmlSaver);

            var multipleDashboardViewModel = new MultipleDashboardViewModel
            {
                DashboardViewModelFactory = dashboardViewModelFactory
            };
            var transferer = new MultipleDashboardViewModelToXmlSaverTransferer(multipleDashboardViewModel, multipleDashboardsXmlSaver);
            SwitchPanelViewModel.MultipleDashboardViewModel = multipleDashboardViewModel;
            // Keeps parametersModel.MainComponent pointing at the saver's component whenever the
            // saver reports a property change.
            componentSaver.PropertyChanged += (sender, e) => parametersModel.MainComponent = componentSaver.Component as Composite;
            SwitchPanelViewModel.ConfigCleared += (sender, e) => componentSaver.Component = new Composite() { Name = "Parameter Group" };
            // The CurrentPanel handler is already attached, so switching here applies the saved
            // column layout to the first panel.
            SwitchPanelViewModel.SwitchCommand.Execute(panelType);

            // Any change to the communication settings marks the configuration changed, except
            // SentReturning.
            basicModel.CommunicationSettings.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(CommunicationSettings.SentReturning))
                    ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
            };
            // Existing filters are watched now; filters added later are watched from the
            // FilterAdded handler, and removed filters are unsubscribed so they stop marking
            // changes.
            foreach (var filter in terminalModel.SoftwareFilters.Filters)
                filter.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.SoftwareFilters.FilterAdded += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.SoftwareFilters.FilterAdded += (obj, e) =>
            {
                e.Filter.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            };
            terminalModel.SoftwareFilters.FilterRemoved += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.SoftwareFilters.FilterRemoved += (obj, e) =>
            {
                e.Filter.PropertyChanged -= ConfigurationChangeTracker.OnConfigurationChanged;
            };
            terminalModel.SoftwareFilters.FiltersCleared += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.MultiFrameManager.MultiFrameSettings.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.RespondersList.CollectionChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            (terminalModel.FormulaManager.FormulaItems as INotifyCollectionChanged).CollectionChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.DisplaySettings.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.SendersSettings.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            terminalModel.CurrentParameterGroupManager.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            // A width or height change counts only in Normal or Maximized state, and only when
            // RestoreBounds differs from the size held by sizeXmlSaver. For example, with 800x600
            // stored, a RestoreBounds of 800x600 is ignored, while a resize to 900 wide marks a
            // change.
            var widthProperty = DependencyPropertyDescriptor.FromProperty(WidthProperty, typeof(Window));
            if (widthProperty != null) widthProperty.AddValueChanged(this, (obj, e) =>
            {
                if ((WindowState == WindowState.Normal || WindowState == WindowState.Maximized) && (sizeXmlSaver.Height != RestoreBounds.Height || sizeXmlSaver.Width != RestoreBounds.Width))
                    ConfigurationChangeTracker.OnConfigurationChanged(obj, e);
            });
            var heightProperty = DependencyPropertyDescriptor.FromProperty(HeightProperty, typeof(Window));
            if (heightProperty != null) heightProperty.AddValueChanged(this, (obj, e) =>
            {
                if ((WindowState == WindowState.Normal || WindowState == WindowState.Maximized) && (sizeXmlSaver.Height != RestoreBounds.Height || sizeXmlSaver.Width != RestoreBounds.Width))
                    ConfigurationChangeTracker.OnConfigurationChanged(obj, e);
            });
            XmlSaver.FileSaved += ConfigurationChangeTracker.OnConfigurationSaved;

            // On existing SendRunners, changes to IsRunning, SendingNumber, Script, IsEnabled and
            // ScriptNumber are ignored; a change to any other property marks the configuration
            // changed.
            foreach (var sender in terminalModel.SendersList.Collection)
            {
                if (sender is SendRunner)
                    (sender as SendRunner).PropertyChanged += (sender, e) =>
                        {
                            if (e.PropertyName != nameof(SendRunner.IsRunning) && e.PropertyName != nameof(SendRunner.SendingNumber) &&
                                e.PropertyName != nameof(SendRunner.Script) && e.PropertyName != nameof(SendRunner.IsEnabled) &&
                                e.PropertyName != nameof(SendRunner.ScriptNumber))
                                ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
                        };
            }
            // Added SendRunners mark a change and get the same property filter as above; removing
            // a SendRunner also marks a change, while other item types are ignored.
            terminalModel.SendersList.CollectionChanged += (sender, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        foreach (var addingItem in e.NewItems)
                        {
                            SendRunner? addingSenderRunner = addingItem as SendRunner;
                            if (addingSenderRunner != null)
                            {
                                ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
                                addingSenderRunner.PropertyChanged += (sender, e) =>
                                {
                                    if (e.PropertyName != nameof(SendRunner.IsRunning) && e.PropertyName != nameof(SendRunner.SendingNumber) &&
                                        e.PropertyName != nameof(SendRunner.Script) && e.PropertyName != nameof(SendRunner.IsEnabled) &&
                                        e.PropertyName != nameof(SendRunner.ScriptNumber))
                                        ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
                                };
                            }
                        }
                    }
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        foreach (var removingItem in e.OldItems)
                        {
                            if (removingItem is SendRunner)
                                ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
                        }
                    }
                };

            // Responders are watched for every property change except SendingNumber and Script;
            // the subscription above already reports additions and removals themselves.
            foreach (INotifyPropertyChanged respondingItem in terminalModel.RespondersList.Collection)
            {
                respondingItem.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != nameof(SendRunner.SendingNumber) && e.PropertyName != nameof(SendRunner.Script))
                        ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
                };
            }
            terminalModel.RespondersList.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (INotifyPropertyChanged addingItem in e.NewItems)
                    {
                        addingItem.PropertyChanged += (sender, e) =>
                        {
                            if (e.PropertyName != nameof(SendRunner.SendingNumber) && e.PropertyName != nameof(SendRunner.Script))
                                ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
                        };
                    }
                }
            };

            // Formula input changes mark the configuration changed, for existing formulas and for
            // ones added later.
            foreach (var formulaItem in terminalModel.FormulaManager.FormulaItems)
            {
                formulaItem.FormulaInputItem.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            }
            (terminalModel.FormulaManager.FormulaItems as INotifyCollectionChanged).CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (FormulaReceiveFrameCalculationItem addingItem in e.NewItems)
                    {
                        addingItem.FormulaInputItem.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
                    }
                }
            };

            // Each time the COMs property is raised, every port then in the list gets a handler
            // that marks the configuration changed on any port property change; it is taken off
            // first, so a port kept from an earlier raise has it once.
            basicModel.DevicesScanner.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DevicesScanner.COMs))
                {
                    foreach (var port in basicModel.DevicesScanner.COMs)
                    {
                        port.PropertyChanged -= ConfigurationChangeTracker.OnConfigurationChanged;
                        port.PropertyChanged += ConfigurationChangeTracker.OnConfigurationChanged;
                    }
                }
            };

            multipleDashboardViewModel.PanelItems.CollectionChanged += ConfigurationChangeTracker.OnConfigurationChanged;
            multipleDashboardViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(MultipleDashboardViewModel.PanelItem.Name))
                    ConfigurationChangeTracker.OnConfigurationChanged(sender, e);
            };
        }

        /// <summary>
        /// The resources Width and Height must exist and hold doubles; FindResource throws for a
        /// missing key and the cast fails for any other type.
        /// </summary>
        private void RestoreDefaultSize()
        {
            Width = (double)FindResource("Width");
            Height = (double)FindResource("Height");
        }

        /// <summary>
        /// The boot-loader scan runs on the UI thread. The device scan runs on a new thread, which
        /// sets and clears the wait cursor through Dispatcher.Invoke because Mouse.OverrideCursor
        /// belongs to the UI thread.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            basicModel.BootLoaderManager.ScanDevices();
            scanThread = new(() =>
            {
                Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
                basicModel.DevicesScanner.Scan();
                Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
            });
            scanThread.Start();
        }
        /// <summary>
        /// Closing with unsaved changes asks whether to save (Cancel keeps the window open); once
        /// closed, the parameters window closes too.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            new SaveCommandViewModel(ConfigurationChangeTracker, XmlSaver, basicModel.UserDescriptionXMlSaver).SaveWithQuestion.Execute(e);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            SwitchPanelViewModel.CloseParametersWindowCommand.Execute(null);
        }
        /// <summary>
        /// Raised by HwndHandler on the UI thread for the two device notification codes it accepts.
        /// </summary>
        public event EventHandler? DeviceChanged;
        /// <summary>
        /// The window handle exists only from this point onward, so the message hook and the USB
        /// notification registration are done here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource? source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source != null)
            {
                IntPtr handle = source.Handle;
                source.AddHook(HwndHandler);
                UsbNotification.RegisterUsbDeviceNotification(handle);
            }
        }
        /// <summary>
        /// Only the one message number checked here, carrying one of the two accepted wparam
        /// values, raises DeviceChanged. Handled stays false, so the window processes every message
        /// normally.
        /// </summary>
        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == 0x0219)
            {
                switch ((int)wparam)
                {
                    case 0x8000:
                    case 0x8004:
                        DeviceChanged?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }
            handled = false;
            return IntPtr.Zero;
        }
    }
}
