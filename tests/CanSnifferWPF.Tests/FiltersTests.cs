using System.Xml;
using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs F1, T7-T9: header and data patterns, software filters, filter text, frames files.
    public class FiltersTests
    {
        private static readonly IComparerFactory Headers = new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l');

        private static byte[] Short(int header) => BitConverter.GetBytes(header).Take(2).ToArray();

        private static byte[] Long(int header) => BitConverter.GetBytes(header);

        [Theory]
        [InlineData("7E8", 0x7E8, 0x7E9)]
        [InlineData("07E8", 0x7E8, 0x6E8)]
        [InlineData("7E%", 0x7EF, 0x7F0)]
        [InlineData("7?", 0x7E8, 0x6E8)]
        [InlineData("11111101000b", 0x7E8, 0x7E9)]
        [InlineData("111111010%%b", 0x7EB, 0x7EC)]
        public void ShortHeaderPatternsMatchOnlyElevenBitHeaders(string pattern, int matching, int other)
        {
            var comparer = Headers.Create(pattern);
            Assert.True(comparer.Matches(Short(matching)));
            Assert.False(comparer.Matches(Short(other)));
            Assert.False(comparer.Matches(Long(matching)));
        }

        [Theory]
        [InlineData("l18DAF1%%", 0x18DAF1AB, 0x18DAF2AB)]
        [InlineData("18DAF110", 0x18DAF110, 0x18DAF111)]
        [InlineData("l7E8", 0x7E8, 0x7E9)]
        [InlineData("l1?", 0x1000000F, 0x0000001F)]
        public void LongHeaderPatternsMatchOnlyTwentyNineBitHeaders(string pattern, int matching, int other)
        {
            var comparer = Headers.Create(pattern);
            Assert.True(comparer.Matches(Long(matching)));
            Assert.False(comparer.Matches(Long(other)));
            Assert.False(comparer.Matches(Short(matching & 0x7FF)));
        }

        [Fact]
        public void BinaryFlagDataPatternsAndInvalidPatterns()
        {
            Assert.True(Headers.Create("111111010%%", true).Matches(Short(0x7E9)));
            Assert.Null(Headers.Create("7G8"));
            var data = new MartinDataComparerFactory("%", "?");
            Assert.True(data.Create("01 0%").Matches(new byte[] { 0x01, 0x0A }));
            Assert.False(data.Create("01 0%").Matches(new byte[] { 0x01, 0x0A, 0x00 }));
            Assert.True(data.Create("01?").Matches(new byte[] { 0x01, 0x0A, 0x00 }));
            Assert.True(data.Create("").Matches(new byte[] { 0x55 }));
            Assert.True(new AlnevanDataComparerFactory("%", "?").Create("0000000%", true).Matches(new byte[] { 0x01 }));
        }

        private static List<int> Pass(SoftwareFiltersManager manager, params int[] headers)
        {
            var passed = new List<int>();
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
            var used = new Filter("10%", "01") { IsUsed = true };
            var unused = new Filter("200", string.Empty);
            manager.Add(used);
            manager.Add(unused);
            manager.FilterType = SoftwareFilterType.Allow;

            Assert.Equal(2, manager.Filters.Count());
            Assert.Equal(1, counter.Counter);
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
            Assert.Equal(new[] { 0x101, 0x200 }, Pass(manager, 0x101, 0x200));

            manager.Add(used);
            manager.Clear();
            used.IsUsed = false;
            Assert.Equal(0, counter.Counter);
            Assert.Empty(manager.Filters);
        }

        [Fact]
        public void FilterTextAndConfigurationSectionGiveTheSameFiltersBack()
        {
            var manager = new SoftwareFiltersWithObservableCollection(Headers);
            var converter = new TextToSoftwareFiltersManagerConverter(manager, ';');

            converter.Update("7E8 01 0%;engine\n;l18DAF110\n; only a comment\n\n");

            Assert.Equal(new[] { ("7E8", "01 0%", "engine", true), ("l18DAF110", "", "", false) },
                manager.Filters.Select(f => (f.Header, f.Data, f.Comment, f.IsUsed)));
            converter.UpdateText();
            Assert.Equal("7E8 01 0%;engine" + Environment.NewLine + ";l18DAF110", converter.Text);

            manager.FilterType = SoftwareFilterType.Reject;
            var document = new XmlDocument();
            using (var writer = document.CreateNavigator().AppendChild())
            {
                writer.WriteStartElement("config");
                new SoftwareFiltersXmlSaver(manager).WriteXml(writer);
                writer.WriteEndElement();
            }
            var copy = new SoftwareFiltersWithObservableCollection(Headers);
            new SoftwareFiltersXmlSaver(copy).ReadXml(document.DocumentElement);
            Assert.Equal(SoftwareFilterType.Reject, copy.FilterType);
            Assert.Equal(manager.Filters.Select(f => (f.Header, f.Data, f.Comment, f.IsUsed)),
                copy.Filters.Select(f => (f.Header, f.Data, f.Comment, f.IsUsed)));
        }

        [Fact]
        public void SavedFramesFileLoadsBackWithDirectionsAndTimesAndUnreadableLinesSkipped()
        {
            var decorators = new FrameCanDataDecoratingManagement();
            decorators.AddDecoratingModules(new FrameTimeDecoratingModule("T"), new DifferenceTimeDecoratingModule("T", "DT"));
            var storage = new StorageWithObservableCollection<FrameLLC>(2);
            storage.NewFramesReceived += decorators.GetFrames;
            var frames = new List<FrameLLC>
            {
                new FrameCanDataDecorator(new FrameCanData(Short(0x7E8), new byte[] { 3, 0x41, 0x0C }, FrameSources.In) { TimeStamp = 500 }),
                new FrameCanDataDecorator(new FrameCanData(Long(0x18DAF110), new byte[0], FrameSources.Out) { TimeStamp = 512 }),
                new FrameCanDataDecorator(new FrameCanData(Short(0x123), new byte[0], FrameSources.In, remote: true) { TimeStamp = 1750 })
            };
            storage.GetFrames(null, new FrameReceivedEventArgs<FrameLLC>(frames));
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                var copyParser = new FrameStringParserSourceDecorator(new FrameLLCWithTimeParser(new StandardFrameLLCStringParser(), "DT", TimePrecisions.OneMs), "> ", "< ");
                new FrameLLCSaver(copyParser).Save(file, storage.Pages);
                File.AppendAllText(file, "not a frame\r\n> 0:00:00.001\t7G8\t01\r\n");

                var loader = new FramesFileLoader(new SourceFrameLoader(new TimeLoaderDecorator(
                    new BasicFrameLoader(new[] { "\t" }, new[] { " " }, 'l'), "T", ':'), "S", '>', '<'), 1000);
                var loaded = new List<FrameCanDataDecorator>();
                loader.FramesReceived += (s, e) => loaded.AddRange(e.Frames.Cast<FrameCanDataDecorator>());
                loader.Load(file);

                Assert.Equal(frames.Count, loaded.Count);
                foreach (var (saved, back) in frames.Cast<FrameCanDataDecorator>().Zip(loaded))
                {
                    Assert.Equal(saved.Header, back.Header);
                    Assert.Equal(saved.Data, back.Data);
                    Assert.Equal(saved.Remote, back.Remote);
                    Assert.Equal(saved.FrameSource, back.FrameSource);
                    Assert.Equal(saved.FrameSource, back.AdditionalProperties["S"]);
                    Assert.Equal((double)saved.AdditionalProperties["T"], (double)back.AdditionalProperties["T"], 6);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
