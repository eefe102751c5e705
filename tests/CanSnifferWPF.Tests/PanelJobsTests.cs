/*
 * Drives the terminal panels through a MainViewModel built on a fresh ProgramFixture per test. The
 * tests connect to a simulated sniffer and check which frames reach the terminal rows. Incoming
 * frames go through the basic model's ReceivedFrameParser, and sender and responder rows are built
 * with the panels' own add commands. Sending and receiving run apart from the test thread, so
 * results are polled with WaitFor rather than read at once. Save-and-restart checks write the
 * configuration with XmlSaver and open a second fixture on the same folder.
 */
using System.Diagnostics;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary.FramesTransfer;
using SnifferSimulation;
using Xunit;
using static Calmelia.CanSnifferModel.FrameSources;
using static CanSnifferWPF.ResponderViewModel.TriggerTypes;
using static CanSnifferWPF.Tests.ProgramFixture;

namespace CanSnifferWPF.Tests
{
    // Jobs F1-F2, D1-D5, R1-R2, P1-P2, M1 and MF1 through the terminal panels' view models, against
    // the simulated sniffers (the ATMX965 returns sent frames, the SOLROVEL965 does not).
    public class PanelJobsTests : IDisposable
    {
        /// <summary>
        /// Chosen by tests that count Out rows exactly or must react to incoming traffic without
        /// their own frames coming back.
        /// </summary>
        private const string Solrovel = SimulatedSniffer.SOLROVEL965PortName;
        private readonly ProgramFixture program = new ProgramFixture();
        private readonly MainViewModel vm;

        public PanelJobsTests()
        {
            vm = program.CreateMainViewModel();
        }

        public void Dispose() => program.Dispose();

        /// <summary>
        /// Save must report success. The caller owns the returned fixture and disposes it with
        /// using.
        /// </summary>
        private ProgramFixture SaveAndRestart()
        {
            Assert.True(program.XmlSaver.Save());
            return new ProgramFixture(program.Folder);
        }

        // A frame from the device, as the program's parser gets it.
        private void Receive(string header, string data) => program.BasicModel.ReceivedFrameParser.GetBytes(null, new BytesTransferedEventArgs(
            new FrameCanData(header.StringToByteArrayHeader('l'), data.StringToByteArray(), In).DataToBeSent));

        /// <summary>
        /// Only the first two header bytes are compared as a UInt16, so this finds standard 11-bit
        /// headers such as 0x7E8.
        /// </summary>
        private FrameCanData[] Shown(FrameSources source, int header) =>
            TerminalTests.Rows(vm).Where(f => f.FrameSource == source && BitConverter.ToUInt16(f.Header, 0) == header).ToArray();

        private StandardSendRunner AddSender(string header, params byte[] data) => AddRow(header, data).StandardSendRunner;

        /// <summary>
        /// Each row is made with AddCommand and taken as the last item in the collection. Bytes are
        /// added one at a time with AddByteCommand, and then the new last byte gets its value.
        /// </summary>
        private SendRunnerViewModel AddRow(string header, params byte[] data)
        {
            vm.SendersWithParametersViewModel.AddCommand.Execute(null);
            var row = (SendRunnerViewModel)vm.SendersWithParametersViewModel.Collection.Last();
            (row.Header, row.BytesSeparated) = (header, true);
            foreach (byte b in data)
            {
                row.AddByteCommand.Execute(null);
                row.ByteValues.Last().Value = b;
            }
            return row;
        }

        // A group made with the tree's commands: a transmit parameter per binary header, sending its value as one byte.
        private Composite TransmitGroup(params string[] headers)
        {
            // AddComposite and AddTransmitParameter each leave the new item in SelectedItem, which
            // is how the group and each leaf are picked up.
            var commands = new ParameterCommandsViewModel();
            commands.AddComposite.Execute(program.ParametersModel.MainComponent);
            var group = (Composite)commands.SelectedItem;
            foreach (string header in headers)
            {
                commands.AddTransmitParameter.Execute(group);
                var item = ((LeafWithParameter)commands.SelectedItem).Parameter.FormulaInputItem;
                (item.Header, item.Data) = (header, "%%%%%%%%");
                // The output variable covers bits 0 to 7, the single byte given by the eight '%'
                // of the data. For a header such as "11111100000b", which is 0x7E0, the value is
                // sent as that byte.
                var output = item.UserVariablesConfig.Single(v => v.Mode == UserVariableConfig.VariableModes.Output);
                (output.StartBit, output.EndBit) = (0, 7);
            }
            return group;
        }

        [Fact]
        public void F1_UsedFiltersChooseTheFramesShown()
        {
            var filters = vm.FiltersViewModel;
            // Five lines of filter text yield four filters, three of them used. Lines starting
            // with ';' and the malformed "7G8" are what the parsing has to sort out.
            filters.Text = "123;traffic\n7E?\n;7DF\n; not a filter\n7G8";
            filters.SoftwareFilters.FilterType = SoftwareFilterType.Allow;
            Assert.Equal((4, 3), (filters.SoftwareFilters.Filters.Count(), filters.UsedSoftwareFiltersCounter.Counter));
            filters.AddCommand.Execute(null);
            filters.DeleteCommand.Execute("7E?");
            Assert.Equal(5, filters.SoftwareFilters.Filters.Count());

            program.Connect(vm.CommunicationViewModel);
            AddSender("7DF", 1).Send();
            AddSender("7E8", 2).Send();
            // With the Allow type, the sent 7E8 and the device's 123 traffic must be shown while
            // the 7DF sent first must not.
            Assert.True(WaitFor(() => Shown(Out, 0x7E8).Length == 1 && Shown(In, 0x123).Length >= 2));
            Assert.Empty(Shown(Out, 0x7DF));
        }

        [Fact]
        public void F2_FiltersSavedAsTextLoadBack()
        {
            var filters = vm.FiltersViewModel;
            filters.AddCommand.Execute(null);
            filters.AddCommand.Execute(null);
            var list = filters.SoftwareFilters.Filters.ToList();
            (list[0].Header, list[0].Data, list[0].Comment, list[0].IsUsed, list[1].Header) = ("7E8", "04 41 %", "rpm", true, "l18DAF110");
            string file = Path.Combine(program.Folder, "filters.txt");

            // SaveToFileCommand and LoadFromFileCommand after their file dialogs.
            filters.UpdateConsole(null);
            File.WriteAllText(file, filters.Text);
            filters.Text = string.Empty;
            filters.Text = File.ReadAllText(file);

            // The second filter, with only a long header set, comes back with empty data and
            // comment and not used.
            Assert.Equal(new[] { ("7E8", "04 41 %", "rpm", true), ("l18DAF110", "", "", false) },
                filters.SoftwareFilters.Filters.Select(f => (f.Header, f.Data, f.Comment, f.IsUsed)));
        }

        [Fact]
        public void D1_ComposedSendersAreSavedAndReadBack()
        {
            var obd = AddRow("7DF", 2, 1, 0x0C);
            (obd.StandardSendRunner.Comment, obd.StandardSendRunner.Loop, obd.StandardSendRunner.TimeInterval) = ("rpm", true, 250);
            var extended = AddRow("18DAF110", 3);
            // An eight-digit header makes the row long, and that choice is then locked. A
            // three-digit one stays short.
            Assert.Equal((false, true, false), (obd.LongHeader, extended.LongHeader, extended.LongHeaderChangeEnabled));
            (extended.BytesSeparated, extended.NumberNotation) = (false, NumberNotations.Decimal);
            // Turning separation off is refused for this row, so BytesSeparated reads true again.
            Assert.True(extended.BytesSeparated);

            using var again = SaveAndRestart();
            // After the restart, the long header carries its "l" prefix and data is stored as
            // spaced hex bytes. The second row shows the defaults: no comment, no loop and a 100
            // ms interval.
            Assert.Equal(new[] { ("7DF", "02 01 0C", "rpm", true, 250u), ("l18DAF110", "03", "", false, 100u) }, again.MainModel.SendersList.Collection
                .Cast<StandardSendRunner>().Select(x => (x.Header, x.Data, x.Comment, x.Loop, x.TimeInterval)));
        }

        [Fact]
        public void D2_FrameSentOnceComesBackFromTheDevice()
        {
            var row = AddRow("7DF", 2, 1, 0x0C);
            // Sending is disabled until a port is connected.
            Assert.False(row.SendCommand.CanExecute(null));
            program.Connect(vm.CommunicationViewModel);
            row.SendCommand.Execute(null);

            // The default simulated device is also sending 0x123 frames. Two of them show that
            // traffic flows, while the sent 7DF must appear exactly once.
            Assert.True(WaitFor(() => Shown(Out, 0x7DF).Any() && Shown(In, 0x123).Length >= 2));
            Assert.Equal(new byte[] { 2, 1, 0x0C }, Assert.Single(Shown(Out, 0x7DF)).Data);
            Assert.Equal(1, row.StandardSendRunner.SendingNumber);
        }

        [Fact]
        public void D3_LoopSendersRunAtTheirIntervalUntilStopped()
        {
            var senders = vm.SendersWithParametersViewModel;
            var loop = AddSender("7E0", 1);
            (loop.Loop, loop.TimeInterval) = (true, 20);
            AddSender("7E1", 2);
            Assert.False(senders.StartAllCommand.CanExecute(null));
            program.Connect(vm.CommunicationViewModel, Solrovel);

            var clock = Stopwatch.StartNew();
            senders.StartAllCommand.Execute(null);
            Assert.True(WaitFor(() => loop.SendingNumber >= 6));
            // Six sends at 20 ms take at least five intervals, 100 ms, if the first goes out at
            // once. The bound of 95 allows timer slack, and 1000 catches a stalled loop.
            Assert.InRange(clock.ElapsedMilliseconds, 95, 1000);
            senders.StopAllCommand.Execute(null);
            int sent = loop.SendingNumber;
            // Sixty milliseconds is three intervals, enough for any further send to show in
            // SendingNumber after StopAll.
            Thread.Sleep(60);
            Assert.Equal(sent, loop.SendingNumber);
            // Every loop send must appear as exactly one Out row.
            Assert.True(WaitFor(() => Shown(Out, 0x7E0).Length == sent));
            Assert.Empty(Shown(Out, 0x7E1));
        }

        [Fact]
        public void D4_LoopSendersAreMadeFromTheTransmitParametersOfAGroup()
        {
            var group = TransmitGroup("11111100000b", "11111100001b");
            // An empty group is added so the next assertion shows Groups leaves out groups with no
            // transmit parameters.
            TransmitGroup();
            var senders = vm.SendersWithParametersViewModel;
            Assert.Equal(new[] { group }, senders.Groups);
            Assert.False(senders.AddFromGroupCommand.CanExecute(null));

            // AddFromGroupCommand after its question, answered Yes (add).
            foreach (var leaf in group.GetAllLeafNodes<LeafWithParameter>().Where(x => x.Parameter.Type == ParameterTypes.Transmit))
                program.MainModel.SendersList.Add(ParameterToSenderRunnerConverter.ConvertFromParameter(leaf.Parameter, program.BasicModel.FrameLLCSender));

            // Header "11111100000b" is 0x7E0 and gives "07E0", and "11111100001b" gives "07E1".
            // The output value 0 gives data "00". Each sender loops at 100 ms.
            Assert.Equal(new[] { ("07E0", "00", true, 100u), ("07E1", "00", true, 100u) }, program.MainModel.SendersList.Collection
                .OfType<StandardSendRunner>().Select(x => (x.Header, x.Data, x.Loop, x.TimeInterval)));

            // A parameter read without its formula item, and a sender turned into a parameter and back.
            var idle = ParameterToSenderRunnerConverter.ConvertFromParameter(new Parameter(ParameterTypes.Transmit) { Name = "Idle" }, program.BasicModel.FrameLLCSender);
            // A parameter with no formula item still converts, taking its name as the comment.
            Assert.Equal(("Idle", false), (idle.Comment, idle.Remote));
            var parameter = ParameterToSenderRunnerConverter.ConvertFromSendRunner(AddSender("7DF", 2, 1, 0x0C));
            var again = ParameterToSenderRunnerConverter.ConvertFromParameter(parameter, program.BasicModel.FrameLLCSender);
            // Header 0x7DF becomes the 16-bit binary "0000011111011111" and comes back as "07DF",
            // with the data "02010C" without spaces.
            Assert.Equal(("0000011111011111", "07DF", "02010C"), (parameter.FormulaInputItem.Header, again.Header, again.Data));
        }

        [Fact]
        public void D5_TransmitParameterIsSentWithTheValueTyped()
        {
            var group = TransmitGroup("11111100000b");
            var senders = vm.SendersWithParametersViewModel;
            var fast = AddSender("7DF", 1);
            (fast.Loop, fast.IsRunning) = (true, true);
            senders.Mode = SendersSettings.SendersMode.Parameters;
            // Switching to Parameters mode stops running standard senders.
            Assert.False(fast.IsRunning);
            vm.CurrentParameterGroupManagerViewModel.CurrentParameterGroupManager.ChosenComposite = group;

            // Choosing the group fills the collection with one ParameterSenderViewModel per
            // transmit parameter, here exactly one.
            var row = Assert.IsType<ParameterSenderViewModel>(Assert.Single(senders.Collection));
            Assert.Equal(("N", "n"), (row.FormulaName, row.FormulaForm));
            Assert.False(row.SendCommand.CanExecute(null));
            program.Connect(vm.CommunicationViewModel);
            row.ParameterSender.CurrentValue = 5;
            row.SendCommand.Execute(null);
            Assert.True(WaitFor(() => Shown(Out, 0x7E0).Any()));
            // The typed value 5 lands in bits 0 to 7, giving the single data byte 5 on header
            // 0x7E0.
            Assert.Equal(new byte[] { 5 }, Shown(Out, 0x7E0).Single().Data);
        }

        private Responder AddResponder(ResponderViewModel.TriggerTypes trigger, string receiveHeader, string receiveData, string sendHeader, string sendData)
        {
            vm.RespondersViewModel.AddCommand.Execute(null);
            // Like AddRow, the new responder is taken as the last row of the collection.
            var row = (ResponderViewModel)vm.RespondersViewModel.Collection.Last();
            row.TriggerType = trigger;
            var r = row.ResponseRunner;
            (r.ReceiveHeader, r.ReceiveData, r.SendHeader, r.SendData) = (receiveHeader, receiveData, sendHeader, sendData);
            return r;
        }

        [Fact]
        public void R1_RespondersAreSavedWithTheirTriggers()
        {
            var rows = new[] { AddResponder(HeaderAndData, "7DF", "02 01 0C", "7E8", "04 41 0C 1A F8"), AddResponder(HeaderAndRemote, "123", "", "l18DAF110", "") };

            using var again = SaveAndRestart();
            // Triggers are read back through a new MainViewModel, so they are checked as the panel
            // rebuilds them from the saved responders.
            var read = again.CreateMainViewModel().RespondersViewModel.Collection.Cast<ResponderViewModel>().ToList();
            Assert.Equal(new[] { HeaderAndData, HeaderAndRemote }, read.Select(x => x.TriggerType));
            Func<Responder, object> texts = x => (x.ReceiveHeader, x.ReceiveData, x.SendHeader, x.SendData);
            Assert.Equal(rows.Select(texts), read.Select(x => texts(x.ResponseRunner)));
        }

        [Fact]
        public void R2_RunningRespondersAnswerTheTraffic()
        {
            var responders = vm.RespondersViewModel;
            var rows = new[] { AddResponder(OnlyHeader, "123", "", "7E8", "01"), AddResponder(HeaderAndData, "123", "00 00 00 00", "7E9", "02") };
            program.Connect(vm.CommunicationViewModel, Solrovel);

            responders.StartAllCommand.Execute(null);
            // The counter counts running responders and must drop to 0 after StopAll.
            Assert.Equal(2, responders.SendActiveModuleCounter.Counter);
            Assert.True(WaitFor(() => Shown(Out, 0x7E8).Length >= 2));
            responders.StopAllCommand.Execute(null);
            Assert.Equal(0, responders.SendActiveModuleCounter.Counter);
            // Every answer counted by the OnlyHeader responder must appear once as an Out 7E8 row.
            Assert.True(WaitFor(() => Shown(Out, 0x7E8).Length == rows[0].SendingNumber));
            // The HeaderAndData responder also needs data 00 00 00 00, and the simulator's 123
            // frames must never set it off.
            Assert.Equal(0, rows[1].SendingNumber);
        }

        [Fact]
        public void R3_ResponderReplacedInTheListIsLetGoAndTheNewOneCounted()
        {
            var old = AddResponder(OnlyHeader, "123", "", "7E8", "01");
            old.IsRunning = true;
            // The flag is cleared so that only the replacement below can set it again.
            program.Tracker.UnsavedChanges = false;
            var replacement = new Responder(program.BasicModel.FrameLLCSender);

            // Replacing an item in RespondersList must mark the configuration changed and stop the
            // old responder. Only the new one is counted afterwards, giving 1 and not 2.
            program.MainModel.RespondersList[0] = replacement;
            Assert.True(program.Tracker.UnsavedChanges);
            Assert.False(old.IsRunning);
            replacement.IsRunning = true;
            Assert.Equal(1, vm.RespondersViewModel.SendActiveModuleCounter.Counter);
        }

        [Fact]
        public void P1_ScriptIsSavedAndLoadedButNotWhileRunning()
        {
            var script = vm.ScriptViewModel;
            string file = Path.Combine(program.Folder, "script.txt");
            script.Text = "> 0 7DF 02 01 0C p10\r\n< 0 7FF\r\n";
            File.WriteAllText(file, script.Text); // SaveScriptCommand and LoadScriptCommand after their dialogs
            script.Text = string.Empty;
            script.Text = File.ReadAllText(file);
            Assert.True(script.LoadScriptCommand.CanExecute(null));

            program.Connect(vm.CommunicationViewModel);
            script.StartScriptCommand.Execute(null);
            // Loading is refused while the script runs.
            Assert.False(script.LoadScriptCommand.CanExecute(null));
            // The second StartScriptCommand is issued while the script is still running. The test
            // then waits until loading is allowed again.
            script.StartScriptCommand.Execute(null);
            Assert.True(WaitFor(() => script.LoadScriptCommand.CanExecute(null)));
        }

        [Fact]
        public void P2_ScriptSendsWaitsForTheTrafficAndEnds()
        {
            var script = vm.ScriptViewModel;
            script.Text = "> 0 7DF 02 01 0C\r\n// the answer\r\n< 0 7E8 04 41 0C\r\n> 0:00:00.020 7DF 02 01 0D\r\n";
            // Starting needs a connected port.
            Assert.False(script.StartScriptCommand.CanExecute(null));
            program.Connect(vm.CommunicationViewModel);

            script.StartScriptCommand.Execute(null);
            // A '#' in the error marker text would flag a script line that failed to parse.
            Assert.DoesNotContain("#", script.ScriptErrorMarker.Text);
            Assert.True(WaitFor(() => Shown(Out, 0x7DF).Length == 1));
            // The "<" line waits for header 7E8 with data 04 41 0C. Frames differing in data or
            // header must not release it, so after 60 ms there is still one 7DF.
            Receive("7E8", "04 41 0D");  // other data, other header: still waiting
            Receive("7E0", "04 41 0C");
            Thread.Sleep(60);
            Assert.Single(Shown(Out, 0x7DF));
            Receive("7E8", "04 41 0C");
            // The matching frame releases the script, which then sends 7DF 02 01 0D after its 20
            // ms step and returns to CommandStates.None.
            Assert.True(WaitFor(() => script.ScriptRunner.State == CommandStates.None && Shown(Out, 0x7DF).Length == 2));
            Assert.Equal(new byte[] { 0x0C, 0x0D }, Shown(Out, 0x7DF).Select(f => f.Data[2]));
        }

        [Fact]
        public void M1_FormulasComputeFromTheTrafficWhileUsed()
        {
            var formulas = vm.FormulaManagerViewModel;
            // The first formula reads the fourth byte of 123 frames as n and doubles it. The
            // second has no traffic on 7E8, and "n*" does not parse.
            foreach (var (header, data, formula) in new[] { ("123", "%% %% %% nn", "n*2"), ("7E8", "", "1+1"), ("123", "", "n*") })
            {
                formulas.AddCommand.Execute(null);
                var item = formulas.FormulaManager.FormulaItems.Last().FormulaInputItem;
                (item.Header, item.Data, item.Formula) = (header, data, formula);
            }
            var values = formulas.FormulaManager.FormulaItems.Select(x => x.FormulaValueItem).ToList();
            formulas.CheckAllCommand.Execute(null);
            // CheckAll activates all three, the unparsable one included.
            Assert.Equal(3, formulas.ActiveFormulaModuleCounter.Counter);
            program.Connect(vm.CommunicationViewModel);

            // The first value must equal twice byte 3 of the latest 123 frame shown.
            Assert.True(WaitFor(() => Shown(In, 0x123).Length >= 2 && Equals(values[0].Value, 2.0 * Shown(In, 0x123).Last().Data[3])));
            // Neither a formula without matching traffic nor one that fails to parse gets a value.
            Assert.All(values.Skip(1), x => Assert.Null(x.Value));
            formulas.UncheckAllCommand.Execute(null);
            Assert.Equal(0, formulas.ActiveFormulaModuleCounter.Counter);
        }

        [Fact]
        public void MF1_FirstFramesAreAnsweredWithFlowControl()
        {
            var settings = vm.MultiFrameSettings;
            (settings.Enabled, settings.Header, settings.ResponseHeader) = (true, "7E8", "7E0");
            program.Connect(vm.CommunicationViewModel, Solrovel);
            var answers = new List<FrameCanData>();
            // PreviewFramesSent catches every frame the program sends, so any extra answer would
            // show in the list.
            program.BasicModel.FrameLLCSender.PreviewFramesSent += (s, e) => answers.AddRange(e.Frames.Cast<FrameCanData>());

            // A 0x02 first byte is an ISO 15765-2 single frame and needs no answer. The next frame
            // starts with 0x10, a first frame, but on header 7E9 it is not the configured header.
            Receive("7E8", "02 41 0C");
            Receive("7E9", "10 14 49 02 01 31 32 33");
            // Only this frame is answered: a 0x10 first frame on 7E8 while enabled. The one after
            // it comes once multi-frame handling is off.
            Receive("7E8", "10 14 49 02 01 31 32 33");
            settings.Enabled = false;
            Receive("7E8", "10 14 49 02 01 31 32 33");
            var answer = Assert.Single(answers);
            // The answer goes to the response header 0x7E0 with 0x30, the flow-control byte.
            Assert.Equal((0x7E0, 0x30), (BitConverter.ToUInt16(answer.Header, 0), answer.Data[0]));
        }
    }
}
