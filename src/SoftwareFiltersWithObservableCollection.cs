/*
 * A filter manager whose list is an ObservableCollection, so bound views see additions, removals
 * and clears. Each override runs the base logic first, then updates ObservableFilters, then raises
 * the matching filter event.
 */
using System.Collections.ObjectModel;
using Calmelia.CanSnifferModel;
using DataGridSorting;

namespace CanSnifferWPF
{
    public class SoftwareFiltersWithObservableCollection : SoftwareFiltersManager
    {
        public ObservableCollection<Filter> ObservableFilters { get { return filters as ObservableCollection<Filter>; } }
        public SoftwareFiltersWithObservableCollection(IComparerFactory comparerFactory) : base(comparerFactory)
        {
            filters = new ObservableCollection<Filter>();
        }
        public override void Add(Filter filter)
        {
            base.Add(filter);
            ObservableFilters.Add(filter);
            OnAddFilter(filter);
        }
        /// <summary>
        /// The result comes from the collection's Remove, and the removed event is raised only when
        /// the filter was actually there.
        /// </summary>
        public override bool Remove(Filter filter)
        {
            base.Remove(filter);
            bool result = ObservableFilters.Remove(filter);
            if (result) OnRemoveFilter(filter);
            return result;
        }
        public override void Clear()
        {
            base.Clear();
            ObservableFilters.Clear();
            OnClearFilters();
        }
    }
}
