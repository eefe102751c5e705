/*
 * Code-behind for the formula list, whose cell text boxes call Tbx_KeyUp and Tbx_LostFocus; it
 * only loads markup.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class FormulaUserControl : ExplicitBindingUserControl
    {
        #region Constructors
        public FormulaUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
