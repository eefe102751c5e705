/*
 * The terminal's formulas: one receive calculation item per FormulaInputItem, fed with every new
 * frame of the storage. Items whose input is not in use are skipped. Clear (the storage was
 * cleared) forgets the values and keeps the items.
 */
namespace Calmelia.CanSnifferFormula
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Calmelia.CanSnifferModel;

    /// <summary>
    /// Keeps one receive calculation item per added FormulaInputItem and feeds each batch of
    /// received frames to the items whose input is in use. Add builds an item from the three
    /// factories given at construction, and Remove disposes it so that it stops following its input
    /// item. Reading and changing the list go through itemsLock, so frames, edits and Clear can
    /// come from different threads. Clear keeps the items and sets each value to null.
    /// </summary>
    public class FormulaManager : IFrameGetable<FrameLLC>, IClearable
    {
        private readonly IComparerFactory headerComparerFactory;
        private readonly IComparerFactory dataComparerFactory;
        private readonly IInterpreterFactory interpreterFactory;
        private readonly IList<FormulaReceiveFrameCalculationItem> items;
        private readonly object itemsLock = new object();

        public FormulaManager(IComparerFactory headerComparerFactory, IComparerFactory dataComparerFactory, IInterpreterFactory interpreterFactory)
            : this(headerComparerFactory, dataComparerFactory, interpreterFactory, new List<FormulaReceiveFrameCalculationItem>())
        {
        }

        /// <summary>
        /// A subclass picks the list type here; FormulaManagerWithObservableCollection passes an
        /// ObservableCollection.
        /// </summary>
        protected FormulaManager(IComparerFactory headerComparerFactory, IComparerFactory dataComparerFactory, IInterpreterFactory interpreterFactory,
                                 IList<FormulaReceiveFrameCalculationItem> items)
        {
            this.headerComparerFactory = headerComparerFactory;
            this.dataComparerFactory = dataComparerFactory;
            this.interpreterFactory = interpreterFactory;
            this.items = items;
        }

        public IEnumerable<FormulaReceiveFrameCalculationItem> FormulaItems
        {
            get { return items; }
        }

        public FormulaReceiveFrameCalculationItem Add(FormulaInputItem formulaInputItem)
        {
            var item = new FormulaReceiveFrameCalculationItem(headerComparerFactory, dataComparerFactory, interpreterFactory, formulaInputItem);
            lock (itemsLock)
                items.Add(item);
            return item;
        }

        public bool Remove(FormulaReceiveFrameCalculationItem item)
        {
            bool removed;
            // An item is disposed only if it was in the list, so removing the same item twice
            // disposes it once; Dispose runs after the lock is released.
            lock (itemsLock)
                removed = items.Remove(item);
            if (removed)
                item.Dispose();
            return removed;
        }

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            FormulaReceiveFrameCalculationItem[] used;
            // IsUsed is read once per batch into an array, so calculations run without holding the
            // lock and an Add or Remove meanwhile does not disturb the loop.
            lock (itemsLock)
                used = items.Where(x => x.FormulaInputItem.IsUsed).ToArray();
            if (used.Length == 0)
                return;
            // Frames of other types are skipped, and each data frame goes to every used item in
            // turn. When a batch holds 3 matching frames, an item's value ends as the value from
            // the last of them, because a frame that fails to match leaves the previous value in
            // place.
            foreach (var frame in e.Frames.OfType<FrameCanData>())
                foreach (var item in used)
                {
                    item.FrameCanData = frame;
                    item.CalculateValue();
                }
        }

        public void Clear()
        {
            lock (itemsLock)
                foreach (var item in items)
                    item.FormulaValueItem.Value = null;
        }
    }

    /// <summary>
    /// FormulaItems is an ObservableCollection, for the view and the change tracking.
    /// </summary>
    public class FormulaManagerWithObservableCollection : FormulaManager
    {
        public FormulaManagerWithObservableCollection(IComparerFactory headerComparerFactory, IComparerFactory dataComparerFactory, IInterpreterFactory interpreterFactory)
            : base(headerComparerFactory, dataComparerFactory, interpreterFactory, new ObservableCollection<FormulaReceiveFrameCalculationItem>())
        {
        }
    }
}
