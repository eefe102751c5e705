/*
 * Code-behind for the panel with save, load and new configuration buttons; it only loads its
 * markup.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class ConfigUserControl : UserControl
    {
        #region Constructor
        public ConfigUserControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
