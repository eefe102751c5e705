/*
 * Tests senders, responders and the device script slots, mostly with a RecordingSender and a frame
 * parser fed by the Receive helper; one test runs the full ProgramFixture against the simulated
 * device. RecordingSender stores every frame with its time under a lock and hands out copies.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary.FramesTransfer;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Rules of cyclic sending, responders, multi-frame answers and the device script slots.
    public class SendersTests
    {
        /// <summary>
        /// Builds an incoming CAN frame from hex text, marked as coming in and optionally as a
        /// remote frame.
        /// </summary>
        internal static FrameCanData In(string header, string data, bool remote = false) =>
            new FrameCanData(header.StringToByteArrayHeader('l'), data.StringToByteArray(), FrameSources.In, remote);

        /// <summary>
        /// The frames' bytes are joined into one transfer event, so the parser sees them as a
        /// single burst of received data.
        /// </summary>
        internal static void Receive(FrameParser<FrameLLC> parser, params FrameLLC[] frames) =>
            parser.GetBytes(null, new BytesTransferedEventArgs(frames.SelectMany(x => x.DataToBeSent).ToArray()));

        /// <summary>
        /// Each row gives a trigger type, a frame that fires it and a frame that must not.
        /// </summary>
        [Theory]
        [InlineData(ResponderViewModel.TriggerTypes.OnlyHeader, "7DF", "01", false, "7E0", "02 01 0C", false)]
        [InlineData(ResponderViewModel.TriggerTypes.OnlyData, "123", "02 01 0C", false, "7DF", "02 01 0D", false)]
        [InlineData(ResponderViewModel.TriggerTypes.OnlyRemote, "123", "", true, "7DF", "02 01 0C", false)]
        [InlineData(ResponderViewModel.TriggerTypes.HeaderAndRemote, "7DF", "", true, "7DF", "", false)]
        [InlineData(ResponderViewModel.TriggerTypes.HeaderAndData, "7DF", "02 01 0C", false, "7DF", "02 01 0D", false)]
        public void ResponderAnswersItsTriggerOnlyWhileRunning(ResponderViewModel.TriggerTypes trigger,
            string header, string data, bool remote, string otherHeader, string otherData, bool otherRemote)
        {
            var sender = new RecordingSender();
            var parser = new FrameParser<FrameLLC>(new CanFrameFactory());
            var list = new ExtendableList(new DisposingListExtension(), new FrameGetableExtension<FrameLLC>(parser));
            var responder = new Responder(sender) { ReceiveHeader = "7DF", ReceiveData = "02 01 0C", SendHeader = "7E8", SendData = "04 41 0C 1A F8" };
            // The view model is not kept; it is created only to set the responder's TriggerType.
            new ResponderViewModel(responder) { TriggerType = trigger };
            list.Add(responder);

            // A responder that is not running ignores even a matching frame.
            Receive(parser, In(header, data, remote));
            Assert.Empty(sender.Frames);

            responder.IsRunning = true;
            // The non-matching frame comes first, so a single answer shows that only the matching
            // frame was answered.
            Receive(parser, In(otherHeader, otherData, otherRemote), In(header, data, remote));
            var answer = Assert.IsType<FrameCanData>(Assert.Single(sender.Frames));
            // SendHeader "7E8" goes out as bytes E8 07, low byte first.
            Assert.Equal(new byte[] { 0xE8, 0x07 }, answer.Header);
            Assert.Equal(new byte[] { 0x04, 0x41, 0x0C, 0x1A, 0xF8 }, answer.Data);
            Assert.Equal(1, responder.SendingNumber);
        }

        [Fact]
        public void SendCommandsAreUnavailableWithoutASender()
        {
            // With a null sender, none of the start, stop or send commands may be executable.
            var senders = new SendersViewModel(new ExtendableList(), null);
            var row = new SendRunnerViewModel(new StandardSendRunner(null), null);
            var parameter = new Parameter(ParameterTypes.Transmit) { FormulaInputItem = new Calmelia.CanSnifferFormula.FormulaInputItem() };
            var parameterRow = new ParameterSenderViewModel(new ParameterSender(parameter, null));

            Assert.False(senders.StartAllCommand.CanExecute(null) || senders.StopAllCommand.CanExecute(null));
            Assert.False(row.SendCommand.CanExecute(null) || parameterRow.SendCommand.CanExecute(null));
        }

        [Fact]
        public void ChangedDeviceSlotIsFoundByTheCheckerAndSentAgain()
        {
            using var program = new ProgramFixture();
            var vm = program.CreateMainViewModel();
            program.Connect(vm.CommunicationViewModel);
            var sender = program.BasicModel.FrameLLCSender;
            var idle = new StandardSendRunner(sender) { Header = "100", Data = "01" };
            var running = new StandardSendRunner(sender) { Header = "200", Data = "02", TimeInterval = 50, Loop = true };
            program.MainModel.SendersList.Add(idle);
            program.MainModel.SendersList.Add(running);
            running.IsRunning = true;
            // The idle runner is expected in slot 0 and the looping one in slot 1, the slots the
            // device reports are checked against below.
            Assert.Equal((0, 1), (idle.ScriptNumber, running.ScriptNumber));

            // Joined as MainModel joins its checker, asking every 30 ms instead of every 10 s.
            var requester = new SnifferSendingScriptRequester(sender, ConstValues.MaxValidSenders, 3000);
            // The requester reads the device's answers from the frames the program receives.
            program.BasicModel.ReceivedFrameParser.FramesReceived += requester.GetFrames;
            var checker = new SnifferScriptChecker(requester, program.MainModel.SendersList, new SnifferScriptConsistencyValidator(sender), 30);
            var reports = new ConcurrentQueue<FrameScriptSlot[]>();
            // Each report is queued as an array of slots, indexed so that r[1] is slot 1.
            requester.ConfigurationReceived += (s, e) => reports.Enqueue(e.FrameList.Cast<FrameScriptSlot>().ToArray());

            // Another program changes slot 1 and switches on slot 5 of the device.
            sender.Send(new FrameScriptSlot { SlotNumber = 1, Enabled = true, Interval = 1000, Frame = In("200", "02") });
            sender.Send(new FrameScriptSlot { SlotNumber = 5, Enabled = true, Frame = In("300", "03") });
            checker.Script = true;
            try
            {
                // The first wait proves that the requester sees the foreign state: slot 1 at 1000
                // and slot 5 switched on.
                Assert.True(ProgramFixture.WaitFor(() => reports.Any(r => r[1].Interval == 1000 && r[5].Enabled)));
                // The last report must then match the list again: slot 1 enabled at the runner's
                // 50 ms with header "200" (bytes 00 02, so Header[1] is 2), slot 5 off, and slot 0
                // off because the idle runner is not running.
                Assert.True(ProgramFixture.WaitFor(() => reports.LastOrDefault() is { } r
                    && r[1].Enabled && r[1].Interval == 50 && r[1].Frame.Header[1] == 2 && !r[5].Enabled && !r[0].Enabled));
            }
            finally
            {
                // Checking is switched off even when an assertion fails, so no requests run on
                // while the fixture is disposed.
                checker.Script = false;
            }
        }
    }

    /// <summary>
    /// Records sent frames.
    /// </summary>
    internal class RecordingSender : IFrameLLCSender
    {
        /// <summary>
        /// Senders may call Send from timer threads, so the list and the times are changed and
        /// copied only under this lock.
        /// </summary>
        private readonly object synchObject = new object();
        private readonly List<FrameLLC> frames = new List<FrameLLC>();
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private readonly List<long> times = new List<long>();

        /// <summary>
        /// Returns a copy, so a test can read it while frames keep arriving.
        /// </summary>
        public List<FrameLLC> Frames { get { lock (synchObject) return frames.ToList(); } }

        public List<long> Times { get { lock (synchObject) return times.ToList(); } }

        /// <summary>
        /// Milliseconds since the sender was created; Times holds the same clock at each Send.
        /// </summary>
        public long Now => stopwatch.ElapsedMilliseconds;

        public bool CanSend => true;

        public bool Send(FrameLLC frame)
        {
            lock (synchObject)
            {
                frames.Add(frame);
                times.Add(stopwatch.ElapsedMilliseconds);
            }
            return true;
        }

        /// <summary>
        /// The recorder raises neither event, so subscriptions are simply ignored.
        /// </summary>
        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> PreviewFramesSent { add { } remove { } }
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
    }

    internal class TickSource : ITimeManagable
    {
        public event EventHandler<TimeEventArgs> Elapsed;

        /// <summary>
        /// Raises Elapsed once for each millisecond from from up to but not including to: Tick(0,
        /// 3) gives 0, 1 and 2, and Tick(5, 5) raises nothing.
        /// </summary>
        public void Tick(long from, long to)
        {
            for (long time = from; time < to; time++)
                Elapsed?.Invoke(this, new TimeEventArgs(time));
        }
    }
}
