/*
 * Code-behind that only loads the layout: filter, sending and script panels stacked at the top,
 * with the terminal as the last DockPanel child filling the remaining space.
 */
using System.Windows;
using System.Windows.Controls;
using Calmelia.CanSnifferModel;
using Infralution.Localization.Wpf;
using System.Windows.Controls.Primitives;
using CommunicationClassLibrary;
using System.Windows.Threading;
using CommunicationClassLibrary.Communications;

namespace CanSnifferWPF
{
    /// <summary>
    /// Logica di interazione per NewSnifferUserControl.xaml
    /// </summary>
    public partial class NewSnifferUserControl : UserControl
    {
        public NewSnifferUserControl()
        {
            InitializeComponent();
        }
    }
}
