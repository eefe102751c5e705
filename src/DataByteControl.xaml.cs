/*
 * Handles arrow keys for one data byte shown as a hex box and two binary boxes. Focus moves
 * between these fields, and across neighbouring DataByteControl instances in the enclosing
 * ItemsControl. Down goes from hex to the first binary box, and Up goes from any other box back to
 * hex. Left with the caret at the start, or Right with it at the end, crosses to the previous or
 * next byte's matching field. All other keys fall through to the base handler.
 */
using System.Windows.Input;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for DataByteControl.xaml
    /// </summary>
    public partial class DataByteControl : ExplicitBindingAndArrowNavigationUserControl
    {
        public DataByteControl()
        {
            InitializeComponent();
        }
        protected override void Tbx_KeyDown(object sender, KeyEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox.Name == "hexData")
            {
                // Down does not return here; since it matches neither arrow branch below, it still
                // reaches the base handler.
                if (e.Key == Key.Down) firstBinaryTextBox.Focus();
                if (textbox.SelectionStart == 0 && e.Key == Key.Left)
                {
                    // The neighbour is looked up relative to this control within the nearest
                    // ItemsControl ancestor; at the first byte it is null and focus stays.
                    var previous = FindPrevious<DataByteControl>(VisualTreeHelpers.GetParentDependencyObjectFromVisualTree(textbox, typeof (ItemsControl)), this);
                    if (previous != null) previous.hexData.Focus();
                }
                else if (textbox.SelectionStart == textbox.Text.Length && e.Key == Key.Right)
                {
                    var next = FindNext<DataByteControl>(VisualTreeHelpers.GetParentDependencyObjectFromVisualTree(textbox, typeof(ItemsControl)), this);
                    if (next != null) next.hexData.Focus();
                }
                else base.Tbx_KeyDown(sender, e);
                // Keeps keys from the hex box out of the binary-box handling below.
                return;
            }

            if ( e.Key == Key.Up) hexData.Focus();
            if (textbox.Name == "firstBinaryTextBox" || textbox.Name == "lastBinaryTextBox")
            {
                // Left from the start of the first binary box jumps to the previous byte's last
                // binary box, so the caret runs continuously across bytes.
                if (textbox.Name == "firstBinaryTextBox" && textbox.SelectionStart == 0 && e.Key == Key.Left)
                {
                    var previous = FindPrevious<DataByteControl>(VisualTreeHelpers.GetParentDependencyObjectFromVisualTree(textbox,typeof(ItemsControl)), this);
                    if (previous != null) previous.lastBinaryTextBox.Focus();
                }
                else if (textbox.Name == "lastBinaryTextBox" && textbox.SelectionStart == textbox.Text.Length && e.Key == Key.Right)
                {
                    var next = FindNext<DataByteControl>(VisualTreeHelpers.GetParentDependencyObjectFromVisualTree(textbox, typeof(ItemsControl)), this);
                    if (next != null) next.firstBinaryTextBox.Focus();
                }
                else base.Tbx_KeyDown(sender, e);
            }
            else base.Tbx_KeyDown(sender, e);
        }   
    }
}
