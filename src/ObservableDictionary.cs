/*
 * A dictionary wrapper that raises CollectionChanged, with KeyValuePair items, when entries are
 * added, removed or cleared through its own methods. Every other member forwards to the inner
 * dictionary. Assigning through the indexer changes or inserts an entry without any event, so
 * listeners see only changes made through Add, Remove and Clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace CanSnifferWPF
{
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            // A duplicate key makes Dictionary.Add throw here, before any event is raised.
            dictionary.Add(key, value);
            KeyValuePair<TKey, TValue> keyValuePair = new KeyValuePair<TKey, TValue>( key, value );
            this.NotifyCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, keyValuePair ) );
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }
        public System.Collections.Generic.ICollection<TKey> Keys
        {
            get { return dictionary.Keys; }
        }

        public bool Remove(TKey key)
        {
            TValue value;
            // The value is read first because the Remove event needs the full pair. A missing key
            // returns false with no event.
            if ( dictionary.TryGetValue( key, out value ) )
            {
                KeyValuePair<TKey, TValue> keyValuePair = new KeyValuePair<TKey, TValue>( key, value );
                bool removed = dictionary.Remove( key );
                if (removed)
                    this.NotifyCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, keyValuePair ) );
                return removed;
            }
            else
                return false;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public System.Collections.Generic.ICollection<TValue> Values
        {
            get { return dictionary.Values; }
        }

        public TValue this[TKey key]
        {
            get
            {
                return dictionary[key];
            }
            set
            {
                dictionary[key] = value;
            }
        }

        /// <summary>
        /// Behaves like Add(key, value), including the throw on a duplicate key.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Add(item);
            this.NotifyCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, item ) );
        }

        public void Clear()
        {
            // Reset is raised before the entries are removed, so a handler that reads the
            // dictionary during the event still sees the old contents.
            this.NotifyCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
            dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return dictionary.Count; }
        }

        public bool IsReadOnly
        {
            // Reports the inner dictionary's value, which is false for a Dictionary.
            get { return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).IsReadOnly; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both key and value match, with the value compared by the
            // default equality comparer. A pair with the right key but another value stays, and no
            // event is raised.
            bool removed = ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item);
            if (removed)
                this.NotifyCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, item ) );
            return removed;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumeration order follows the inner Dictionary and is unspecified.
            return dictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void NotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Handlers run synchronously on the thread that made the change. Except for Clear,
            // this happens after the dictionary has been updated.
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
    }
}
