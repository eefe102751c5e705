/*
 * Shows a welcome window, runs WindowBase initialization in its required order, opens on the
 * simplified terminal panel, then closes the welcome window.
 */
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
            InitializeAfterUIComponents(PanelTypes.SimplifiedTerminal);
            welcomeWindow.Close();
        }
    }
}
