/*
 * Keeps a live count of collection items whose boolean property, reached through a dotted property
 * path, is true. The constructor counts the existing items and subscribes to them. Collection
 * changes add items to, or remove them from, both the count and the subscriptions (a replacement
 * does both; a reset lets go of every watched object and counts the items left). Each watched
 * object's change notifications move the count up or down, and Dispose detaches from the
 * collection and every current item.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace CanSnifferWPF
{
    public class ActiveModuleCounter : IDisposable, INotifyPropertyChanged
    {
        INotifyCollectionChanged collection;
        int counter;
        /// <summary>
        /// The dotted path split into segments. All but the last lead from an item to the object to
        /// watch, and the last names that object's boolean property.
        /// </summary>
        string[] propertyName;
        bool disposed;
        // The objects subscribed to, so that a reset, which names no old items, can let go of them.
        List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();

        public int Counter
        {
            get { return counter; }
            set { counter = value; NotifyPropertyChange("Counter"); }
        }

        public ActiveModuleCounter(INotifyCollectionChanged collection, string propertyName)
        {
            this.collection = collection;
            this.collection.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
            // For "Module.IsActive" this gives Module as the step and IsActive as the watched
            // flag. A single segment means the item itself is watched.
            this.propertyName = propertyName.Split('.');

            INotifyPropertyChanged subscription;

            foreach (var item in collection as IEnumerable)
            {
                if (TryFindDirectObject(item, out subscription))
                {
                    // Every object found must expose the last segment as a bool property; any
                    // other type fails the cast.
                    if ((bool)subscription.GetType().GetProperty(this.propertyName.Last()).GetValue(subscription, null)) 
                        this.Counter += 1;
                    
                    // Subscribing after counting means the count already holds the current value
                    // before any change notification arrives.
                    subscription.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                    watched.Add(subscription);
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            INotifyPropertyChanged subscription;

            // A reset names no items: every watched object is let go, and the items the collection
            // holds now are counted and watched as added ones.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in watched)
                    item.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                watched.Clear();
                this.Counter = 0;
            }

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in e.Action == NotifyCollectionChangedAction.Reset ? collection as IEnumerable : e.NewItems)
                {
                    if (TryFindDirectObject(item, out subscription))
                    {
                        if ((bool)subscription.GetType().GetProperty(this.propertyName.Last()).GetValue(subscription, null)) 
                            this.Counter += 1;

                        subscription.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
                        watched.Add(subscription);
                    }
                }
            }

            // A replacement is an addition of the new items and a removal of the old ones; Move
            // changes neither the count nor the subscriptions.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (var item in e.OldItems)
                {
                    if (TryFindDirectObject(item, out subscription))
                    {
                        // A removed object that is still true takes its contribution back off the
                        // count.
                        if ((bool)subscription.GetType().GetProperty(this.propertyName.Last()).GetValue(subscription, null)) 
                            this.Counter -= 1;

                        // A new delegate can unsubscribe because delegates with the same target
                        // and method compare equal.
                        subscription.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                        watched.Remove(subscription);
                    }
                }
            }
        }

        /// <summary>
        /// Each notification for the watched property is treated as a flip: a new value of true
        /// adds one, false subtracts one. With two true items, one turning false leaves Counter at
        /// 1. Every change raises PropertyChanged for Counter through its setter.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == propertyName.Last())
            {
                bool state = (bool)sender.GetType().GetProperty(this.propertyName.Last()).GetValue(sender, null);

                if (state) 
                    this.Counter += 1;
                else this.Counter -= 1;
            }
        }

        private bool TryFindDirectObject(object x, out INotifyPropertyChanged directObject)
        {
            var resultObject = x;

            // Walks every segment but the last. Each must name a public property of the current
            // object, and a null value along the way would throw.
            for (int i = 0; i < propertyName.Length - 1; i++)
            {
                resultObject = resultObject.GetType().GetProperty(propertyName[i]).GetValue(resultObject, null);
            }

            // Objects that cannot notify are skipped and are neither counted nor watched.
            if (resultObject is INotifyPropertyChanged)
            {
                directObject = (resultObject as INotifyPropertyChanged);
                return true;
            }
            else
            {
                directObject = null;
                return false;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Removes every handler added earlier, so the collection and its items no longer reference
        /// this counter; repeat calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                collection.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);

                INotifyPropertyChanged subscription;

                foreach (var item in collection as IEnumerable)
                {
                    if (TryFindDirectObject(item, out subscription))
                    {
                        subscription.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
                    }
                }
            }

            disposed = true;
        }
        #endregion
    }
}
