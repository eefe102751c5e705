/*
 * Code-behind for the multi-frame header panel with two edit boxes; it only loads its markup.
 */
namespace CanSnifferWPF
{
    public partial class MultiFrameUserControl : ExplicitBindingUserControl
    {
        #region Constructors
        public MultiFrameUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
