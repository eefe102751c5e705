/*
 * Exposes the treeView element declared in its XAML through the TreeView property, so other code
 * can reach the parameter tree.
 */
using System.Windows.Controls;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for ParametersUserControl.xaml
    /// </summary>
    public partial class ParametersUserControl : UserControl
    {
        public TreeView TreeView { get { return treeView; } }

        public ParametersUserControl()
        {
            InitializeComponent();
        }
    }
}
