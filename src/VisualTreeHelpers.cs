/*
 * Searches the WPF visual tree with VisualTreeHelper. It searches down from a container for the
 * first descendant of a type or name, or for all descendants of a type, and up from an element for
 * the nearest ancestor of a type. Downward searches are depth-first: a child's descendants are
 * checked before its later siblings.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace CanSnifferWPF
{
    public static class VisualTreeHelpers
    {
        /// <summary>
        /// Returns null when no descendant is a T; the parent itself is never tested.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                Visual visual = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = visual as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(visual);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }


        // Returns the start object or its nearest visual ancestor that is of the given type.
        public static DependencyObject GetParentDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
        {
            DependencyObject parent = startObject;

            // Returns null when neither the start object nor any ancestor matches, or when
            // startObject is null.
            while (parent != null)
            {
                if (type.IsInstanceOfType(parent))
                    break;
                else
                    parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }

        public static object FindNamedChild(DependencyObject container, string name)
        {
            // Unlike the other downward searches, the container itself is tested first and can be
            // returned.
            if (container is FrameworkElement && (container as FrameworkElement).Name == name)
                return container;

            int ChildrenCount = VisualTreeHelper.GetChildrenCount(container);

            for (int i = 0; i < ChildrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(container, i);
                var subResult = FindNamedChild(child, name);
                if (subResult != null)
                {
                    return subResult;
                }
            }

            return null;
        }

        public static IEnumerable<object> FindChildren(DependencyObject container, Type type)
        {
            var result = new List<object>();
            int ChildrenCount = VisualTreeHelper.GetChildrenCount(container);

            for (int i = 0; i < ChildrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(container, i);
                // A matching child is added without searching inside it, so a match nested in
                // another match is not returned.
                if (type.IsInstanceOfType(child))
                    result.Add(child);
                else
                    result.AddRange(FindChildren(child, type));
            }

            return result;
        }
}
}
