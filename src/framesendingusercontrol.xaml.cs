/*
 * Code-behind for the frame sending and parameter lists, whose cell text boxes call Tbx_KeyUp and
 * Tbx_LostFocus.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class FrameSendingUserControl : ExplicitBindingUserControl
    {
        #region Constructor
        public FrameSendingUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
