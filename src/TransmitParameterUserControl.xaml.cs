/*
 * Code-behind for a parameter view used when transmitting; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for TransmitParameterUserControl.xaml
    /// </summary>
    public partial class TransmitParameterUserControl : ExplicitBindingUserControl
    {
        public TransmitParameterUserControl()
        {
            InitializeComponent();
        }  
    }
}
