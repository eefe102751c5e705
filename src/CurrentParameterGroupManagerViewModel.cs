/*
 * Gives the view a CurrentParameterGroupManager together with the groups it can choose from, which
 * are the components of the parameters model's main component.
 */
using Calmelia.CanSnifferModel;
using System.Collections.Generic;

namespace CanSnifferWPF
{
    public class CurrentParameterGroupManagerViewModel
    {
        public ParametersModel parametersModel;

        #region Properties
        public CurrentParameterGroupManager CurrentParameterGroupManager { get; private set; }
        /// <summary>
        /// Read from the model on every get, so it follows the current MainComponent. If
        /// parametersModel or MainComponent is null, this getter throws.
        /// </summary>
        public IEnumerable<Component> AvailableParameterGroups
        {
            get
            {
                return parametersModel.MainComponent.ComponetsList;
            }
        }
        #endregion Properties

        #region Constructors
        public CurrentParameterGroupManagerViewModel(CurrentParameterGroupManager currentParameterGroupManager, ParametersModel parametersModel)
        {
            this.CurrentParameterGroupManager = currentParameterGroupManager;
            this.parametersModel = parametersModel;
        }
        #endregion Constructors
    }
}
