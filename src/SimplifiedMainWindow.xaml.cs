/*
 * Shows a welcome window, runs WindowBase initialization in its required order, opens on the
 * simplified terminal panel, then closes the welcome window.
 */
using Infralution.Localization.Wpf;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for SimplifiedMainWindow.xaml
    /// </summary>
    public partial class SimplifiedMainWindow : WindowBase
    {
        public SimplifiedMainWindow()
        {
            var welcomeWindow = new WelcomeWindow();
            welcomeWindow.Show();
            InitializeBeforeUIComponents();
            InitializeComponent();
            CultureManager.UICultureChanged += (sender, e) => slidingMenu.RightPanel.ToolTip = Properties.Resources.SlideMenuArrowTooltip;
            InitializeAfterUIComponents(PanelTypes.SimplifiedTerminal);
            welcomeWindow.Close();
        }
    }
}
