/*
 * Code-behind for the list of frames to respond to; it only loads its markup.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class FrameRespondingUserControl : ExplicitBindingUserControl
    {
        #region Constructor
         public FrameRespondingUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
