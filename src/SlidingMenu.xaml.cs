/*
 * Hosts two panels side by side and slides the whole content horizontally by the width of the left
 * panel to reveal or cover it. Toggle drives a state machine of Hidden, Opening, Open, Hiding and
 * back to Hidden. The animation's Completed handlers set each settled state and raise
 * OnAppearEvent or OnHideEvent. Calls made while an animation runs are dropped. Once loaded, the
 * control listens to its host window's mouse events, so a mouse release anywhere in that window
 * hides an open menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using WPF.ObneTia.Controls.Utilities;

namespace CanSnifferWPF
{
    public partial class SlidingMenu : UserControl
    {
        /// <summary>
        ///Yes, I need it to bind a command to menu button
        /// </summary>
        public RelayCommand ToggleCommand {get; private set;}

        /// <summary>
        /// Both events fire only after a slide animation completes and State already holds Hidden
        /// or Open, so handlers see the settled state.
        /// </summary>
        public event EventHandler OnHideEvent;
        public event EventHandler OnAppearEvent;

        /// <summary>
        /// Appends the new panel to leftGrid, the Auto-width column whose width sets how far the
        /// menu slides. A null value adds nothing.
        /// </summary>
        private static void LeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidingMenu control = d as SlidingMenu;

            //new control
            if (e.NewValue != null)
            {
                control.leftGrid.Children.Add((FrameworkElement)e.NewValue);
            }
        }

        /// <summary>
        /// Dependency property for left side menu
        /// </summary>
        public static readonly DependencyProperty LeftPanelProperty = DependencyProperty.Register("LeftPanel", typeof(FrameworkElement), typeof(SlidingMenu), new UIPropertyMetadata(null, LeftChanged));

        /// <summary>
        /// Property for left side menu binding
        /// </summary>
        public FrameworkElement LeftPanel
        {
            get
            {
                return (FrameworkElement)GetValue(LeftPanelProperty);
            }
            set
            {
                SetValue(LeftPanelProperty, value);
            }
        }

        /// <summary>
        /// Works like LeftChanged, but for the right column, which takes the remaining width.
        /// </summary>
        private static void RightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidingMenu control = d as SlidingMenu;

            //new control
            if (e.NewValue != null)
            {
                control.rightGrid.Children.Add((FrameworkElement)e.NewValue);
            }
        }

        /// <summary>
        /// Dependency property for right side menu
        /// </summary>
        public static readonly DependencyProperty RightPanelProperty = DependencyProperty.Register("RightPanel", typeof(FrameworkElement), typeof(SlidingMenu), new UIPropertyMetadata(null, RightChanged));

        /// <summary>
        /// Property for right side menu binding
        /// </summary>
        public FrameworkElement RightPanel 
        {
            get
            {
                return (FrameworkElement)GetValue(RightPanelProperty);
            }
            set
            {
                SetValue(RightPanelProperty, value);
            }
        }
        /// <summary>
        /// Dependency property state of menu, differs from a boolean state for future manual use
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(SlidingMenuState), typeof(SlidingMenu),
        new PropertyMetadata(SlidingMenuState.Hidden));
        
        /// <summary>
        /// State of menu
        /// </summary>
        public SlidingMenuState State
        {
            get { return (SlidingMenuState)GetValue(StateProperty); }
            // The setter is private, so only Toggle and the animation handlers change the state;
            // other code can read or bind to it but not set it.
            private set { SetValue(StateProperty, value); }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public SlidingMenu()
        {
            //bind toggle command
            ToggleCommand = new RelayCommand((obj) => Toggle());
            // Creates the named elements from XAML. The panel checks below and Toggle rely on
            // leftGrid, rightGrid, mainGrid and transform existing.
            InitializeComponent();
            //bind panel
            if (LeftPanel != null)
            {
                leftGrid.Children.Add(LeftPanel);
            }
            if (RightPanel != null)
            {
                rightGrid.Children.Add(RightPanel);
            }
        }
        /// <summary>
        /// Toggle menu
        /// </summary>
        public void Toggle()
        {
            // Ignored while Opening or Hiding, so repeated clicks cannot start a second animation
            // halfway through one; such a call is dropped, not queued.
            if (State != SlidingMenuState.Opening && State != SlidingMenuState.Hiding)
            {
                double transformTo;
                DoubleAnimation animation;

                if (State == SlidingMenuState.Hidden)
                {
                    // The slide distance is the left column's current rendered width. For example,
                    // a 200 px left panel moves the content from X=0 to X=200. Before the first
                    // layout pass this is 0 and nothing visibly moves.
                    transformTo = mainGrid.ColumnDefinitions[0].ActualWidth;
                    State = SlidingMenuState.Opening;
                    animation = new DoubleAnimation(0, transformTo, new Duration(TimeSpan.FromSeconds(0.4))) { EasingFunction = new SineEase() };
                    animation.Completed += OnAppear;
                    // BeginAnimation replaces any running animation on X, and by default the end
                    // value is held after completion, so the content stays shifted until the hide
                    // animation runs.
                    transform.BeginAnimation(TranslateTransform.XProperty, animation);
                }
                else
                {
                    // The width is read again here, so the hide starts from the column's present
                    // width, which is where the content sits unless the column resized while open.
                    transformTo = mainGrid.ColumnDefinitions[0].ActualWidth;
                    State = SlidingMenuState.Hiding;
                    animation = new DoubleAnimation(transformTo, 0, new Duration(TimeSpan.FromSeconds(0.4))) { EasingFunction = new SineEase() };
                    animation.Completed += OnHide;
                    transform.BeginAnimation(TranslateTransform.XProperty, animation);
                }
            }
        }

        /// <summary>
        /// Animation hide event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHide(object sender, EventArgs e)
        {
            // State is set before the event is raised, so a handler that calls Toggle again is
            // accepted.
            State = SlidingMenuState.Hidden;
            if (OnHideEvent!=null) OnHideEvent(this, new EventArgs());
        }
        /// <summary>
        /// Animation appear event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAppear(object sender, EventArgs e)
        {
            State = SlidingMenuState.Open;
            if (OnAppearEvent != null) OnAppearEvent(this, new EventArgs());
        }
        /// <summary>
        /// Mouse leave handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Keyboard leave handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Attached to the window's PreviewMouseUp, which tunnels before any element handles it, so
        /// a release anywhere in the window, including over the menu, hides an open menu.
        /// </summary>
        private void OnWindowMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Example: when a closed menu's button is clicked, this runs first and does nothing
            // because State is Hidden, then the button's click opens the menu.
            Hide();
        }
        /// <summary>
        /// Command to hide menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Hide(object sender,EventArgs e)
        {
            // The signature matches EventHandler, so this can be attached directly to another
            // event to close the menu.
            Hide();
        }
        /// <summary>
        /// Hide menu
        /// </summary>
        public void Hide()
        {
            //only if is open, without attention further command samething if it's closing or opening
            if (State == SlidingMenuState.Open) Toggle();
        }
        /// <summary>
        /// Constructor with binding
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //to avoid design time crash
           if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) return;

            //NOTE: not the best place to bind it, it present a possible memory leakage

            Window window = Window.GetWindow(this);
            // GetWindow returns null when the control is not inside a Window; then no
            // outside-click hiding is set up.
            if (window != null)
            {
                // Taken off first, so a control loaded again has each handler once.
                window.MouseDown -= new MouseButtonEventHandler(UserControl_LostFocus);
                window.PreviewMouseDown -= new MouseButtonEventHandler(OnWindowMouseDown);
                window.PreviewMouseUp -= new MouseButtonEventHandler(OnWindowMouseUp);
                window.MouseDown += new MouseButtonEventHandler(UserControl_LostFocus);
                window.PreviewMouseDown += new MouseButtonEventHandler(OnWindowMouseDown);
                window.PreviewMouseUp += new MouseButtonEventHandler(OnWindowMouseUp);
            }
        }
    }
}
