/*
 * Code-behind for the page selector with previous, next and current page buttons; it only loads
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class NavigationUserControl : UserControl
    {
        public NavigationUserControl()
        {
            InitializeComponent();
        }
    }
}
