/*
 * Code-behind for a panel with a PanelShowed flag, false by default, and two commands that set it
 * to true or false so markup can bind to both.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class BootLoaderUserControl : UserControl
    {
        #region DependencyProperties
        public static readonly DependencyProperty PanelShowedProperty = DependencyProperty.Register("PanelShowed", typeof(bool), typeof(BootLoaderUserControl), new FrameworkPropertyMetadata(false));

        public bool PanelShowed
        {
            get { return (bool)GetValue(PanelShowedProperty); }
            set { SetValue(PanelShowedProperty, value); }
        }
        #endregion

        #region Commands
        public RelayCommand Show { get; private set; }
        public RelayCommand Hide { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The commands are built before InitializeComponent so bindings to Show or Hide created
        /// while the markup loads find them already set. These plain properties raise no change
        /// notification, so a later assignment would not reach such a binding.
        /// </summary>
        public BootLoaderUserControl()
        {
            Show = new RelayCommand(ShowExecute);
            Hide = new RelayCommand(HideExecute);
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void HideExecute(object obj)
        {
            PanelShowed = false;
        }

        private void ShowExecute(object obj)
        {
            PanelShowed = true;
        }
        #endregion
    }
}
