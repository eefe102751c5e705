/*
 * Supplies the palette of dashboard controls. The constructor builds a DashboardControlsCreator
 * and has it create controls from the list held by DashboardClassAttributeExtracter.
 * AvailableControls then returns the creator's own collection rather than a copy.
 */
using DragAndDrop;
using System.Collections.ObjectModel;
using Calmelia.CanSnifferModel.Messages;
using OblaLia.CommunicationClassLibrary;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;


namespace CanSnifferWPF
{
    public class AvailableControlsViewModel
    {
        private DashboardControlsCreator dashboardControlsCreator;

        /// <summary>
        /// DashboardControlsCreator internal ObservableCollection
        /// </summary>
        public ObservableCollection<System.Windows.FrameworkElement> AvailableControls
        {
            get
            {
                return dashboardControlsCreator.Controls;
            }
        }

        public AvailableControlsViewModel()
        {
            dashboardControlsCreator = new DashboardControlsCreator();
            dashboardControlsCreator.CreateControls(DashboardClassAttributeExtracter.Controls);
        }
    }
}
