/*
 * A property editor whose combo box, once loaded, lists the TxParameters of the dashboard view
 * model's DictionaryChooser.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class TXParameterEditor : DragAndDrop.PropertyEditor
    {
        public TXParameterEditor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Finds the first DashBoardUserControl under the main window. If its DataContext is a
        /// DashboardViewModel2 with a DictionaryChooser, the combo box is bound to that chooser's
        /// TxParameters; if any link is missing, the combo box keeps its earlier items. This runs
        /// on each Loaded event, so it picks up the chooser present at that moment.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox control = sender as ComboBox;
            var dashBoard = VisualTreeHelpers.FindChildren(Application.Current.MainWindow, typeof(DashBoardUserControl)).FirstOrDefault();
            if (dashBoard != null && control != null)
            {
                DashboardViewModel2 vm = (dashBoard as DashBoardUserControl).DataContext as DashboardViewModel2;

                if (vm != null)
                {
                    if (vm.DictionaryChooser != null)
                        control.ItemsSource = vm.DictionaryChooser.TxParameters;
                }
            }
        }
    }
}
