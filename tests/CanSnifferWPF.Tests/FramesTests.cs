/*
 * Checks the receive side of the model. Frames encoded with DataToBeSent must come back whole from
 * a FrameParser fed in uneven chunks. A FrameCanDataDecoratingManagement must then write time,
 * count and id values into each frame's AdditionalProperties. The static helpers build frames,
 * wire the five basic decorating modules while collecting them as IClearable, push one batch
 * through GetFrames and read chosen keys. The decorating tests rely on the modules keeping their
 * state across batches until Clear is called on each of them.
 */
using System.ComponentModel;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary.FramesTransfer;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs T1-T6: frames from the wire, decorated, stored in pages and shown.
    public class FramesTests
    {
        private static FrameCanData Frame(int header, FrameSources source, uint? stamp, params byte[] data)
        {
            // BitConverter gives the int in the machine's byte order, low byte first on
            // little-endian machines. Standard ids up to 0x7FF keep 2 bytes and larger ids keep 4:
            // 0x7E8 gives E8 07, and 0x18DAF110 gives 10 F1 DA 18.
            byte[] bytes = BitConverter.GetBytes(header).Take(header > 0x7FF ? 4 : 2).ToArray();
            return new FrameCanData(bytes, data, source) { TimeStamp = stamp };
        }

        [Fact]
        public void EveryKindOfFrameComesBackFromTheWireInUnevenChunks()
        {
            var sent = new List<FrameCanData>
            {
                Frame(0x7E8, FrameSources.In, null),
                Frame(0x123, FrameSources.Out, null, 1, 2, 3),
                Frame(0x18DAF110, FrameSources.In, 123456, 1, 2, 3, 4, 5, 6, 7, 8),
                new FrameCanData(new byte[] { 0x10, 0x02 }, new byte[0], FrameSources.Out, remote: true),
                Frame(0x1FFFFFFF, FrameSources.Out, uint.MaxValue, 0xA5)
            };
            // The leading 0x00 0x13 and the 0x42 after each frame are bytes outside any frame.
            // Because the received count must equal the sent count, the parser has to pass over
            // them without producing frames.
            var bytes = new List<byte> { 0x00, 0x13 };
            foreach (var frame in sent)
                bytes.AddRange(frame.DataToBeSent.Concat(new byte[] { 0x42 }));
            var parser = new FrameParser<FrameLLC>(new CanFrameFactory());
            var received = new List<FrameLLC>();
            parser.FramesReceived += (s, e) => received.AddRange(e.Frames);

            // Chunk sizes run 1, 3, 5, 7, 2, 4, 6, 8, 3, 5 and so on, since size % 7 + 2 maps 1→3,
            // 7→2 and 8→3. Frame boundaries therefore fall at many different points inside a
            // chunk.
            for (int i = 0, size = 1; i < bytes.Count; i += size, size = size % 7 + 2)
                parser.GetBytes(this, new BytesTransferedEventArgs(bytes.Skip(i).Take(size).ToArray()));

            Assert.Equal(sent.Count, received.Count);
            // Zip pairs frames by position, so this also checks that the parser keeps the order of
            // arrival.
            foreach (var (expected, actual) in sent.Zip(received.Cast<FrameCanData>()))
            {
                Assert.Equal(expected.Header, actual.Header);
                Assert.Equal(expected.Data, actual.Data);
                Assert.Equal(expected.Remote, actual.Remote);
                Assert.Equal(expected.FrameSource, actual.FrameSource);
                Assert.Equal(expected.TimeStamp, actual.TimeStamp);
            }
        }

        /// <summary>
        /// Modules are added in the order listed. The later ones are built with the key names
        /// earlier ones write ("T", "DTSH"). The cast to IClearable throws if a module does not
        /// implement it.
        /// </summary>
        private static FrameCanDataDecoratingManagement BasicModelDecorators(List<IClearable> clearables)
        {
            var manager = new FrameCanDataDecoratingManagement();
            var modules = new IFrameCanDataDecoratingModule[]
            {
                new FrameTimeDecoratingModule("T"),
                new DifferenceTimeDecoratingModule("T", "DT"),
                new DifferenceTimeFromPreviousFrameWithTheSameHeaderAndHeaderNumberDecoratorModule("T", "DTSH", "FN"),
                new MaxAdnMinDifferenceTimeWithTheSameHeaderDecoratorModule("DTSH", "MaxDTSH", "MinDTSH"),
                new FrameIDDecoratingModule("ID")
            };
            foreach (var module in modules)
            {
                manager.AddDecoratingModules(module);
                clearables.Add((IClearable)module);
            }
            return manager;
        }

        private static List<FrameCanDataDecorator> Decorate(FrameCanDataDecoratingManagement manager, params FrameLLC[] frames)
        {
            var result = new List<FrameCanDataDecorator>();
            // The handler is added on every call and never removed. Lists returned by earlier
            // calls on the same manager therefore keep growing, and the tests only index the list
            // returned by the current call. The result is read right after GetFrames, so the event
            // must be raised synchronously.
            manager.FramesReceived += (s, e) => result.AddRange(e.Frames.Cast<FrameCanDataDecorator>());
            manager.GetFrames(null, new FrameReceivedEventArgs<FrameLLC>(frames));
            return result;
        }

        private static object[] Values(FrameCanDataDecorator frame, params string[] keys)
        {
            // A key a module did not write yields null, which is what the expected arrays use for
            // absent values.
            return keys.Select(k => frame.AdditionalProperties.TryGetValue(k, out object v) ? v : null).ToArray();
        }

        [Fact]
        public void DecoratingModulesWriteTimesCountsAndIdsAndClearRestartsThem()
        {
            var clearables = new List<IClearable>();
            var manager = BasicModelDecorators(clearables);
            FrameLLC[] Batch() => new FrameLLC[]
            {
                Frame(0x100, FrameSources.In, 1000), Frame(0x200, FrameSources.In, 1010),
                Frame(0x100, FrameSources.In, 1030), Frame(0x100, FrameSources.In, 1080)
            };
            string[] keys = { "T", "DT", "DTSH", "FN", "MaxDTSH", "MinDTSH", "ID" };

            var frames = Decorate(manager, Batch());

            // With stamps 1000, 1010, 1030, 1080: T is relative to the first frame (0, 10, 30,
            // 80). DT is the gap to the previous frame (10, 20, 50). DTSH only appears for a
            // repeated 0x100 header (30, then 50). FN counts frames per header (1, 1, 2, 3).
            // Max/Min of DTSH are 50/30 after the fourth frame, and ID counts from 0.
            Assert.Equal(new object[] { 0d, 0d, null, 1L, null, null, 0L }, Values(frames[0], keys));
            Assert.Equal(new object[] { 10d, 10d, null, 1L, null, null, 1L }, Values(frames[1], keys));
            Assert.Equal(new object[] { 30d, 20d, 30d, 2L, 30d, 30d, 2L }, Values(frames[2], keys));
            Assert.Equal(new object[] { 80d, 50d, 50d, 3L, 50d, 30d, 3L }, Values(frames[3], keys));

            // After Clear, the last two frames (0x100 at 1030 and 1080) are decorated as if first:
            // T 0 and 50, FN 1 and 2, ID 0 and 1, and Max/Min from the single gap of 50.
            clearables.ForEach(x => x.Clear());
            var again = Decorate(manager, Batch().Skip(2).ToArray());
            Assert.Equal(new object[] { 0d, 0d, null, 1L, null, null, 0L }, Values(again[0], keys));
            Assert.Equal(new object[] { 50d, 50d, 50d, 2L, 50d, 50d, 1L }, Values(again[1], keys));
        }

        [Fact]
        public void DifferenceByIdStaysTheStoredOneWhenTheDisplayGetsAFilteredReplay()
        {
            var stored = Decorate(BasicModelDecorators(new List<IClearable>()),
                Frame(0x100, FrameSources.In, 0), Frame(0x200, FrameSources.In, 5), Frame(0x100, FrameSources.In, 12));
            var display = new FrameCanDataDecoratingManagement();
            // This display module is built with an "ID" key and writes into the same "DT" key the
            // stored frames already carry.
            display.AddDecoratingModules(new DifferenceTimeDecoratingModule("T", "ID", "DT", 100000));

            Decorate(display, stored.ToArray());
            // The second replay skips the frame with ID 1. A difference from the previous frame in
            // this replay would give stored[2] 12 − 0 = 12. The assertion requires it to stay 12 −
            // 5 = 7.
            Decorate(display, stored[0], stored[2]);

            Assert.Equal(new object[] { 0d, 5d, 7d }, stored.Select(x => x.AdditionalProperties["DT"]).ToArray());
        }
    }
}
