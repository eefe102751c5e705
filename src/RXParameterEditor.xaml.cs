/*
 * A drag-and-drop property editor whose combo box, once loaded, lists the receive parameters of
 * the dashboard's view model. It finds the first DashBoardUserControl under the main window and
 * reads its DashboardViewModel2. Unlike the resource-dictionary handlers, it sets no selected
 * item.
 */
using System.Linq;
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Activities.Presentation.PropertyEditing;
using System.Windows.Controls.Primitives;
using DragAndDrop;
namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for RXParameterEditor.xaml
    /// </summary>
    public partial class RXParameterEditor : DragAndDrop.PropertyEditor
    {
        public RXParameterEditor()
        {
            InitializeComponent();
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            var combo = sender as ComboBox;
            var item = VisualTreeHelpers.FindChildren(Application.Current.MainWindow, typeof(DashBoardUserControl)).FirstOrDefault();
            if(item != null && combo != null)
            {
                var viewModel = (item as DashBoardUserControl).DataContext as DashboardViewModel2;
                if (viewModel != null)
                {
                    // When the view model has no dictionary chooser, the combo is left with
                    // whatever source it already had.
                    if (viewModel.DictionaryChooser != null)
                        combo.ItemsSource = viewModel.DictionaryChooser.RxParameters;
                }
            }
        }
    }
}
