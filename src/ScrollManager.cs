/*
 * Chooses the item a list view should scroll to and publishes it through ScrolledItem. Any
 * CollectionChanged on the data sets a flag, and the next timer tick, unless frozen, publishes the
 * data's last item. OnStopUpdated and OnStartUpdated work as a pair. The first remembers the ID
 * stored under IDProperty in the selected FrameCanDataDecorator. The second finds the item with
 * that ID in the refreshed data, re-selects it, and makes the next tick scroll to it instead of to
 * the end. Dispose detaches from the collection before disposing the base timer.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Calmelia.CanSnifferModel;
using System.Timers;

namespace CanSnifferWPF
{
    public class ScrollManager : RefreshingTimer, IFreezable, INotifyPropertyChanged
    {
        private object scrolledItem;
        private object selectedItem;
        private object bufferedSelectedItem;


        private bool scrollingToEndDemanded;
        private bool scrollingToSelectedDemanded;
        /// <summary>
        /// A value of -1 means no ID is remembered. It is not reset after a restore, so each later
        /// OnStartUpdated looks for the same ID again.
        /// </summary>
        private long bufferedSelectedItemIndex = -1;

        private IList data;
        private INotifyCollectionChanged collectionInvoker;
        private bool disposed;


        public object ScrolledItem
        {
            get { return scrolledItem; }
            private set
            {
                scrolledItem = value;
                NotifyPropertyChange("ScrolledItem");
            }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                NotifyPropertyChange("SelectedItem");
            }
        }

        public ScrollManager(IEnumerable data, int timeInterval)
            : base(timeInterval)
        {
            // If the data raises no change notifications, scrolling to the end is never requested.
            // If it is not an IList, data stays null, which disables both the tick scrolling and
            // the restore search.
            collectionInvoker = data as INotifyCollectionChanged;
            if (collectionInvoker != null)
            {
                collectionInvoker.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
            }
            this.data = data as IList;
        }


        #region Events
        public void OnStopUpdated(object sender, EventArgs e)
        {
            // Only a FrameCanDataDecorator selection whose ID value is a long is remembered; in
            // any other case the previously remembered ID stays.
            FrameCanDataDecorator item = selectedItem as FrameCanDataDecorator;
            string propName = IDProperty;
            if (item != null && propName != null)
            {
                object index;
                if (item.AdditionalProperties.TryGetValue(propName, out index) && index is long)
                {
                    bufferedSelectedItemIndex = (long)index;
                }
            }
        }

        public void OnStartUpdated(object sender, EventArgs e)
        {
            string propName = IDProperty;
            if (propName != null && data != null && bufferedSelectedItemIndex >= 0)
            {
                object bufferedItem = null;
                object index;
                // This is a linear search comparing boxed values. An ID stored as int 5 does not
                // equal long 5, so it would not be found.
                foreach (object item in data)
                {
                    if (item is FrameCanDataDecorator &&
                        (item as FrameCanDataDecorator).AdditionalProperties.TryGetValue(propName, out index) &&
                        index.Equals(bufferedSelectedItemIndex))
                    {
                        bufferedItem = item;
                        break;
                    }
                }
                if (bufferedItem != null)
                {
                    SelectedItem = bufferedItem;
                    bufferedSelectedItem = bufferedItem;
                    scrollingToSelectedDemanded = true;
                }
                else
                    SelectedItem = null;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            scrollingToEndDemanded = true;
        }

        public bool Freeze
        {
            get { return freeze; }
            set 
            {
                freeze = value;
                NotifyPropertyChange("Freeze");
            }
        }
        #endregion

        protected override void OnElapsed(object sender, ElapsedEventArgs e)
        {
            // Scrolling to the restored selection takes priority, ignores Freeze, and cancels any
            // pending scroll to the end.
            if (scrollingToSelectedDemanded)
            {
                scrollingToSelectedDemanded = false;
                scrollingToEndDemanded = false;
                ScrolledItem = bufferedSelectedItem;
            }
            else
            {
                // If the end is flagged while frozen, the flag stays set and the scroll happens on
                // the first tick after unfreezing. With 3 items, item index 2 is published.
                int count = data != null ? data.Count : 0;
                if (scrollingToEndDemanded && !freeze && data != null && count > 0)
                {
                    scrollingToEndDemanded = false;
                    object item = null;
                    try
                    {
                        item = data[count - 1];
                    }
                    catch
                    {
                        item = null;
                    }
                    finally
                    {
                        // This runs even when indexing failed, for example if the list shrank
                        // after Count was read, in which case null is published.
                        ScrolledItem = item;
                    }
                }
            }
        }

        private bool freeze = false;

        /// <summary>
        /// Write-only from outside. While it is null, OnStopUpdated and OnStartUpdated do nothing.
        /// </summary>
        public string IDProperty { private get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                //освобождение управляемых ресурсов
                if (collectionInvoker != null)
                {
                    // A new delegate instance still removes the earlier subscription, because
                    // delegate equality compares the target and the method.
                    collectionInvoker.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);
                }
            }
            base.Dispose(disposing);
            disposed = true;
        }
    }
}
