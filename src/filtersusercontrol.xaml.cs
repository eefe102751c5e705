/*
 * Code-behind for the filter text and allow or reject mode panel; it only loads its markup.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class FiltersUserControl : UserControl
    {
        #region Constructor
        public FiltersUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
