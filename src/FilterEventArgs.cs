namespace CanSnifferWPF
{
    using System;
    using Calmelia.CanSnifferModel;

    /// <summary>
    /// The filter that a software filter manager added or removed.
    /// </summary>
    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(Filter filter)
        {
            Filter = filter;
        }

        public Filter Filter { get; private set; }
    }
}
