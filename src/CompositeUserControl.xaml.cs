/*
 * Code-behind for a composite parameter view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for CompositeUserControl.xaml
    /// </summary>
    public partial class CompositeUserControl : UserControl
    {
        public CompositeUserControl()
        {
            InitializeComponent();
        }

    }
}
