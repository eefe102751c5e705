/*
 * Code-behind for a single parameter view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for ParameterUserControl.xaml
    /// </summary>
    public partial class ParameterUserControl : ExplicitBindingUserControl
    {
        public ParameterUserControl()
        {
            InitializeComponent();
        }   
    }
}
