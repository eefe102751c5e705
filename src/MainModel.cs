/*
 * Builds the application's frame-processing objects from a BasicModel and wires them together
 * through event subscriptions. Stored frames pass from SourceFilter to the software filters and
 * then to the decorating manager, which holds the difference-time module. ChainFirstObject and
 * ChainLastObject expose the two ends of that chain, and the first end feeds
 * StorageToDisplayChainManager. The received-frame parser also feeds the script requester and the
 * multi-frame manager, and is handed to the responder list's extension, while newly stored frames
 * go to the formula manager. Clear empties the user-editable collections, and Reload does nothing.
 */
using System.Linq;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary;
using System.Collections.Generic;
using Calmelia.CanSnifferModel.Comparers;
using Calmelia.CanSnifferModel.DisplayManagement;

namespace CanSnifferWPF
{
    public class MainModel : IReloadable
    {
        public ExtendableList SendersList { get; private set; }
        public SnifferScriptListExtension SendersSnifferExtension { get; private set; }
        public SnifferScriptChecker SnifferScriptChecker { get; private set; }
        public ExtendableList RespondersList { get; private set; }
        public SnifferScriptListExtension RespondersSnifferExtension { get; private set; }
        public StandardScriptRunner StandardScriptRunner { get; private set; }
        public SoftwareFiltersWithObservableCollection SoftwareFilters { get; private set; }
        public SourceFilter SourceFilter { get; private set; }
        public FormulaManagerWithObservableCollection FormulaManager { get; private set; }
        public DisplaySettings DisplaySettings { get; private set; }
        public MultiFrameManager MultiFrameManager { get; private set; }
        public ITimeManagerForCommand TimeManagerForScript { get; private set; }
        public StorageToDisplayChainManager<FrameLLC> StorageToDisplayChainManager { get; private set; }
        public SendersSettings SendersSettings { get; private set; }
        public IFrameGetable<FrameLLC> ChainFirstObject
        {
            get { return SourceFilter; }
        }
        public IFrameDeliverable<FrameLLC> ChainLastObject
        {
            get { return frameDecoratorManager; }
        }
        public CurrentParameterGroupManager CurrentParameterGroupManager { get; private set; }
        public ITimeManagable TimerManagerForCyclicSending { get; private set; }

        /// <summary>
        /// The last link of the display chain, exposed only through ChainLastObject.
        /// </summary>
        private FrameCanDataDecoratingManagement frameDecoratorManager;

        public MainModel(BasicModel basicModel)
        {
            DisplaySettings = new DisplaySettings();

            // This single timer manager is given to SendRunnerExtension for cyclic sending; script
            // timing uses its own ScriptTimeManagerWithMMTimer.
            TimerManagerForCyclicSending = new MMTimerManager();


            // Senders
            SendersList = new ExtendableList(new DisposingListExtension(), new SendRunnerExtension(TimerManagerForCyclicSending));
            // The extension is built with SendersList and then added to that list's Extensions.
            // The responders below repeat this pattern with the same ConstValues.MaxValidSenders
            // cap.
            SendersSnifferExtension = new SnifferScriptListExtension(ConstValues.MaxValidSenders, false, SendersList);
            SendersList.Extensions.Add(SendersSnifferExtension);

            // Responders
            RespondersList = new ExtendableList(new DisposingListExtension(), new FrameGetableExtension<FrameLLC>(basicModel.ReceivedFrameParser));

            RespondersSnifferExtension = new SnifferScriptListExtension(ConstValues.MaxValidSenders, false, RespondersList);
            RespondersList.Extensions.Add(RespondersSnifferExtension);

            // The requester subscribes to parsed frames from the receiver and is then given,
            // together with the validator, to SnifferScriptChecker for SendersList.
            var requester = new SnifferSendingScriptRequester(basicModel.FrameLLCSender, ConstValues.MaxValidSenders, 3000);
            basicModel.ReceivedFrameParser.FramesReceived += requester.GetFrames;
            var validator = new SnifferScriptConsistencyValidator(basicModel.FrameLLCSender);
            SnifferScriptChecker = new SnifferScriptChecker(requester, SendersList, validator, 10000);

            // Head of the display chain, fed by FramesStorage.FramesReceived. Its output goes to
            // SoftwareFilters and then to frameDecoratorManager.
            SourceFilter = new SourceFilter("S");
            basicModel.FramesStorage.FramesReceived += SourceFilter.GetFrames;

            // Built with the same arguments as the header comparer factory passed to
            // FormulaManager, but as a separate instance.
            SoftwareFilters = new SoftwareFiltersWithObservableCollection(
                new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'));
            SourceFilter.FramesReceived += SoftwareFilters.GetFrames;

            frameDecoratorManager = new FrameCanDataDecoratingManagement();
            // differenceTime
            var differenceTimeDecoratingModule = new DifferenceTimeDecoratingModule("T", "ID", "DT",
                                                                                    100000);
            frameDecoratorManager.AddDecoratingModules(differenceTimeDecoratingModule);
            // Added to basicModel.ClearableList, as FormulaManager is further down.
            basicModel.ClearableList.Add(differenceTimeDecoratingModule);

            SoftwareFilters.FramesReceived += frameDecoratorManager.GetFrames;

            StandardScriptRunner = new StandardScriptRunner();
            TimeManagerForScript = new ScriptTimeManagerWithMMTimer();


            FormulaManager =
                new FormulaManagerWithObservableCollection(new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                                                           new MartinDataComparerFactory("%", "?"),
                                                           new StandardInterpreterFactoryWithVariablesConfigs());
            basicModel.ClearableList.Add(FormulaManager);
            // Subscribes to the storage directly rather than to the filter chain, so formulas
            // receive frames whatever SourceFilter and the software filters let through.
            basicModel.FramesStorage.NewFramesReceived += FormulaManager.GetFrames;

            var multiFrameSettings = new MultiFrameSettings();

            MultiFrameManager = new MultiFrameManager(basicModel.FrameLLCSender, multiFrameSettings);

            basicModel.ReceivedFrameParser.FramesReceived += MultiFrameManager.GetFrames;

            // ChainFirstObject returns SourceFilter, so this line must stay after SourceFilter is
            // assigned; moved earlier, it would pass null.
            StorageToDisplayChainManager = new StorageToDisplayChainManager<FrameLLC>(
                basicModel.FramesStorage, ChainFirstObject);

            CurrentParameterGroupManager = new CurrentParameterGroupManager(basicModel.FrameLLCSender, SendersList);
            SendersSettings = new SendersSettings();
        }

        /// <summary>
        /// Formulas are removed one at a time through Remove, and First is queried again on each
        /// pass until FormulaItems is empty. SourceFilter, SendersSettings and the timers are not
        /// touched here.
        /// </summary>
        public void Clear()
        {
            while (FormulaManager.FormulaItems.Any()) FormulaManager.Remove(FormulaManager.FormulaItems.First());
            SendersList.Clear();
            MultiFrameManager.MultiFrameSettings.Clear();
            CurrentParameterGroupManager.ParametersSenders.Clear();
            CurrentParameterGroupManager.ChosenComposite = null;
            SoftwareFilters.Clear();
            DisplaySettings.Clear();
            RespondersList.Clear();
        }


        /// <summary>
        /// The body is empty, so calling it has no effect.
        /// </summary>
        public void Reload()
        {
        }
    }
}
