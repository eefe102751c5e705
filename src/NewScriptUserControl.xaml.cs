/*
 * Code-behind for the compact script editor; it only loads its markup.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class NewScriptUserControl : UserControl
    {
        #region Constructor
        public NewScriptUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
