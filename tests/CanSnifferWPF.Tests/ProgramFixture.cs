/*
 * Builds the program's models, section savers and view models without any window, over a
 * configuration folder, so tests can drive them as the running program would. The constructor
 * picks the XML file, hooks config.txt and the change tracker to the saver's events, and creates
 * the models that share one frame sender, one senders list and one frame storage.
 * InitializeSections must then run once, which the constructor does unless initialize is false, to
 * register each section and read it in an order where later sections depend on earlier ones.
 * CreateMainViewModel and Connect drive the program from there, and Dispose stops what the fixture
 * started.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using DataGridSorting;
using MPProject.CommunicationClassLibrary;
using OblaLia.XMLLibrary;
using SnifferSimulation;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CanSnifferWPF.Tests
{
    /// <summary>
    /// The program's models and section savers, built and joined as WindowBase builds them (its WPF
    /// window parts left out), over a configuration file in a temporary folder.
    /// </summary>
    public sealed class ProgramFixture : IDisposable, IDeviceChangedInformable
    {
        public string Folder { get; }
        public XMLSaver XmlSaver { get; }
        public ConfigurationChangeTracker Tracker { get; } = new ConfigurationChangeTracker();
        public BasicModel BasicModel { get; }
        public MainModel MainModel { get; }
        public ParametersCalculator ParametersCalculator { get; }
        public ParametersModel ParametersModel { get; }
        public DashboardViewsDic DashboardViewsDic { get; } = new DashboardViewsDic();
        public SwitchPanelViewModel SwitchPanelViewModel { get; }
        public ComponentSaver ComponentSaver { get; private set; }
        public DashboardViewModelFactory DashboardViewModelFactory { get; private set; }
        public MultipleDashboardViewModel MultipleDashboardViewModel { get; private set; }
        public MainViewModelFactory MainViewModelFactory { get; private set; }
        public CommunicationViewModel DashboardCommunication { get; private set; }

        /// <summary>
        /// Needed because the fixture passes itself to BasicModel as its IDeviceChangedInformable.
        /// </summary>
        public event EventHandler DeviceChanged;

        public ProgramFixture(string folder = null, bool initialize = true)
        {
            // Passing the folder of an earlier fixture lets a test read back what that fixture
            // saved; otherwise a fresh temporary folder with the cansniffer prefix is created.
            Folder = folder ?? Directory.CreateTempSubdirectory("cansniffer").FullName;
            // WindowBase: the file named in config.txt, else config.xml; each save or read records its name.
            string fileName;
            // When ReadFile reports failure, the fixture falls back to config.xml in the same
            // folder.
            if (!FirstLineStringWriter.ReadFile(Path.Combine(Folder, "config.txt"), out fileName))
                fileName = Path.Combine(Folder, "config.xml");
            XmlSaver = new XMLSaver(fileName, "config");
            // Writing the current file name after each save or read means a later fixture over the
            // same folder finds the same file through config.txt.
            XmlSaver.FileSaved += (s, e) => FirstLineStringWriter.WriteFile(Path.Combine(Folder, "config.txt"), XmlSaver.FileName);
            XmlSaver.FileRead += (s, e) => FirstLineStringWriter.WriteFile(Path.Combine(Folder, "config.txt"), XmlSaver.FileName);
            // A file just read has nothing unsaved, so the tracker is reset after every read.
            XmlSaver.FileRead += (s, e) => Tracker.UnsavedChanges = false;
            BasicModel = new BasicModel(XmlSaver, Tracker, this);
            MainModel = new MainModel(BasicModel);
            // The calculator sends through the same FrameLLCSender as the rest of the program and
            // shares MainModel.SendersList, the list saved as the LoopRunner section.
            ParametersCalculator = new ParametersCalculator(ParameterIdManager.Instance, BasicModel.FrameLLCSender) { ParametersSenders = MainModel.SendersList };
            // This empty Composite only fills the slot until InitializeSections replaces it with
            // the group read from the file.
            ParametersModel = new ParametersModel { MainComponent = new Composite(), ParametersCalculator = ParametersCalculator };
            // Frames stored by BasicModel are handed on to the calculator as they arrive.
            BasicModel.FramesStorage.NewFramesReceived += ParametersModel.ParametersCalculator.GetFrames;
            SwitchPanelViewModel = new SwitchPanelViewModel(BasicModel, MainModel, ParametersModel, ParametersCalculator) { DashboardViewsDic = DashboardViewsDic };
            if (initialize)
                InitializeSections();
        }

        /// <summary>
        /// WindowBase.InitializeAfterUIComponents: the sections in the same order, read from the file.
        /// </summary>
        public void InitializeSections()
        {
            // The two additional savers handle component types that the Parameters section would
            // not otherwise write or read.
            ComponentSaver = new ComponentSaver("Parameters");
            ComponentSaver.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
            ComponentSaver.AdditionalComponentSavers.Add(new SpecializedCompositeSaver());
            XmlSaver.Add(new XmlPropertiesSerializer(MainModel.MultiFrameManager.MultiFrameSettings, "MultiFrame"));
            // ParameterSender entries in the senders list are excluded from the LoopRunner
            // section, and each entry read back is created with the shared frame sender.
            XmlSaver.Add(new XmlSerializationOfExtendableList(MainModel.SendersList, "LoopRunner")
                { CreationArguments = new object[] { BasicModel.FrameLLCSender }, ExcludedTypes = new[] { typeof(ParameterSender) } });
            XmlSaver.Add(new XmlSerializationOfExtendableList(MainModel.RespondersList, "Responders")
                { CreationArguments = new object[] { BasicModel.FrameLLCSender } });
            XmlSaver.Add(new XmlPropertiesSerializer(BasicModel.CommunicationSettings, "CommunicationSettings"));
            XmlSaver.Add(new SoftwareFiltersXmlSaver(MainModel.SoftwareFilters));
            XmlSaver.Add(new FormulaManagerXmlSaver(MainModel.FormulaManager, "Formulas"));
            XmlSaver.Add(new XmlPropertiesSerializer(MainModel.DisplaySettings, "DisplaySettings"));
            XmlSaver.Add(new XmlPropertiesSerializer(MainModel.SendersSettings, "SendersSettings"));
            XmlSaver.Add(new ColumnInfoXmlSaver("DataGridSettings"));
            XmlSaver.Add(ComponentSaver);
            // This single Read covers every section added so far; the sections added below are
            // read one by one because each needs objects built from this read.
            XmlSaver.Read();
            // A new file, or a Parameters section holding anything other than a Composite, leaves
            // a fresh group named Parameter Group.
            if (!(ComponentSaver.Component is Composite))
                ComponentSaver.Component = new Composite { Name = "Parameter Group" };
            ParametersModel.MainComponent = ComponentSaver.Component as Composite;
            // Panel views refer to parameters, so this saver is added and read only after
            // ParametersModel holds the final group.
            var panelViewsXmlSaver = new DashboardViewsDicXmlSaver("PanelViews", DashboardViewsDic, ParametersModel);
            XmlSaver.Add(panelViewsXmlSaver);
            XmlSaver.Read(panelViewsXmlSaver);
            // Read after the panel views for the same reason: the terminal dictionary needs
            // ParametersModel with its group already loaded.
            var currentParameterGroupManagerSaver = new CurrentParameterGroupManagerSaver("TerminalDictionary", MainModel.CurrentParameterGroupManager)
                { ParametersModel = ParametersModel };
            XmlSaver.Add(currentParameterGroupManagerSaver);
            XmlSaver.Read(currentParameterGroupManagerSaver);
            DashboardCommunication = new CommunicationViewModel(BasicModel.Communication, BasicModel.DevicesScanner, BasicModel.DeviceStorage,
                BasicModel.CommunicationSettings, MainModel.SendersSnifferExtension, MainModel.RespondersSnifferExtension, MainModel.SnifferScriptChecker);
            // The dashboard factory takes the panel views just read and the communication view
            // model, so it must come after both.
            DashboardViewModelFactory = new DashboardViewModelFactory(ParametersModel, XmlSaver, DashboardViewsDic, DashboardCommunication, ParametersCalculator);
            var multipleDashboardsXmlSaver = new MultipleDashboardsXmlSaver("dashboard") { DashboardViewModelFactory = DashboardViewModelFactory };
            XmlSaver.Add(multipleDashboardsXmlSaver);
            XmlSaver.Read(multipleDashboardsXmlSaver);
            MultipleDashboardViewModel = new MultipleDashboardViewModel { DashboardViewModelFactory = DashboardViewModelFactory };
            // The transferer is not kept; it links the dashboard view model to its saver section.
            new MultipleDashboardViewModelToXmlSaverTransferer(MultipleDashboardViewModel, multipleDashboardsXmlSaver);
            SwitchPanelViewModel.MultipleDashboardViewModel = MultipleDashboardViewModel;
            // When the saver's component is replaced, for example by ConfigCleared below,
            // ParametersModel follows it.
            ComponentSaver.PropertyChanged += (sender, e) => ParametersModel.MainComponent = ComponentSaver.Component as Composite;
            SwitchPanelViewModel.ConfigCleared += (sender, e) => ComponentSaver.Component = new Composite { Name = "Parameter Group" };
            // These subscriptions come after every Read above, so filling the lists from the file
            // does not mark the configuration changed.
            MainModel.SoftwareFilters.FilterAdded += Tracker.OnConfigurationChanged;
            MainModel.SoftwareFilters.FilterRemoved += Tracker.OnConfigurationChanged;
            MainModel.SoftwareFilters.FiltersCleared += Tracker.OnConfigurationChanged;
            MainModel.SendersList.CollectionChanged += Tracker.OnConfigurationChanged;
            MainModel.RespondersList.CollectionChanged += Tracker.OnConfigurationChanged;
            ((INotifyCollectionChanged)MainModel.FormulaManager.FormulaItems).CollectionChanged += Tracker.OnConfigurationChanged;
            XmlSaver.FileSaved += Tracker.OnConfigurationSaved;
        }

        /// <summary>
        /// The terminal panels' view model, built as SwitchPanelViewModel.CreateMainViewModel builds it.
        /// </summary>
        public MainViewModel CreateMainViewModel()
        {
            // Each call makes a new factory and replaces the property, so Dispose reaches only the
            // view model of the last one.
            MainViewModelFactory = new MainViewModelFactory();
            MainViewModelFactory.ReloadableList.Add(SwitchPanelViewModel);
            MainViewModelFactory.ReloadableList.Add(BasicModel);
            MainViewModelFactory.ReloadableList.Add(MainModel);
            // MultipleDashboardViewModel exists only after InitializeSections, so a fixture built
            // with initialize false gets no dashboards here.
            if (MultipleDashboardViewModel != null)
                MainViewModelFactory.ReloadableList.Add(MultipleDashboardViewModel);
            MainViewModelFactory.ReloadableList.Add(DashboardViewsDic);
            MainViewModelFactory.BasicModel = BasicModel;
            MainViewModelFactory.TerminalModel = MainModel;
            MainViewModelFactory.ParametersModel = ParametersModel;
            return (MainViewModel)MainViewModelFactory.Create();
        }

        /// <summary>
        /// As the connect button does: a scanned device chosen, then the connect command.
        /// </summary>
        public void Connect(CommunicationViewModel communication, string port = SimulatedSniffer.ATMX965PortName)
        {
            // Single throws if the scan finds no port with that name or more than one, which fails
            // the test before any connect attempt.
            BasicModel.DevicesScanner.Scan();
            communication.SelectedDevice = BasicModel.DevicesScanner.COMs.Single(d => d.COMName == port);
            communication.ConnectCommand.Execute(null);
            // Connect fails the calling test at once if the connect command did not open the
            // communication.
            Assert.True(BasicModel.Communication.IsConnected);
        }

        /// <summary>
        /// Waits until the condition holds, at most the timeout.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 3000)
        {
            // The condition is always checked at least once, so even a zero timeout returns true
            // when it already holds; otherwise it is polled every 10 ms until the deadline passes.
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose()
        {
            // Null-conditional, because CreateMainViewModel may never have been called.
            MainViewModelFactory?.DisposeCurrentViewModel();
            if (BasicModel.Communication.IsConnected)
                BasicModel.Communication.EndCommunication();
            (MainModel.TimerManagerForCyclicSending as IDisposable)?.Dispose();
            ParametersCalculator.Dispose();
        }
    }
}
