namespace Calmelia.CanSnifferModel
{
    /// <summary>
    /// Makes comparers from header or data patterns (hex digits, wildcards; see the factories).
    /// </summary>
    public interface IComparerFactory
    {
        /// <summary>
        /// A comparer for the pattern; binary tells that the digits are bits even without a suffix.
        /// Null when the pattern is not valid.
        /// </summary>
        IBytesComparer Create(string pattern, bool binary = false);
    }

    public interface IBytesComparer
    {
        /// <summary>
        /// Header bytes LSB first (2 or 4 of them) or data bytes in order.
        /// </summary>
        bool Matches(byte[] bytes);
    }
}
