/*
 * A toggle button that shows its ContextMenu while checked and hides it when unchecked, placing
 * the menu against itself at DropPlacement, which defaults to below. A right click toggles it just
 * as a left click does. Losing mouse capture while the pointer is over neither the button nor the
 * menu unchecks it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CanSnifferWPF
{
    public class DropDownButton : ToggleButton
    {
        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register(
                "DropDown",
                typeof(ContextMenu),
                typeof(DropDownButton),
                new UIPropertyMetadata(null) { });


        public static readonly DependencyProperty DropPlacementProperty =
            DependencyProperty.Register(
                "DropPlacement",
                typeof(PlacementMode),
                typeof(DropDownButton),
                new PropertyMetadata(PlacementMode.Bottom));


        public DropDownButton()
        {
            LostMouseCapture += OnLostMouseCapture;
        }


        public ContextMenu DropDown
        {
            get { return (ContextMenu)GetValue(DropDownProperty); }
            set { SetValue(DropDownProperty, value); }
        }


        public PlacementMode DropPlacement
        {
            get { return (PlacementMode)GetValue(DropPlacementProperty); }
            set { SetValue(DropPlacementProperty, value); }
        }


        protected override void OnClick()
        {
            // The base click toggles IsChecked first, so the test below sees the new state.
            base.OnClick();

            if (IsChecked == true)
            {
                if (DropDown != null && !DropDown.IsOpen)
                {
                    // Target and placement are set again on every opening, so a change to
                    // DropPlacement takes effect the next time the menu opens.
                    DropDown.PlacementTarget = this;
                    DropDown.Placement = DropPlacement;
                    DropDown.IsOpen = true;
                }
            }
            else
            {
                if (DropDown != null)
                    DropDown.IsOpen = false;
            }
        }


        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Sends right clicks through the same toggle logic instead of the base handling.
            OnClick();
        }


        void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(this);

            // The pointer position is tested against the button relative to the button, and
            // against the menu relative to the menu; a hit on either keeps the button checked.
            if (InputHitTest(position) == null &&
                (DropDown == null ||
                (DropDown != null && DropDown.InputHitTest(e.GetPosition(DropDown)) == null)))
                IsChecked = false;
        }
    }
}
