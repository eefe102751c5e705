/*
 * Code-behind for the formula editing panel, based on ExplicitBindingUserControl; the constructor
 * only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for DashboardFormulaUserControl.xaml
    /// </summary>
    public partial class DashboardFormulaUserControl : ExplicitBindingUserControl
    {
        #region ctor

        public DashboardFormulaUserControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
