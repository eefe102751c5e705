/*
 * Groups the parameters model, a new ParameterCommandsViewModel and a SaveCommandViewModel over
 * the given saver, so a parameters view can bind to all three through one object.
 */
using MPProject.XMLLibrary;
namespace CanSnifferWPF
{
    public class ParametersCompositeViewModel
    {
        public ParametersModel ParametersModel { get; private set; }
        public ParameterCommandsViewModel CompositeViewModel { get; private set; }
        public SaveCommandViewModel SaveViewModel { get; private set; }

        public ParametersCompositeViewModel(ParametersModel componentWrapper, ISaveable saver)
        {
            ParametersModel = componentWrapper;
            CompositeViewModel = new ParameterCommandsViewModel();
            SaveViewModel = new SaveCommandViewModel(saver); 
        }
    }
}
