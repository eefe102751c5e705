/*
 * Lists the available dashboard controls and starts a drag when one is pressed. The dragged data
 * is the control saved as XAML text under the "DATA_OBJECT" format. A drop target must read that
 * format and rebuild the element from the text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for AvailableVisualizationUserControl.xaml
    /// </summary>
    public partial class AvailableVisualizationUserControl : UserControl
    {
        #region ctor

        public AvailableVisualizationUserControl()
        {
            InitializeComponent();
        }

        #endregion

        private void ContentControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ContentControl contentControl = sender as ContentControl;
            // Only FrameworkElement content starts a drag, because XamlWriter.Save needs an object
            // to serialize.
            if (contentControl != null && contentControl.Content is FrameworkElement)
            {
                DataObject dataObject =
                    new DataObject(DesignerCanvas.XamlFormat, XamlWriter.Save(contentControl.Content as FrameworkElement));
                DragDrop.DoDragDrop(sender as DependencyObject, dataObject, DragDropEffects.Move);
            }
        }
    }
}
