/*
 * Builds a new DashboardViewModel2 from the services given to the constructor each time Create is
 * called. It gives the new view model's chooser the saver and stops the calculator's cyclic
 * sending whenever the chooser reports a new ChosenComposite or ChosenView. It then hands over the
 * communication view model.
 */
using MPProject.XMLLibrary;

namespace CanSnifferWPF
{
    public class DashboardViewModelFactory: IViewModelFactory
    {
        public ParametersModel ParametersModel { private get; set; }
        public ISaveable Saver { private get; set; }
        public DashboardViewsDic DashboardViewsDic { private get; set; }
        public CommunicationViewModel CommunicationViewModel { private get; set; }
        public ParametersCalculator ParametersCalculator { private get; set; }

        public DashboardViewModelFactory(ParametersModel parametersModel, ISaveable saver,
            DashboardViewsDic dashboardViewsDic, CommunicationViewModel communicationViewModel,
            ParametersCalculator parametersCalculator)
        {
            this.ParametersModel = parametersModel;
            this.Saver = saver;
            this.DashboardViewsDic = dashboardViewsDic;
            this.CommunicationViewModel = communicationViewModel;
            this.ParametersCalculator = parametersCalculator;
        }

        public object Create()
        {
            DashboardViewModel2 dashboardViewModel = new DashboardViewModel2(ParametersModel, DashboardViewsDic);

            if (dashboardViewModel.DictionaryChooser != null)
            {
                dashboardViewModel.DictionaryChooser.Saver = Saver;

                dashboardViewModel.DictionaryChooser.PropertyChanged += (obj, e) =>
                {
                    if (e.PropertyName == "ChosenComposite" || e.PropertyName == "ChosenView")
                    {
                        ParametersCalculator.StopCyclicSending();
                    }
                };
            }

            // Every created dashboard receives this same instance, and disposing any of them
            // disposes it.
            dashboardViewModel.CommunicationViewModel = CommunicationViewModel;

            return dashboardViewModel;
        }

        public void DisposeCurrentViewModel()
        {
            
        }
    }
}
