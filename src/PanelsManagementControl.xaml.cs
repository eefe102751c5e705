/*
 * Holds the panel editing switch in the bindable EditingMode dependency property, which is false
 * by default. It exposes three relay commands that turn the mode on, turn it off or toggle it, so
 * XAML controls can change it without code-behind handlers. The commands are created after
 * InitializeComponent and ignore their parameter. A language change builds the menu again.
 */
using System.Windows;
using System.Windows.Controls;
using CanSnifferWPF.mvvm.viewmodel.panels;
using Infralution.Localization.Wpf;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for PanelsManagementControl.xaml
    /// </summary>
    public partial class PanelsManagementControl : ExplicitBindingUserControl
    {
        public bool EditingMode
        {
            get { return (bool)GetValue(EditingModeProperty); }
            set { SetValue(EditingModeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for EditingMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EditingModeProperty =
            DependencyProperty.Register("EditingMode", typeof(bool), typeof(PanelsManagementControl), new FrameworkPropertyMetadata(false));
        


        /// <summary>
        /// Each command only sets EditingMode, so every binding to the property sees the change.
        /// </summary>
        public RelayCommand TurnOnEditingMode { get; private set; }
        public RelayCommand TurnOffEditingMode { get; private set; }
        public RelayCommand FlipEditingMode { get; private set; }

        public PanelsManagementControl()
        {
            InitializeComponent();

            TurnOnEditingMode = new RelayCommand(TurnOn);
            TurnOffEditingMode = new RelayCommand(TurnOff);
            FlipEditingMode = new RelayCommand(Flip);
            CultureManager.UICultureChanged += OnUICultureChanged;
        }
        /// <summary>
        /// The menu's texts are read when it is built, so a language change builds it again inside
        /// this one (the new menu itself does not follow the language).
        /// </summary>
        void OnUICultureChanged(object sender, System.EventArgs e)
        {
            var rebuilt = new PanelsManagementControl();
            CultureManager.UICultureChanged -= rebuilt.OnUICultureChanged;
            Content = rebuilt;
        }
        void Flip(object obj)
        {
            EditingMode = !EditingMode;
        }
        void TurnOff(object obj)
        {
            EditingMode = false;
        }
        void TurnOn(object obj)
        {
            EditingMode = true;
        }
    }
}
