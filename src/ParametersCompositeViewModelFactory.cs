/*
 * Builds a ParametersCompositeViewModel from the model and saver set through its write-only
 * properties and makes a new one on every Create call; neither value is checked, so nulls pass
 * straight through.
 */
using Calmelia.CanSnifferModel;
using MPProject.XMLLibrary;

namespace CanSnifferWPF
{
    public class ParametersCompositeViewModelFactory : IViewModelFactory
    {
        private ParametersModel parametersModel;
        private ISaveable saver;

        public ParametersModel ParametersModel
        {
            private get { return parametersModel; }
            set { parametersModel = value; }
        }

        public MPProject.XMLLibrary.ISaveable Saver
        {
            private get { return saver; }
            set { saver = value; }
        }
        public object Create()
        {
            return new ParametersCompositeViewModel(ParametersModel, Saver);
        }

        /// <summary>
        /// Left empty because the factory keeps no reference to anything Create returned.
        /// </summary>
        public void DisposeCurrentViewModel()
        {
        }
    }
}
