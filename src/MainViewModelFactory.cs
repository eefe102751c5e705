/*
 * Builds the MainViewModel of the terminal panels from the three models, as SwitchPanelViewModel
 * hands them over: the display managers hang on the end of the display chain, and every panel view
 * model gets the model parts it works on. DisposeCurrentViewModel releases the last one built.
 */
using System.Collections.Generic;
using System.Linq;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Create takes its inputs from BasicModel, TerminalModel and ParametersModel, which it reads
    /// without null checks, so they must be set before it is called. It first disposes the view
    /// model it built last. Then it makes two display managers, links each into the display chain,
    /// and gives each a ScrollManager. Every hook is paired with a release registered on the new
    /// MainViewModel, whose Dispose runs the releases newest first. The built view model is kept in
    /// currentViewModel until the next Create or DisposeCurrentViewModel releases it.
    /// </summary>
    public class MainViewModelFactory : IViewModelFactory
    {
        private MainViewModel currentViewModel;

        public List<IReloadable> ReloadableList { get; private set; } = new List<IReloadable>();
        public BasicModel BasicModel { get; set; }
        public MainModel TerminalModel { get; set; }
        public ParametersModel ParametersModel { get; set; }

        public object Create()
        {
            // Disposing the previous build first takes its display managers and scroll managers
            // off the chain and events; without it, each Create would leave one more set attached
            // and fed with frames.
            DisposeCurrentViewModel();
            var standardDisplayManager = new StandardDisplayManagerWithObservableCollection<FrameLLC>();
            var uniqueHeaderDisplayManager = new DisplayManagerWithUniqueHeader();
            var chain = TerminalModel.StorageToDisplayChainManager;
            // The lambda runs only when a view first reads AuxiliaryTerminalViewModel. It captures
            // this call's chain and uniqueHeaderDisplayManager, so the auxiliary terminal shares
            // the unique-header manager that this build's terminal uses.
            var viewModel = new MainViewModel(() => new AuxiliaryTerminalViewModel<FrameLLC>(chain, TerminalModel.SourceFilter,
                                                                                              TerminalModel.SoftwareFilters, uniqueHeaderDisplayManager));
            // Each manager is added to the chain, then subscribed. Its release undoes the steps in
            // the opposite order: unsubscribe, then remove.
            foreach (var displayManager in new DisplayManager<FrameLLC>[] { standardDisplayManager, uniqueHeaderDisplayManager })
            {
                chain.AddDisplayManager(displayManager);
                TerminalModel.ChainLastObject.FramesReceived += displayManager.GetFrames;
                // Each iteration has its own displayManager variable, so each release removes its
                // own manager and not the last one.
                viewModel.AddRelease(() =>
                {
                    TerminalModel.ChainLastObject.FramesReceived -= displayManager.GetFrames;
                    chain.RemoveDisplayManager(displayManager);
                });
            }
            // These are made after the loop, so their releases run before the display managers'
            // releases. Disposal order is uniqueHeaderFreezer, framesFollower,
            // uniqueHeaderDisplayManager, standardDisplayManager.
            var framesFollower = CreateScrollManager(standardDisplayManager, viewModel);
            var uniqueHeaderFreezer = CreateScrollManager(uniqueHeaderDisplayManager, viewModel);

            var sender = BasicModel.FrameLLCSender;
            viewModel.CommunicationViewModel = new CommunicationViewModel(BasicModel.Communication, BasicModel.DevicesScanner, BasicModel.DeviceStorage,
                BasicModel.CommunicationSettings, TerminalModel.SendersSnifferExtension, TerminalModel.RespondersSnifferExtension, TerminalModel.SnifferScriptChecker);
            // ToArray copies the list now, so entries added to ReloadableList after Create do not
            // reach this ConfigViewModel.
            viewModel.ConfigViewModel = new ConfigViewModel(BasicModel.XmlSaver, BasicModel.UserDescriptionXMlSaver, BasicModel.ConfigurationChangeTracker,
                                                            ReloadableList.ToArray());
            viewModel.SaveCommandViewModel = new SaveCommandViewModel(BasicModel.ConfigurationChangeTracker, BasicModel.XmlSaver, BasicModel.UserDescriptionXMlSaver);
            viewModel.TerminalViewModel = new TerminalViewModel(uniqueHeaderFreezer, framesFollower, uniqueHeaderDisplayManager, standardDisplayManager,
                                                                chain, TerminalModel.DisplaySettings, TerminalModel.SoftwareFilters);
            viewModel.TerminalLoadViewModel = new TerminalLoadViewModel(BasicModel.Communication, chain);
            viewModel.FiltersViewModel = new FiltersViewModel(TerminalModel.SoftwareFilters, TerminalModel.SourceFilter);
            viewModel.SendersWithParametersViewModel = new SendersWithParametersViewModel(TerminalModel.SendersList,
                TerminalModel.CurrentParameterGroupManager.ParametersSenders, sender, TerminalModel.SendersSettings)
            {
                Composite = ParametersModel.MainComponent
            };
            viewModel.RespondersViewModel = new RespondersViewModel(TerminalModel.RespondersList, sender);
            viewModel.ScriptViewModel = new ScriptViewModel(TerminalModel.StandardScriptRunner,
                new StandardScriptCommandFactory(sender, TerminalModel.TimeManagerForScript, BasicModel.ReceivedFrameParser), sender);
            // This is set only after ScriptViewModel exists. TerminalViewModel was built before it
            // and could not take it in its constructor.
            viewModel.TerminalViewModel.ScriptManager = viewModel.ScriptViewModel;
            viewModel.FormulaManagerViewModel = new FormulaManagerViewModel(TerminalModel.FormulaManager);
            viewModel.BootLoaderViewModel = new BootLoaderViewModel(BasicModel.BootLoaderManager, BasicModel.DeviceStorage, BasicModel.Communication);
            viewModel.CurrentParameterGroupManagerViewModel = new CurrentParameterGroupManagerViewModel(TerminalModel.CurrentParameterGroupManager, ParametersModel);
            viewModel.HyperLinkViewModel = new HyperLinkViewModel();
            viewModel.MultiFrameSettings = TerminalModel.MultiFrameManager.MultiFrameSettings;
            viewModel.ReceivedFramesCounter = BasicModel.ReceivedFramesCounter;
            viewModel.SentFramesCounter = BasicModel.SentFramesCounter;
            viewModel.ReceivedFPSCounter = BasicModel.ReceivedFPSCounter;
            viewModel.SentFPSCounter = BasicModel.SentFPSCounter;
            currentViewModel = viewModel;
            return viewModel;
        }

        private static ScrollManager CreateScrollManager(DisplayManager<FrameLLC> displayManager, MainViewModel viewModel)
        {
            // Each ScrollManager works on its own manager's Data and follows that manager's stop
            // and start updates. The release unhooks both events before disposing it.
            var scrollManager = new ScrollManager(displayManager.Data, 200) { IDProperty = "ID" };
            displayManager.StopUpdated += scrollManager.OnStopUpdated;
            displayManager.StartUpdated += scrollManager.OnStartUpdated;
            viewModel.AddRelease(() =>
            {
                displayManager.StopUpdated -= scrollManager.OnStopUpdated;
                displayManager.StartUpdated -= scrollManager.OnStartUpdated;
                scrollManager.Dispose();
            });
            return scrollManager;
        }

        /// <summary>
        /// After the first call currentViewModel is null, so calling again does nothing.
        /// </summary>
        public void DisposeCurrentViewModel()
        {
            if (currentViewModel != null)
                currentViewModel.Dispose();
            currentViewModel = null;
        }
    }
}
