/*
 * Code-behind for the communication speed panel; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for DashboardCommunicationUserControl.xaml
    /// </summary>
    public partial class DashboardCommunicationUserControl : UserControl
    {
        #region ctor

        public DashboardCommunicationUserControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
