/*
 * The data context of the terminal panels (MainSnifferUserControl, SimplifiedMainSnifferControl,
 * NewSnifferUserControl): the view models of every part of the sniffer, built and joined by
 * MainViewModelFactory. Dispose releases them and unhooks the display managers from the chain.
 */
using System;
using System.Collections.Generic;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class MainViewModel : IDisposable
    {
        private readonly List<Action> releases = new List<Action>();
        private readonly Func<AuxiliaryTerminalViewModel<FrameLLC>> auxiliaryTerminalViewModelCreator;
        private AuxiliaryTerminalViewModel<FrameLLC> auxiliaryTerminalViewModel;

        public MainViewModel(Func<AuxiliaryTerminalViewModel<FrameLLC>> auxiliaryTerminalViewModelCreator)
        {
            this.auxiliaryTerminalViewModelCreator = auxiliaryTerminalViewModelCreator;
        }

        public CommunicationViewModel CommunicationViewModel { get; set; }
        public ConfigViewModel ConfigViewModel { get; set; }
        public SaveCommandViewModel SaveCommandViewModel { get; set; }
        public TerminalViewModel TerminalViewModel { get; set; }
        public TerminalLoadViewModel TerminalLoadViewModel { get; set; }
        public FiltersViewModel FiltersViewModel { get; set; }
        public SendersWithParametersViewModel SendersWithParametersViewModel { get; set; }
        public RespondersViewModel RespondersViewModel { get; set; }
        public ScriptViewModel ScriptViewModel { get; set; }
        public FormulaManagerViewModel FormulaManagerViewModel { get; set; }
        public BootLoaderViewModel BootLoaderViewModel { get; set; }
        public CurrentParameterGroupManagerViewModel CurrentParameterGroupManagerViewModel { get; set; }
        public HyperLinkViewModel HyperLinkViewModel { get; set; }
        public MultiFrameSettings MultiFrameSettings { get; set; }
        public FramesCounter<FrameLLC> ReceivedFramesCounter { get; set; }
        public FramesCounter<FrameLLC> SentFramesCounter { get; set; }
        public TimeFramesCounter ReceivedFPSCounter { get; set; }
        public TimeFramesCounter SentFPSCounter { get; set; }

        /// <summary>
        /// Made when a view first asks for it: its filtered view of the frames is a WPF collection view.
        /// </summary>
        public AuxiliaryTerminalViewModel<FrameLLC> AuxiliaryTerminalViewModel
        {
            get
            {
                if (auxiliaryTerminalViewModel == null)
                    auxiliaryTerminalViewModel = auxiliaryTerminalViewModelCreator();
                return auxiliaryTerminalViewModel;
            }
        }

        /// <summary>
        /// Run once, in reverse order, when the view model is disposed.
        /// </summary>
        public void AddRelease(Action release)
        {
            releases.Add(release);
        }

        public void Dispose()
        {
            for (int i = releases.Count - 1; i >= 0; i--)
                releases[i]();
            releases.Clear();
            foreach (var viewModel in new object[] { CommunicationViewModel, TerminalViewModel, ScriptViewModel, BootLoaderViewModel, auxiliaryTerminalViewModel,
                                                     SendersWithParametersViewModel, RespondersViewModel, FormulaManagerViewModel, FiltersViewModel, TerminalLoadViewModel })
                (viewModel as IDisposable)?.Dispose();
        }
    }
}
