/*
 * Code-behind for the device connection panel. Two dependency properties, both Visible by default,
 * let the host show or hide the timestamp and silent options, and double-clicking a device in the
 * list acts like pressing the connection button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class CommunicationUserControl : ExplicitBindingUserControl
    {
        #region DependencyProperties
        public static readonly DependencyProperty TimeStampVisibilityProperty = DependencyProperty.Register("TimeStampVisibility", typeof(Visibility), 
            typeof(CommunicationUserControl), new PropertyMetadata(Visibility.Visible));

        public Visibility TimeStampVisibility
        {
            get { return (Visibility)GetValue(TimeStampVisibilityProperty); }
            set { SetValue(TimeStampVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SilentVisibilityProperty = DependencyProperty.Register("SilentVisibility", typeof(Visibility),
            typeof(CommunicationUserControl), new PropertyMetadata(Visibility.Visible));

        public Visibility SilentVisibility
        {
            get { return (Visibility)GetValue(SilentVisibilityProperty); }
            set { SetValue(SilentVisibilityProperty, value); }
        }
        #endregion
        #region Constructor
        public CommunicationUserControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Wired to MouseDoubleClick through the list's item container style. It runs the command
        /// bound to connectionButton with a null parameter. It checks CanExecute first, so a
        /// double-click does nothing when that command would refuse, and nothing when no command is
        /// bound.
        /// </summary>
        private void HandleDoubleClick(object sender, EventArgs e)
        {
            if (connectionButton.Command != null && connectionButton.Command.CanExecute(null))
            {
                connectionButton.Command.Execute(null);
            }
        }
        #endregion
    }
}
