/*
 * Code-behind for a variable view; it only loads its XAML layout on construction.
 */
using System.Windows.Controls;
using System.Windows;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for VariableUserControl.xaml
    /// </summary>
    public partial class VariableUserControl : UserControl
    {
        public VariableUserControl()
        {
            InitializeComponent();
        }
    }
}
