/*
 * A window whose layout holds only a ParametersUserControl; the code-behind just loads it.
 */
using System.Windows;
using System.Windows.Controls;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Logica di interazione per ParametersWindow.xaml
    /// </summary>
    public partial class ParametersWindow : Window
    {
        public ParametersWindow()
        {
            InitializeComponent();
        }
    }
}
