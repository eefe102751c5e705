/*
 * Keeps a bindable SelectedItem on a TreeView behavior in sync with the tree in both directions.
 * When the tree's selection changes, the selected item (a container's DataContext) is written to
 * SelectedItem. When SelectedItem is set from outside, the tree is searched recursively for the
 * container whose DataContext is that same object, recording the chain of containers leading to
 * it. A subclass then decides what to do with the match: select it or expand its path. The search
 * only reaches containers the generator has already created.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace CanSnifferWPF
{
    public abstract class BindableItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
            typeof(object), typeof(BindableItemBehavior),
            new UIPropertyMetadata(null, OnSelectedItemChanged));

        /// <summary>
        /// Set only in OnAttached, so SelectedItem changes made before attaching are ignored.
        /// </summary>
        private TreeView treeView;

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var targetInstance = sender as BindableItemBehavior;
            var newItem = e.NewValue;

            // A null new value is ignored, so clearing the binding leaves the tree's selection
            // unchanged.
            if (targetInstance.treeView != null && newItem != null)
            {
                var itemTrackingList = new List<TreeViewItem>();
                var item = FindContainer(targetInstance.treeView, newItem, ref itemTrackingList);
                targetInstance.PerformItemOperation(item, itemTrackingList);
            }
        }

        /// <summary>
        /// Compares DataContext by reference and walks depth-first. On a match, containerTrack ends
        /// with every container from the top level down to the match, the match included. Example:
        /// root A holding child B. B is found inside the recursion on [A], and the path becomes [A,
        /// B]. When nothing matches it returns null and the list is left unchanged.
        /// </summary>
        private static TreeViewItem FindContainer(ItemsControl parentContainer, object selectedValue,
            ref List<TreeViewItem> containerTrack)
        {
            foreach (var item in parentContainer.Items)
            {
                // Each branch works on its own copy, so a subtree that fails to match leaves no
                // entries in the caller's path.
                var innerTrack = new List<TreeViewItem>(containerTrack);
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (currentContainer != null)
                {
                    if (currentContainer.DataContext == selectedValue)
                    {
                        containerTrack.Add(currentContainer);
                        return currentContainer;
                    }
                    innerTrack.Add(currentContainer);
                        
                    var result = FindContainer(currentContainer, selectedValue, ref innerTrack);
                    if (result != null)
                    {
                        containerTrack = innerTrack;
                        return result;
                    }
                }
            }
            return null;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
            treeView = AssociatedObject;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue as TreeViewItem;
           // A selected TreeViewItem gives its DataContext; a tree filled from bound data gives the
           // data item itself. A cleared selection leaves SelectedItem unchanged. SetCurrentValue
           // keeps a binding in place, also a one-way one such as the expanded item's.
           if (e.NewValue != null) SetCurrentValue(SelectedItemProperty, item != null ? item.DataContext : e.NewValue);
        }

       /// <summary>
       /// The item is null when no container matched, and the list is then empty.
       /// </summary>
       protected abstract void PerformItemOperation(TreeViewItem item, List<TreeViewItem> treeViewItems);
    }

    public class BindableSelectedItemBehavior: BindableItemBehavior
    {
        protected override void PerformItemOperation(TreeViewItem item, List<TreeViewItem> treeViewItems)
        {
            if (item != null)
            {
                // Selecting raises SelectedItemChanged, which writes back the same object, so the
                // property callback does not run again.
                item.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
        }
    }
    public class BindableExpandedItemBehavior : BindableItemBehavior
    {
        protected override void PerformItemOperation(TreeViewItem item, List<TreeViewItem> treeViewItems)
        {
            // Expands every container on the found path, including the matched node itself.
            if( treeViewItems!=null)
            foreach (var childItem in treeViewItems)
            {
                childItem.SetValue(TreeViewItem.IsExpandedProperty, true);
            }
        }
    }
}
