/*
 * Code-behind that only loads the layout: communication, filter, sending, script and formula
 * panels and a load-frames button stacked at the top, with the terminal filling the rest.
 */
using System.Windows.Controls;
using System.Windows;
using Calmelia.CanSnifferModel;
using System.Windows.Media.Animation;
using CommunicationClassLibrary;
using System.Windows.Threading;
using CommunicationClassLibrary.Communications;

namespace CanSnifferWPF
{
    /// <summary>
    /// Logica di interazione per MainSnifferUserControl.xaml
    /// </summary>
    public partial class MainSnifferUserControl : UserControl
    {
        public MainSnifferUserControl()
        {
            InitializeComponent();
        }
    }
}
