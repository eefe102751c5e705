/*
 * Checks the header and data pattern comparers and the software filter manager. Header patterns
 * are hex, or binary when they end in b. % stands for one digit and ? for whatever follows. l
 * selects four-byte headers, as does the eight-digit 18DAF110 case, and each pattern matches only
 * headers of its own length. Data patterns are matched byte by byte. The filter test then runs
 * frames through the Allow, Reject and None modes.
 */
using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Job F1: header and data patterns, software filters.
    public class FiltersTests
    {
        /// <summary>
        /// The wildcards % and ? and the flags b and l are fixed here, and every header case below
        /// uses this factory.
        /// </summary>
        private static readonly IComparerFactory Headers = new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l');

        /// <summary>
        /// Takes the first two bytes of the int; on a little-endian machine 0x7E8 gives E8 07. Long
        /// keeps all four bytes.
        /// </summary>
        private static byte[] Short(int header) => BitConverter.GetBytes(header).Take(2).ToArray();

        private static byte[] Long(int header) => BitConverter.GetBytes(header);

        [Theory]
        [InlineData("7E8", 0x7E8, 0x7E9, false)]
        [InlineData("07E8", 0x7E8, 0x6E8, false)]
        [InlineData("7E%", 0x7EF, 0x7F0, false)]
        [InlineData("7?", 0x7E8, 0x6E8, false)]
        [InlineData("11111101000b", 0x7E8, 0x7E9, false)]
        [InlineData("111111010%%b", 0x7EB, 0x7EC, false)]
        [InlineData("l18DAF1%%", 0x18DAF1AB, 0x18DAF2AB, true)]
        [InlineData("18DAF110", 0x18DAF110, 0x18DAF111, true)]
        [InlineData("l7E8", 0x7E8, 0x7E9, true)]
        [InlineData("l1?", 0x1000000F, 0x0000001F, true)]
        public void HeaderPatternsMatchOnlyHeadersOfTheirLength(string pattern, int matching, int other, bool longHeader)
        {
            var comparer = Headers.Create(pattern);
            Func<int, byte[]> bytes = longHeader ? Long : Short;
            Assert.True(comparer.Matches(bytes(matching)));
            Assert.False(comparer.Matches(bytes(other)));
            // Each pattern must also reject a header of the other length. A long header is tried
            // against its low 11 bits, for example 0x18DAF1AB & 0x7FF = 0x1AB, and a short one
            // against four bytes.
            Assert.False(comparer.Matches(longHeader ? Short(matching & 0x7FF) : Long(matching)));
        }

        [Fact]
        public void BinaryFlagDataPatternsAndInvalidPatterns()
        {
            // With the binary flag set, the pattern is read as binary without the b suffix, so
            // 111111010%% matches 0x7E9. 7G8 is not valid hex, so the factory returns null.
            Assert.True(Headers.Create("111111010%%", true).Matches(Short(0x7E9)));
            Assert.Null(Headers.Create("7G8"));
            var data = new MartinDataComparerFactory("%", "?");
            Assert.True(data.Create("01 0%").Matches(new byte[] { 0x01, 0x0A }));
            // A data pattern fixes the data length unless it ends in ?, and an empty pattern
            // matches any data.
            Assert.False(data.Create("01 0%").Matches(new byte[] { 0x01, 0x0A, 0x00 }));
            Assert.True(data.Create("01?").Matches(new byte[] { 0x01, 0x0A, 0x00 }));
            Assert.True(data.Create("").Matches(new byte[] { 0x55 }));
            Assert.True(new AlnevanDataComparerFactory("%", "?").Create("0000000%", true).Matches(new byte[] { 0x01 }));
        }

        private static List<int> Pass(SoftwareFiltersManager manager, params int[] headers)
        {
            var passed = new List<int>();
            // Headers are read as little-endian 16-bit values. Each call adds a new handler, so
            // each call returns only its own list.
            manager.FramesReceived += (s, e) => passed.AddRange(e.Frames.Cast<FrameCanData>().Select(f => (int)BitConverter.ToUInt16(f.Header, 0)));
            manager.GetFrames(null, new FrameReceivedEventArgs<FrameLLC>(headers.Select(h => new FrameCanData(Short(h), new byte[] { 1 }))));
            return passed;
        }

        [Fact]
        public void AllowRejectAndNoneWithUsedAndUnusedFilters()
        {
            var manager = new SoftwareFiltersWithObservableCollection(Headers);
            var counter = new UsedSoftwareFiltersCounter(manager);
            var view = new FiltersAndFrameSourceFilterView { SoftwareFilterManager = manager };
            // 10% with data 01 matches 0x101 carrying the byte 1. Only filters with IsUsed set
            // take part, and the counter tracks how many there are.
            var used = new Filter("10%", "01") { IsUsed = true };
            var unused = new Filter("200", string.Empty);
            manager.Add(used);
            manager.Add(unused);
            manager.FilterType = SoftwareFilterType.Allow;

            Assert.Equal(2, manager.Filters.Count());
            Assert.Equal(1, counter.Counter);
            // Allow passes only frames matching a used filter; the unused 200 filter lets nothing
            // through. Reject drops the matching frames, and None passes everything.
            Assert.Equal(new[] { 0x101 }, Pass(manager, 0x101, 0x200, 0x300));
            Assert.False(view.DoFiltering(new FrameCanData(Short(0x200), new byte[] { 1 })));
            manager.FilterType = SoftwareFilterType.Reject;
            Assert.Equal(new[] { 0x200, 0x300 }, Pass(manager, 0x101, 0x200, 0x300));
            manager.FilterType = SoftwareFilterType.None;
            Assert.Equal(new[] { 0x101, 0x200, 0x300 }, Pass(manager, 0x101, 0x200, 0x300));

            manager.FilterType = SoftwareFilterType.Allow;
            var removed = new List<Filter>();
            manager.FilterRemoved += (s, e) => removed.Add(e.Filter);
            Assert.True(manager.Remove(used));
            Assert.Equal(new[] { used }, removed);
            Assert.Equal(0, counter.Counter);
            // With no used filter left, Allow passes every frame.
            Assert.Equal(new[] { 0x101, 0x200 }, Pass(manager, 0x101, 0x200));

            manager.Add(used);
            manager.Clear();
            // After Clear the counter no longer follows the filter: changing IsUsed leaves it at
            // 0.
            used.IsUsed = false;
            Assert.Equal(0, counter.Counter);
            Assert.Empty(manager.Filters);
        }
    }
}
