/*
 * Dashboard display for a single text value, marked with IsUsed true; the constructor only loads
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    [DashboardControl(true)]
    /// <summary>
    /// Interaction logic for TextValueControl.xaml
    /// </summary>
    public partial class TextValueControl: UserControl
    {
        #region ctor

        public TextValueControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
