/*
 * Event data for a drop that moves an item within an observable collection. Because the
 * constructor is internal, only code in the same assembly can create it, supplying the collection,
 * the item, its current and proposed indices and the effects the drag source allows. Handlers read
 * these values and report the outcome by setting Effects, the only writable member.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

namespace WPF.ObneTia.ServiceProviders.UI
{
    /// <summary>
    /// Defines the data provided to the ProcessItemDrop event handler.
    /// </summary>
    public class ProcessDropEventArgs<ItemType> : EventArgs
        where ItemType : class
    {
        #region Data

        private ObservableCollection<ItemType> itemsSource;
        private ItemType dataItem;
        private int oldIndex;
        private int newIndex;
        /// <summary>
        /// This initial value is always replaced by the constructor argument.
        /// </summary>
        private DragDropEffects allowedEffects = DragDropEffects.None;
        /// <summary>
        /// Starts as None, so a handler that leaves it untouched reports that no drop effect took
        /// place.
        /// </summary>
        private DragDropEffects effects = DragDropEffects.None;

        #endregion // Data

        #region Constructor

        /// <summary>
        /// Nothing here checks the indices against itemsSource or that dataItem is in it; callers
        /// must pass consistent values.
        /// </summary>
        internal ProcessDropEventArgs(
            ObservableCollection<ItemType> itemsSource, ItemType dataItem,
            int oldIndex, int newIndex, DragDropEffects allowedEffects)
        {
            this.itemsSource = itemsSource;
            this.dataItem = dataItem;
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
            this.allowedEffects = allowedEffects;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the observable collection containing the item being dropped.
        /// </summary>
        public ObservableCollection<ItemType> ItemsSource
        {
            get { return itemsSource; }
        }

        /// <summary>
        /// Gets the data item associated with the item being dropped.
        /// </summary>
        public ItemType DataItem
        {
            get { return dataItem; }
        }

        /// <summary>
        /// Gets the original index of the data item being dropped.
        /// </summary>
        public int OldIndex
        {
            get { return oldIndex; }
        }

        /// <summary>
        /// Gets the proposed new index of the data item being dropped.
        /// </summary>
        public int NewIndex
        {
            get { return newIndex; }
        }

        /// <summary>
        /// Gets the drag drop effects supported by the drag source.
        /// </summary>
        public DragDropEffects AllowedEffects
        {
            get { return allowedEffects; }
        }

        /// <summary>
        /// Gets/sets whether the item drop has been handled.
        /// </summary>
        public DragDropEffects Effects
        {
            get { return effects; }
            // Setting this is how a handler tells the code that raised the event what it did with
            // the drop; nothing here limits it to a subset of AllowedEffects.
            set { effects = value; }
        }

        #endregion // Properties
    }
}
