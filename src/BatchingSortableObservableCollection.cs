/*
 * Sorts a batching observable collection in place, and rebuilds it in one batch only when the
 * sorted order differs from the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace CanSnifferWPF
{
    public class BatchingSortableObservableCollection<T> : BatchingObservableCollection<T>
    {


        public void Sort(Comparison<T> compareFunction, bool endBatch = true)
        {
            List<T> sortedItems = this.ToList<T>();
            sortedItems.Sort(compareFunction);
            bool needToBeUpdated = false;
            for (int i = 0; i < sortedItems.Count; i++)
            {
                if(!sortedItems[i].Equals(this[i]))
                {
                    needToBeUpdated = true;
                    break;
                }
            }
            if(needToBeUpdated)
            {
                // An open batch is reused. If endBatch is false, the batch stays open and the
                // caller must end it.
                if (!InBatchUpdate)
                    BatchUpdate();
                this.Clear();
                foreach (T element in sortedItems)
                    this.Add(element);
                if (endBatch)
                    EndBatch();
            }
        }
    }
}
