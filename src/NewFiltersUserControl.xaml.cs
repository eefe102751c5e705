/*
 * Code-behind for the filter text, filter list and load or save buttons; it only loads its markup.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class NewFiltersUserControl : UserControl
    {
        #region Constructor
        public NewFiltersUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
