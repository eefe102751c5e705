/*
 * Code-behind for the filter panel, whose button opens a popup and whose text box calls Tbx_KeyUp
 * and Tbx_LostFocus.
 */
using System.Windows;

namespace CanSnifferWPF
{
    public partial class FilterUserControl : ExplicitBindingUserControl
    {
        #region Constructors
        public FilterUserControl()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Sets IsOpen rather than toggling it, so a second click keeps the popup open.
        /// </summary>
        private void popUpWindowButton_Click(object sender, RoutedEventArgs e)
        {
            popUp.IsOpen = true;
        }
        #endregion
    }
}
