/*
 * An observable collection that can be filled in one batch: between BatchUpdate and EndBatch it
 * raises no change events, so another thread may fill it; EndBatch raises one Reset.
 */
namespace CanSnifferWPF
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;

    public class BatchingObservableCollection<T> : ObservableCollection<T>
    {
        public bool InBatchUpdate { get; private set; }

        public void BatchUpdate()
        {
            InBatchUpdate = true;
        }

        public void EndBatch()
        {
            if (!InBatchUpdate)
                return;
            InBatchUpdate = false;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!InBatchUpdate)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!InBatchUpdate)
                base.OnPropertyChanged(e);
        }
    }
}
