/*
 * Code-behind for the compact sender list, one line per sender, whose text boxes call Tbx_KeyUp
 * and Tbx_LostFocus; it only loads its markup.
 */
namespace CanSnifferWPF
{
    public partial class NewFrameSendingUserControl : ExplicitBindingUserControl
    {
        #region Constructor
        public NewFrameSendingUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
