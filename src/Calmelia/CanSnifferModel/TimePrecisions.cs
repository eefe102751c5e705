namespace Calmelia.CanSnifferModel
{
    /// <summary>
    /// Display precision of times; the value is the number of decimals of a second.
    /// </summary>
    public enum TimePrecisions
    {
        OneS = 0,
        HundredMs = 1,
        TenMs = 2,
        OneMs = 3,
        HundredUs = 4,
        TenUs = 5,
        OneUs = 6
    }
}
