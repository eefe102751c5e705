/*
 * Arrow-key navigation for a parameter header. Down from the header hex box focuses the last
 * TextBox inside listView. Up from any other box returns to the header. Base handling always
 * follows.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for ParameterHeaderControl.xaml
    /// </summary>
    public partial class ParameterHeaderControl : ExplicitBindingAndArrowNavigationUserControl
    {
        public ParameterHeaderControl()
        {
            InitializeComponent();
        }

        protected override void Tbx_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Down && sender == hexHeaderTextBox)
            {

                var textboxes = VisualTreeHelpers.FindChildren(listView, typeof (TextBox));
                // Does nothing when the list holds no text boxes.
                if (textboxes.Any()) (textboxes.Last() as TextBox).Focus();
            }

            if (e.Key == Key.Up && sender != hexHeaderTextBox) hexHeaderTextBox.Focus();
            base.Tbx_KeyDown(sender, e);
        } 

    }

}
