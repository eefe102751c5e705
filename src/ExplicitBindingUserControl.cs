/*
 * Base of the panels whose text boxes write their Text binding only when asked (explicit update):
 * Tbx_KeyUp on Enter and Tbx_LostFocus push the text box's text to its source. Code only, so XAML
 * panels can derive from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CanSnifferWPF
{
    public class ExplicitBindingUserControl : UserControl
    {
        protected void Tbx_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                UpdateSource(sender);
        }

        protected void Tbx_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateSource(sender);
        }

        private static void UpdateSource(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }
    }
}
