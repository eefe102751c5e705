/*
 * Code-behind for the compact connection panel, where a button opens a popup holding the device
 * list and the connect and scan buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class NewCommunicationUserControl : UserControl
    {
        #region Constructor
        public NewCommunicationUserControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets IsOpen instead of toggling it, so repeated clicks leave the popup open.
        /// </summary>
        private void popUpButton_Click(object sender, RoutedEventArgs e)
        {
            popUp.IsOpen = true;
        }
        #endregion
    }
}
