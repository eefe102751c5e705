/*
 * Hosts the main sniffer tabs and hides the bootloader panel whenever the tab page changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for SimplifiedMainSnifferControl.xaml
    /// </summary>
    public partial class SimplifiedMainSnifferControl : UserControl
    {
        public SimplifiedMainSnifferControl()
        {
            InitializeComponent();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors inside the tabs, so only a change
            // raised by a TabControl runs Hide.
            if (e.OriginalSource is TabControl)  bootLoaderControl.Hide.Execute(null);
            
        }

        private void panel_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
