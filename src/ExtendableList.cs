/*
 * An observable list of objects whose adds and removes are routed through IListExtendable
 * plug-ins. Every mutation (Add, Insert, indexer set, Remove, RemoveAt, Clear, Dispose) calls
 * ManageAdding or ManageRemoving, which pass the item and a copy of the current contents to each
 * extension in turn. CollectionChanged is then raised or has already been raised, depending on the
 * operation. For Add, Insert, Remove and RemoveAt, the copy given to extensions excludes the item
 * concerned. Clear and Dispose hand over each item while all items are still present. Enumeration
 * works on a copy, so the list may be changed while it is being walked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class ExtendableList : IDisposable, INotifyCollectionChanged, IList<object>
    {
        public IEnumerable<object> Collection
        {
            get
            {
                // Builds a new List on each read, so callers and extensions get a snapshot that
                // later changes do not affect.
                return collection.ToList();
            }
        }


        protected IFrameLLCSender frameSender;

        private List<object> collection = new List<object>();
        private bool alreadyDisposed = false;

        public List<IListExtendable> Extensions { get; private set; }

        public ExtendableList(params IListExtendable[] extensions)
        {
            // Extensions run in the order they were passed. Because the list is public, extensions
            // can be added or removed later.
            Extensions = new List<IListExtendable>(extensions);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once. Disposing only notifies the extensions of each item;
            // it leaves the items stored and raises no CollectionChanged.
            if (alreadyDisposed)
                return;
            if (disposing)
            {
                //освобождение управляемых ресурсов
                foreach (var item in Collection)
                {
                    ManageRemoving(item);
                }
            }
            alreadyDisposed = true;
        }

        #region IEnumerable<object> Members

        public IEnumerator<object> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        #endregion IEnumerable Members

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)Collection).GetEnumerator();
        }

        #endregion IEnumerable Members

        #region IList Members

        public virtual bool Remove(object item)
        {
            bool res;
            // If the item is absent, nothing is raised and no extension is called. When it is
            // removed, listeners hear of it before the extensions release it.
            if (res = collection.Remove(item))
            {
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<object>() { item }));
                ManageRemoving(item);
            }
            return res;
        }

        public virtual void Add(object item)
        {
            // Extensions run before the item is stored, so if one of them throws, the item is not
            // added and no event is raised.
            ManageAdding(item);
            collection.Add(item);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<object>() { item }));
        }

        public virtual void Clear()
        {
            // The loop walks a copy, so each extension still sees every item, including those
            // already handled. A single Reset follows, not one Remove per item.
            foreach (var item in Collection)
            {
                ManageRemoving(item);
            }
            collection.Clear();
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int IndexOf(object item)
        {
            return collection.IndexOf(item);
        }

        public void Insert(int index, object item)
        {
            ManageAdding(item);
            collection.Insert(index, item);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<object>() { item }, index));
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index throws here, before anything is changed or announced.
            object item = collection[index];
            collection.RemoveAt(index);
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<object>() { item }));
            ManageRemoving(item);
        }

        public object this[int index]
        {
            get
            {
                return collection[index];
            }
            set
            {
                object item = collection[index];
                // The new value is announced to extensions while the old one is still in place.
                // The old item is released only after the Replace event.
                ManageAdding(value);
                collection[index] = value;
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, item, index));
                ManageRemoving(item);
            }
        }

        public bool Contains(object item)
        {
            return Collection.Contains(item);
        }



        public void CopyTo(object[] array, int arrayIndex)
        {
            collection.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return collection.Count; }
        }

        public bool IsReadOnly
        {
            // Collection returns a List<object> copy, and its ICollection<object>.IsReadOnly is
            // false, so this reports false.
            get { return (Collection as ICollection<object>).IsReadOnly; }
        }

        private void ManageAdding(object item)
        {
            foreach (var extension in Extensions)
            {
                // Collection is read again for each extension, so each one gets its own fresh
                // copy.
                extension.PerformAddAction(item, Collection);
            }
        }

        private void ManageRemoving(object item)
        {
            foreach (var extension in Extensions)
            {
                extension.PerformDeleteAction(item, Collection);
            }
        }

        #endregion IList Members
        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void NotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Raised synchronously on the calling thread. With no subscribers, the change goes
            // unannounced.
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        #endregion INotifyCollectionChanged Members
    }
}
