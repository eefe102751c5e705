/*
 * A toggle button that can be switched on but, while IsToggleLocked is true, not switched off
 * again.
 */
using System.Windows.Controls.Primitives;
using System.Windows;

namespace CanSnifferWPF
{
    public class LockableToggleButton : ToggleButton
    {
        public static readonly DependencyProperty LockToggleProperty = DependencyProperty.Register("IsToggleLocked", typeof(bool), typeof(LockableToggleButton), new UIPropertyMetadata(false));

        protected override void OnToggle()
        {
            // Example: locked and unchecked, a click checks it; locked and checked, clicks do
            // nothing; unlocked, it toggles normally.
            if (!IsToggleLocked || !(IsChecked.Value))
            {
                base.OnToggle();
            }
        }

        public bool IsToggleLocked
        {
            get { return (bool)GetValue(LockToggleProperty); }
            set { SetValue(LockToggleProperty, value); }
        }
    }
}
