/*
 * Software filters of the display chain. Each Filter holds a header pattern and a data pattern
 * (see ComparerFactories.cs); the manager lets through, for Allow, the frames that match some used
 * filter, for Reject the frames that match none, and everything for None or when no filter is
 * used. The list of filters belongs to the derived class (its Add/Remove/Clear change the list and
 * raise the events after calling the base): the base methods only keep the compiled patterns, so
 * no filter is added or dropped twice. Before the list is cleared, the base Clear announces each
 * filter's removal, so listeners can let go of the filters they watch.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using CanSnifferWPF;

    public enum SoftwareFilterType
    {
        None,
        Allow,
        Reject
    }

    public class Filter : INotifyPropertyChanged
    {
        private string header = string.Empty;
        private string data = string.Empty;
        private string comment = string.Empty;
        private bool isUsed;

        public Filter()
        {
        }

        public Filter(string header, string data)
        {
            this.header = header ?? string.Empty;
            this.data = data ?? string.Empty;
        }

        public string Header
        {
            get => header;
            set => Set(ref header, value ?? string.Empty, nameof(Header));
        }

        public string Data
        {
            get => data;
            set => Set(ref data, value ?? string.Empty, nameof(Data));
        }

        public string Comment
        {
            get => comment;
            set => Set(ref comment, value ?? string.Empty, nameof(Comment));
        }

        public bool IsUsed
        {
            get => isUsed;
            set => Set(ref isUsed, value, nameof(IsUsed));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<TValue>(ref TValue field, TValue value, string propertyName)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class SoftwareFiltersManager : IFrameGetable<FrameLLC>, IFrameDeliverable<FrameLLC>, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the derived class, which also adds and removes its items.
        /// </summary>
        protected ICollection<Filter> filters = new List<Filter>();

        private readonly IComparerFactory comparerFactory;
        private readonly IComparerFactory dataComparerFactory = new MartinDataComparerFactory("%", "?");
        private readonly ConcurrentDictionary<Filter, CompiledFilter> compiled = new ConcurrentDictionary<Filter, CompiledFilter>();
        private SoftwareFilterType filterType;

        protected SoftwareFiltersManager(IComparerFactory comparerFactory)
        {
            this.comparerFactory = comparerFactory;
        }

        public IEnumerable<Filter> Filters => filters;

        /// <summary>
        /// Makes the header comparers (a header pattern is valid when it gives one).
        /// </summary>
        public IComparerFactory ComparerFactory => comparerFactory;

        public SoftwareFilterType FilterType
        {
            get => filterType;
            set
            {
                filterType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FilterType)));
            }
        }

        public event EventHandler<FilterEventArgs> FilterAdded;

        public event EventHandler<FilterEventArgs> FilterRemoved;

        public event EventHandler FiltersCleared;

        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> FramesReceived;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Add(Filter filter)
        {
            compiled[filter] = new CompiledFilter(filter, this);
        }

        public virtual bool Remove(Filter filter)
        {
            return compiled.TryRemove(filter, out _);
        }

        public virtual void Clear()
        {
            foreach (var filter in filters.ToList())
                OnRemoveFilter(filter);
            compiled.Clear();
        }

        /// <summary>
        /// Whether the frame passes the filters (see the class comment).
        /// </summary>
        public bool FilterFrame(FrameCanData frame)
        {
            var used = compiled.Values.Where(x => x.Filter.IsUsed).ToList();
            SoftwareFilterType type = filterType;
            if (type == SoftwareFilterType.None || used.Count == 0)
                return true;
            bool matches = used.Any(x => x.Matches(frame));
            return type == SoftwareFilterType.Allow ? matches : !matches;
        }

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            var frames = e.Frames.Where(x => !(x is FrameCanData canData) || FilterFrame(canData)).ToList();
            if (frames.Count > 0)
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(frames));
        }

        protected void OnAddFilter(Filter filter)
        {
            FilterAdded?.Invoke(this, new FilterEventArgs(filter));
        }

        protected void OnRemoveFilter(Filter filter)
        {
            FilterRemoved?.Invoke(this, new FilterEventArgs(filter));
        }

        protected void OnClearFilters()
        {
            FiltersCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A filter's comparers, made again when its patterns change. A pattern that gives no
        /// comparer matches nothing.
        /// </summary>
        private class CompiledFilter
        {
            private readonly SoftwareFiltersManager manager;
            private Tuple<string, string, IBytesComparer, IBytesComparer> comparers;

            public CompiledFilter(Filter filter, SoftwareFiltersManager manager)
            {
                Filter = filter;
                this.manager = manager;
            }

            public Filter Filter { get; private set; }

            public bool Matches(FrameCanData frame)
            {
                var current = comparers;
                if (current == null || current.Item1 != Filter.Header || current.Item2 != Filter.Data)
                {
                    current = Tuple.Create(Filter.Header, Filter.Data,
                        manager.comparerFactory.Create(Filter.Header), manager.dataComparerFactory.Create(Filter.Data));
                    comparers = current;
                }
                return current.Item3 != null && current.Item4 != null
                    && current.Item3.Matches(frame.Header) && current.Item4.Matches(frame.Data ?? new byte[0]);
            }
        }
    }
}
