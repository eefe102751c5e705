/*
 * Moves keyboard focus between text boxes with the Left and Right arrow keys when the caret sits
 * at the edge of the text. A key handler checks whether the caret is at that edge, finds the
 * nearest enclosing control of the derived type, and then asks one of two ordered searches over
 * that control's text boxes for the neighbour to focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CanSnifferWPF
{
    public class ExplicitBindingAndArrowNavigationUserControl : ExplicitBindingUserControl
    {
        /// <summary>
        /// Acts only when SelectionStart is 0 and Left is pressed, or SelectionStart equals the
        /// text length and Right is pressed. For example, with text "1A2", SelectionStart 3 and
        /// Right moves focus on, while SelectionStart 2 leaves the key to the text box. GetType()
        /// gives the concrete derived type, so the search stays inside the nearest ancestor of that
        /// type. If there is no neighbour, focus stays where it is.
        /// </summary>
        protected virtual void Tbx_KeyDown(object sender, KeyEventArgs e)
        {
            var tbx = sender as TextBox;
            if (tbx != null && ((tbx.SelectionStart == 0 && e.Key == Key.Left) || (tbx.SelectionStart == tbx.Text.Length && e.Key == Key.Right)))
            {
                var parent = VisualTreeHelpers.GetParentDependencyObjectFromVisualTree(tbx, GetType());
                if (parent != null)
                {
                    if (e.Key == Key.Left)
                    {
                        var prev = FindPrevious<TextBox>(parent, (TextBox)sender);
                        if (prev != null) prev.Focus();
                    }
                    if (e.Key == Key.Right)
                    {
                        var next = FindNext<TextBox>(parent, (TextBox)sender);
                        if (next != null) next.Focus();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the last T seen before child in the order FindChildren yields them, comparing by
        /// reference. When child comes first or is absent, the loop ends without a match and null
        /// is returned.
        /// </summary>
        protected static T FindPrevious<T>(DependencyObject parent, T child) where T : class
        {
            T beforeChild = null;
            if (parent != null)
            {
                foreach (T item in VisualTreeHelpers.FindChildren(parent, typeof(T)))
                {
                    if (item == child)
                    {
                        if (beforeChild != null)
                            return beforeChild;
                    }
                    else
                    {
                        beforeChild = item;
                    }
                }
            }
            return default(T);
        }
        /// <summary>
        /// Returns the T that immediately follows child in FindChildren order, or null when child
        /// is last or not found.
        /// </summary>
        protected static T FindNext<T>(DependencyObject parent, T child) where T : class
        {
            bool found = false;
            if (parent != null)
            {
                foreach (T item in VisualTreeHelpers.FindChildren(parent, typeof(T)))
                {
                    if (found)
                    {
                        return item;
                    }
                    if (item == child)
                    {
                        found = true;
                    }
                }
            }
            return default(T);
        }
    }
}
