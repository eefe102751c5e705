/*
 * Builds a sliding panel: an inner grid with two auto-width columns for LeftPanel and RightPanel,
 * which moves sideways through a TranslateTransform on the control's own RenderTransform. Toggle
 * animates X between 0 and the left column's actual width over 0.4 s. State runs Hidden, Opening,
 * Open, Hiding and back to Hidden; the animations' Completed handlers set the resting states and
 * raise OnAppearEvent or OnHideEvent. Once loaded outside the designer, it hooks the host window's
 * mouse events. A mouse-up on an element whose IsHidingTrigger is true, the default, or on a
 * non-UIElement source hides an open menu. A child written inside it in XAML becomes LeftPanel.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CanSnifferWPF;

namespace WpfControl.CustomControl
{
    /// <summary>
    /// Class representing the Slide Menu component.
    /// </summary>
    [ContentProperty("LeftPanel")]
    public class SlideMenu : Grid
    {
        /// <summary>
        /// Event raised when the menu is hidden.
        /// </summary>
        public event EventHandler OnHideEvent;

        /// <summary>
        /// Event raised when the menu is visible.
        /// </summary>
        public event EventHandler OnAppearEvent;

        /// <summary>
        /// Attached property bool which allows to declare if a control should hide the sliding menu.
        /// </summary>
        public static readonly DependencyProperty IsHidingTriggerProperty = DependencyProperty.RegisterAttached(
            "IsHidingTrigger",
            typeof(bool),
            typeof(SlideMenu),
            new PropertyMetadata(true));

        /// <summary>
        /// Property which allows to set the left panel.
        /// </summary>
        public static readonly DependencyProperty LeftPanelProperty = DependencyProperty.Register(
            "LeftPanel",
            typeof(FrameworkElement),
            typeof(SlideMenu),
            new UIPropertyMetadata(
                null,
                new PropertyChangedCallback(LeftChanged)));

        /// <summary>
        /// Property which allows to set the right panel.
        /// </summary>
        public static readonly DependencyProperty RightPanelProperty = DependencyProperty.Register(
           "RightPanel",
           typeof(FrameworkElement),
           typeof(SlideMenu),
           new UIPropertyMetadata(
               null,
               new PropertyChangedCallback(RightChanged)));

        /// <summary>
        /// Property which allow to know the current state of the slide menu
        /// </summary>
        public static readonly DependencyProperty StateProperty =
          DependencyProperty.Register("State",
          typeof(SlidingMenuState),
          typeof(SlideMenu),
          new PropertyMetadata(SlidingMenuState.Hidden));

        /// <summary>
        /// Initializes the <see cref="SlideMenu"/> class.
        /// </summary>
        static SlideMenu()
        {
            // Makes the control look up a style keyed by SlideMenu itself instead of reusing the
            // one for Grid.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideMenu), new FrameworkPropertyMetadata(typeof(SlideMenu)));
        }

        /// <summary>
        /// Sets a value to a given element for a specific property
        /// </summary>
        /// <param name="element">The element that contains the given property.</param>
        /// <param name="value">The boolean value that must be assigned to the property IsHidingTrigger.</param>
        public static void SetIsHidingTrigger(UIElement element, bool value)
        {
            // IsHidingTrigger defaults to true, so only elements explicitly set to false keep the
            // menu open when clicked.
            element.SetValue(IsHidingTriggerProperty, value);
        }

        /// <summary>
        /// Allows to know if a given element has IsHidingTrigger property to true.
        /// </summary>
        /// <param name="element">The Element for which the IsHidingTrigger property should be aswered.</param>
        /// <returns>True if the property should hide the menu, false otherwise.</returns>
        public static bool GetIsHidingTrigger(UIElement element)
        {
            return (bool)element.GetValue(IsHidingTriggerProperty);
        }

        /// <summary>
        /// Method which get called when the LeftPanel property changes. It assigns the new child to the left grid.
        /// </summary>
        /// <param name="d">The Dependency Object</param>
        /// <param name="e">The event args</param>
        private static void LeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideMenu slideMenu = d as SlideMenu;
            // A panel set before is taken out, so only the current one sits in the column.
            if (e.OldValue != null)
                slideMenu.leftGrid.Children.Remove((FrameworkElement)e.OldValue);
            if (e.NewValue != null)
            {
                // The panel goes into leftGrid, which sits in column 0; its width sets how far the
                // menu slides.
                slideMenu.leftGrid.Children.Add((FrameworkElement)e.NewValue);
            }
        }

        /// <summary>
        /// Gets or sets the LeftPanel for the slide menu.
        /// </summary>
        public FrameworkElement LeftPanel
        {
            get { return (FrameworkElement)GetValue(LeftPanelProperty); }
            set { SetValue(LeftPanelProperty, value); }
        }

        /// <summary>
        /// Method that is called when the RightPanel is changed
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The event args</param>
        private static void RightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideMenu slideMenu = d as SlideMenu;
            if (e.OldValue != null)
                slideMenu.rightGrid.Children.Remove((FrameworkElement)e.OldValue);
            if (e.NewValue != null)
            {
                // The panel goes into rightGrid in column 1, which does not affect the slide
                // distance.
                slideMenu.rightGrid.Children.Add((FrameworkElement)e.NewValue);
            }
        }

        /// <summary>
        /// Gets or sets the RightPanel for the slide menu.
        /// </summary>
        public FrameworkElement RightPanel
        {
            get { return (FrameworkElement)GetValue(RightPanelProperty); }
            set { SetValue(RightPanelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the state for the slide menu.
        /// </summary>
        public SlidingMenuState State
        {
            // Backed by StateProperty, registered under the name "State". The private setter
            // means only Toggle and the completion handlers change it.
            get { return (SlidingMenuState)GetValue(StateProperty); }
            private set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Gets or sets  the command responsible to display a Slide Menu
        /// </summary>
        public RelayCommand ToggleCommand { get; private set; }

        /// <summary>
        /// The Main grid containing the two left and right grids.
        /// </summary>
        private Grid mainGrid;

        /// <summary>
        /// The left grid which will own the left panel.
        /// </summary>
        private Grid leftGrid;

        /// <summary>
        /// The right grid which will own the right panel.
        /// </summary>
        private Grid rightGrid;

        /// <summary>
        /// The Transform used on the mainGrid.
        /// </summary>
        private TranslateTransform transform;

        /// <summary>
        /// Initializes a new instance of the <see cref="SlideMenu"/> class.
        /// </summary>
        public SlideMenu()
        {
            // The command ignores its parameter and always calls Toggle; with no predicate it is
            // always enabled.
            ToggleCommand = new RelayCommand(obj => Toggle());

            this.mainGrid = new Grid();
            // Both columns are Auto, so each takes its panel's size; column 0's ActualWidth
            // becomes the slide distance.
            this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            this.mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

            this.leftGrid = new Grid();
            this.rightGrid = new Grid();

            Grid.SetColumn(leftGrid, 0);
            Grid.SetColumn(rightGrid, 1);

            this.mainGrid.Children.Add(leftGrid);
            this.mainGrid.Children.Add(rightGrid);

            if (LeftPanel != null)
            {
                leftGrid.Children.Add(LeftPanel);
            }

            if (RightPanel != null)
            {
                rightGrid.Children.Add(RightPanel);
            }

            transform = new TranslateTransform();
            // The transform is set on the SlideMenu itself, so the whole control, both columns
            // included, moves together.
            this.RenderTransform = transform;

            this.Children.Add(mainGrid);

            // Window hooks wait for Loaded because Window.GetWindow needs the control to be in a
            // window's tree.
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        /// <summary>
        /// Toggles the slide menu display.
        /// </summary>
        public void Toggle()
        {
            // Calls during a running animation are ignored, so repeated clicks within the 0.4 s
            // cannot start a reverse slide halfway.
            if (State != SlidingMenuState.Opening && State != SlidingMenuState.Hiding)
            {
                if (State == SlidingMenuState.Hidden)
                {
                    // The width is read at the moment of toggling; example: a left column 200 wide
                    // animates X from 0 to 200, shifting the control 200 to the right.
                    var width = mainGrid.ColumnDefinitions[0].ActualWidth;
                    State = SlidingMenuState.Opening;
                    var animation = new DoubleAnimation(0, width, TimeSpan.FromSeconds(0.4)) { EasingFunction = new SineEase() };
                    animation.Completed += OnAppear;
                    // With the default HoldEnd fill, X stays at the animation's end value after it
                    // completes, which keeps the menu open until the hiding animation replaces it.
                    transform.BeginAnimation(TranslateTransform.XProperty, animation);
                }
                else
                {
                    // Hiding starts from the current column width, so a panel that resized while
                    // open still slides back exactly to 0.
                    var width = mainGrid.ColumnDefinitions[0].ActualWidth;
                    State = SlidingMenuState.Hiding;
                    var animation = new DoubleAnimation(width, 0, TimeSpan.FromSeconds(0.4)) { EasingFunction = new SineEase() };
                    animation.Completed += OnHide;
                    transform.BeginAnimation(TranslateTransform.XProperty, animation);
                }
            }
        }

        /// <summary>
        /// Method called when the menu is hidden.
        /// </summary>
        /// <param name="sender">The animation object that send the event.</param>
        /// <param name="e">Event Args.</param>
        private void OnHide(object sender, EventArgs e)
        {
            // State becomes Hidden before the event is raised, so OnHideEvent handlers can toggle
            // again.
            State = SlidingMenuState.Hidden;
            if (OnHideEvent != null)
                OnHideEvent(this, new EventArgs());
        }

        /// <summary>
        /// Method called when the menu is visible.
        /// </summary>
        /// <param name="sender">The animation object that send the event.</param>
        /// <param name="e">Event Args.</param>
        private void OnAppear(object sender, EventArgs e)
        {
            // State becomes Open before OnAppearEvent, so handlers can already call Hide.
            State = SlidingMenuState.Open;
            if (OnAppearEvent != null)
                OnAppearEvent(this, new EventArgs());
        }

        /// <summary>
        /// Method called when we click outside the menu
        /// </summary>
        /// <param name="sender">The element dispatching the event.</param>
        /// <param name="e">The Event Args.</param>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Method called when the menu loses keyboard focus.
        /// </summary>
        /// <param name="sender">The element dispatching the event.</param>
        /// <param name="e">The Event Args.</param>
        private void UserControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Method called when a mouse button is pressed in the window.
        /// </summary>
        /// <param name="sender">The element dispatching the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Method called when a mouse button is released in the window.
        /// </summary>
        /// <param name="sender">The element dispatching the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnWindowMouseUp(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource can be a content element that is not a UIElement; the cast then gives
            // null and the menu hides.
            UIElement source = e.OriginalSource as UIElement;

            if (source != null)
            {
                // Elements default to true, so a click almost anywhere in the window hides an open
                // menu.
                if (GetIsHidingTrigger(source))
                    Hide();
            }
            else
                Hide();
        }

        /// <summary>
        /// Hides the menu, can be used as an event for pannels/ buttons etc...
        /// </summary>
        /// <param name="sender">The element dispatching the event.</param>
        /// <param name="e">The EventArgs.</param>
        public void Hide(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Hides the menu by toggling.
        /// </summary>
        public void Hide()
        {
            // Acts only when fully Open; during Opening, Hiding or Hidden it does nothing.
            if (State == SlidingMenuState.Open)
                Toggle();
        }

        /// <summary>
        /// Method called when the component is displayed, mostly used to bind the event to the window.
        /// </summary>
        /// <param name="sender">The element dispatching the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer this default metadata value is true, so no window hooks are attached
            // there.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return;
            }

            Window window = Window.GetWindow(this);

            if (window != null)
            {
                // The MouseDown and PreviewMouseDown handlers have empty bodies. Only
                // PreviewMouseUp has an effect, and as a tunnelling event it reaches the window
                // before any child can mark the click handled. They are taken off first, so a
                // control loaded again has each handler once.
                window.MouseDown -= UserControl_LostFocus;
                window.PreviewMouseDown -= OnWindowMouseDown;
                window.PreviewMouseUp -= OnWindowMouseUp;
                window.MouseDown += UserControl_LostFocus;
                window.PreviewMouseDown += OnWindowMouseDown;
                window.PreviewMouseUp += OnWindowMouseUp;
            }
        }
    }
}
