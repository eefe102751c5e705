using System.Collections.Concurrent;
using System.Diagnostics;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary.FramesTransfer;
using SnifferSimulation;
using Xunit;
using static Calmelia.CanSnifferModel.FrameSources;

namespace CanSnifferWPF.Tests
{
    // Jobs F1-F2, D1-D5, R1-R2, P1-P2, M1 and MF1 through the terminal panels' view models, against
    // the simulated sniffers (ATMX965 returns sent frames, SOLROVEL965 does not).
    public class PanelJobsTests : IDisposable
    {
        private readonly ProgramFixture program = new ProgramFixture();
        private readonly MainViewModel vm;
        private readonly ConcurrentQueue<FrameCanData> shown = new ConcurrentQueue<FrameCanData>();

        public PanelJobsTests()
        {
            vm = program.CreateMainViewModel();
            program.MainModel.ChainLastObject.FramesReceived += (s, e) => { foreach (var f in e.Frames.OfType<FrameCanData>()) shown.Enqueue(f); };
        }

        public void Dispose() => program.Dispose();

        /// <summary>
        /// As the connect button does: a scanned device chosen, then the connect command.
        /// </summary>
        internal static void Connect(ProgramFixture program, MainViewModel vm, string port = SimulatedSniffer.ATMX965PortName)
        {
            program.BasicModel.DevicesScanner.Scan();
            vm.CommunicationViewModel.SelectedDevice = program.BasicModel.DevicesScanner.COMs.Single(d => d.COMName == port);
            vm.CommunicationViewModel.ConnectCommand.Execute(null);
            Assert.True(program.BasicModel.Communication.IsConnected);
        }

        private void Connect(string port = SimulatedSniffer.ATMX965PortName) => Connect(program, vm, port);

        private FrameCanData[] Shown(FrameSources source, int header) =>
            shown.Where(f => f.FrameSource == source && BitConverter.ToUInt16(f.Header, 0) == header).ToArray();

        private SendRunnerViewModel AddSender(string header, params byte[] data)
        {
            vm.SendersWithParametersViewModel.AddCommand.Execute(null);
            var row = (SendRunnerViewModel)vm.SendersWithParametersViewModel.Collection.Last();
            row.Header = header;
            row.BytesSeparated = true;
            foreach (byte b in data)
            {
                row.AddByteCommand.Execute(null);
                row.ByteValues.Last().Value = b;
            }
            return row;
        }

        /// <summary>
        /// A group made with the parameter tree's commands, one transmit parameter per binary header,
        /// each sending its value as one data byte.
        /// </summary>
        private Composite TransmitGroup(params string[] headers)
        {
            var commands = new ParameterCommandsViewModel();
            commands.AddComposite.Execute(program.ParametersModel.MainComponent);
            var group = (Composite)commands.SelectedItem;
            foreach (string header in headers)
            {
                commands.AddTransmitParameter.Execute(group);
                var item = ((LeafWithParameter)commands.SelectedItem).Parameter.FormulaInputItem;
                item.Header = header;
                item.Data = "%%%%%%%%";
                var output = item.UserVariablesConfig.Single(v => v.Mode == UserVariableConfig.VariableModes.Output);
                output.StartBit = 0;
                output.EndBit = 7;
            }
            return group;
        }

        [Fact]
        public void F1_UsedFiltersChooseTheFramesShown()
        {
            var filters = vm.FiltersViewModel;
            filters.Text = "123;traffic\n7E?\n;7DF\n; not a filter\n7G8";
            Assert.Equal(4, filters.SoftwareFilters.Filters.Count());
            Assert.Equal(3, filters.UsedSoftwareFiltersCounter.Counter);
            filters.SoftwareFilters.FilterType = SoftwareFilterType.Allow;
            filters.AddCommand.Execute(null);
            filters.DeleteCommand.Execute("7E?");
            Assert.Equal(5, filters.SoftwareFilters.Filters.Count());
            Assert.EndsWith(Environment.NewLine + ";", filters.Text);

            Connect();
            AddSender("7DF", 1).SendCommand.Execute(null);
            AddSender("7E8", 2).SendCommand.Execute(null);
            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7E8).Length == 1 && Shown(In, 0x123).Length >= 2));
            Assert.Empty(Shown(Out, 0x7DF));
            Assert.Empty(shown.Where(f => f.FrameSource == In && BitConverter.ToUInt16(f.Header, 0) != 0x123));
        }

        [Fact]
        public void F2_FiltersSavedAsTextLoadBack()
        {
            var filters = vm.FiltersViewModel;
            filters.AddCommand.Execute(null);
            filters.AddCommand.Execute(null);
            var list = filters.SoftwareFilters.Filters.ToList();
            (list[0].Header, list[0].Data, list[0].Comment, list[0].IsUsed) = ("7E8", "04 41 %", "rpm", true);
            list[1].Header = "l18DAF110";
            string file = Path.Combine(program.Folder, "filters.txt");

            // SaveToFileCommand and LoadFromFileCommand after their file dialogs.
            filters.UpdateConsole(null);
            File.WriteAllText(file, filters.Text);
            filters.Text = string.Empty;
            Assert.Empty(filters.SoftwareFilters.Filters);
            filters.Text = File.ReadAllText(file);

            Assert.Equal(new[] { ("7E8", "04 41 %", "rpm", true), ("l18DAF110", "", "", false) },
                filters.SoftwareFilters.Filters.Select(f => (f.Header, f.Data, f.Comment, f.IsUsed)));
        }

        [Fact]
        public void D1_ComposedSendersAreSavedAndReadBack()
        {
            var obd = AddSender("7DF", 2, 1, 0x0C);
            (obd.StandardSendRunner.Comment, obd.StandardSendRunner.Loop, obd.StandardSendRunner.TimeInterval) = ("rpm", true, 250);
            var extended = AddSender("18DAF110", 3);
            Assert.Equal("02 01 0C", obd.StandardSendRunner.Data);
            Assert.True(obd.LongHeaderChangeEnabled);
            Assert.True(extended.LongHeader);
            Assert.False(extended.LongHeaderChangeEnabled);
            extended.BytesSeparated = false;
            extended.NumberNotation = NumberNotations.Decimal;
            Assert.True(extended.BytesSeparated);

            Assert.True(program.XmlSaver.Save());
            using var again = new ProgramFixture(program.Folder);
            var read = again.CreateMainViewModel().SendersWithParametersViewModel.Collection.Cast<SendRunnerViewModel>();
            Assert.Equal(new[] { ("07DF", "02 01 0C", "rpm", true, 250u), ("18DAF110", "03", "", false, 100u) },
                read.Select(x => (x.Header, x.StandardSendRunner.Data, x.StandardSendRunner.Comment, x.StandardSendRunner.Loop, x.StandardSendRunner.TimeInterval)));
        }

        [Fact]
        public void D2_FrameSentOnceComesBackFromTheDevice()
        {
            var row = AddSender("7DF", 2, 1, 0x0C);
            Assert.False(row.SendCommand.CanExecute(null));
            Connect();
            row.SendCommand.Execute(null);

            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7DF).Any() && Shown(In, 0x123).Length >= 2));
            Assert.Equal(new byte[] { 2, 1, 0x0C }, Assert.Single(Shown(Out, 0x7DF)).Data);
            Assert.Equal(1, row.StandardSendRunner.SendingNumber);
        }

        [Fact]
        public void D3_LoopSendersRunAtTheirIntervalUntilStopped()
        {
            var senders = vm.SendersWithParametersViewModel;
            var loop = AddSender("7E0", 1);
            (loop.StandardSendRunner.Loop, loop.StandardSendRunner.TimeInterval) = (true, 20);
            var once = AddSender("7E1", 2);
            Assert.False(senders.StartAllCommand.CanExecute(null));
            Connect(SimulatedSniffer.SOLROVEL965PortName);

            var clock = Stopwatch.StartNew();
            senders.StartAllCommand.Execute(null);
            Assert.False(once.StandardSendRunner.IsRunning);
            Assert.True(ProgramFixture.WaitFor(() => loop.StandardSendRunner.SendingNumber >= 6));
            Assert.InRange(clock.ElapsedMilliseconds, 95, 1000);
            senders.StopAllCommand.Execute(null);
            int sent = loop.StandardSendRunner.SendingNumber;
            Thread.Sleep(60);
            Assert.Equal(sent, loop.StandardSendRunner.SendingNumber);
            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7E0).Length == sent));
            Assert.Empty(Shown(Out, 0x7E1));
        }

        [Fact]
        public void D4_LoopSendersAreMadeFromTheTransmitParametersOfAGroup()
        {
            var group = TransmitGroup("11111100000b", "11111100001b");
            TransmitGroup();
            var senders = vm.SendersWithParametersViewModel;
            Assert.Equal(new[] { group }, senders.Groups);
            Assert.False(senders.AddFromGroupCommand.CanExecute(null));
            Assert.True(senders.AddFromGroupCommand.CanExecute(group));

            // AddFromGroupCommand after its question, answered Yes (add).
            foreach (var leaf in group.GetAllLeafNodes<LeafWithParameter>().Where(x => x.Parameter.Type == ParameterTypes.Transmit))
                program.MainModel.SendersList.Add(ParameterToSenderRunnerConverter.ConvertFromParameter(leaf.Parameter, program.BasicModel.FrameLLCSender));

            var made = program.MainModel.SendersList.Collection.OfType<StandardSendRunner>().ToList();
            Assert.Equal(new[] { ("07E0", "00"), ("07E1", "00") }, made.Select(x => (x.Header, x.Data)));
            Assert.All(made, x => Assert.True(x.Loop && x.TimeInterval == 100 && x.Comment.Length > 0));
        }

        [Fact]
        public void D5_TransmitParameterIsSentWithTheValueTyped()
        {
            var group = TransmitGroup("11111100000b");
            var senders = vm.SendersWithParametersViewModel;
            var fast = AddSender("7DF", 1);
            fast.StandardSendRunner.Loop = true;
            fast.StandardSendRunner.IsRunning = true;
            senders.Mode = SendersSettings.SendersMode.Parameters;
            Assert.False(fast.StandardSendRunner.IsRunning);
            Assert.Contains(group, vm.CurrentParameterGroupManagerViewModel.AvailableParameterGroups);
            vm.CurrentParameterGroupManagerViewModel.CurrentParameterGroupManager.ChosenComposite = group;

            var row = Assert.IsType<ParameterSenderViewModel>(Assert.Single(senders.Collection));
            Assert.Equal(("N", "n"), (row.FormulaName, row.FormulaForm));
            Assert.False(row.SendCommand.CanExecute(null));
            Connect();
            row.ParameterSender.CurrentValue = 5;
            row.SendCommand.Execute(null);

            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7E0).Any()));
            Assert.Equal(new byte[] { 5 }, Shown(Out, 0x7E0).Single().Data);
        }

        private List<ResponderViewModel> Responders(params (string, string, ResponderViewModel.TriggerTypes, string, string)[] rows)
        {
            foreach (var (receiveHeader, receiveData, trigger, sendHeader, sendData) in rows)
            {
                vm.RespondersViewModel.AddCommand.Execute(null);
                var row = (ResponderViewModel)vm.RespondersViewModel.Collection.Last();
                (row.ResponseRunner.ReceiveHeader, row.ResponseRunner.ReceiveData) = (receiveHeader, receiveData);
                (row.TriggerType, row.ResponseRunner.SendHeader, row.ResponseRunner.SendData) = (trigger, sendHeader, sendData);
            }
            return vm.RespondersViewModel.Collection.Cast<ResponderViewModel>().ToList();
        }

        [Fact]
        public void R1_RespondersAreSavedWithTheirTriggers()
        {
            var rows = Responders(("7DF", "02 01 0C", ResponderViewModel.TriggerTypes.HeaderAndData, "7E8", "04 41 0C 1A F8"),
                                  ("123", "", ResponderViewModel.TriggerTypes.HeaderAndRemote, "l18DAF110", ""));

            Assert.True(program.XmlSaver.Save());
            using var again = new ProgramFixture(program.Folder);
            var read = again.CreateMainViewModel().RespondersViewModel.Collection.Cast<ResponderViewModel>();
            Assert.Equal(rows.Select(x => (x.TriggerType, x.ResponseRunner.ReceiveHeader, x.ResponseRunner.ReceiveData, x.ResponseRunner.SendHeader, x.ResponseRunner.SendData)),
                read.Select(x => (x.TriggerType, x.ResponseRunner.ReceiveHeader, x.ResponseRunner.ReceiveData, x.ResponseRunner.SendHeader, x.ResponseRunner.SendData)));
        }

        [Fact]
        public void R2_RunningRespondersAnswerTheTraffic()
        {
            var responders = vm.RespondersViewModel;
            Responders(("123", "", ResponderViewModel.TriggerTypes.OnlyHeader, "7E8", "01"),
                       ("123", "00 00 00 00", ResponderViewModel.TriggerTypes.HeaderAndData, "7E9", "02"));
            Connect(SimulatedSniffer.SOLROVEL965PortName);
            Assert.True(ProgramFixture.WaitFor(() => Shown(In, 0x123).Any()));

            responders.StartAllCommand.Execute(null);
            Assert.Equal(2, responders.SendActiveModuleCounter.Counter);
            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7E8).Length >= 2));
            responders.StopAllCommand.Execute(null);
            Assert.Equal(0, responders.SendActiveModuleCounter.Counter);
            Assert.Empty(Shown(Out, 0x7E9));
            Assert.InRange(Shown(In, 0x123).Length - Shown(Out, 0x7E8).Length, 1, 3);
        }

        [Fact]
        public void P1_ScriptIsSavedAndLoadedAndCannotBeLoadedWhileRunning()
        {
            var script = vm.ScriptViewModel;
            string file = Path.Combine(program.Folder, "script.txt");
            script.Text = "> 0 7DF 02 01 0C p10\r\n< 0 7FF\r\n";

            // SaveScriptCommand and LoadScriptCommand after their file dialogs.
            File.WriteAllText(file, script.Text);
            script.Text = string.Empty;
            script.Text = File.ReadAllText(file);
            Assert.True(script.LoadScriptCommand.CanExecute(null));

            Connect();
            script.StartScriptCommand.Execute(null);
            Assert.False(script.LoadScriptCommand.CanExecute(null));
            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7DF).Length >= 2));
            script.StartScriptCommand.Execute(null);
            Assert.True(ProgramFixture.WaitFor(() => script.LoadScriptCommand.CanExecute(null)));
        }

        [Fact]
        public void P2_ScriptSendsWaitsForTheTrafficAndEnds()
        {
            var script = vm.ScriptViewModel;
            script.Text = "> 0 7DF 02 01 0C\r\n// then the next traffic frame\r\n< 0 123\r\n> 0:00:00.020 7DF 02 01 0D\r\n";
            Assert.False(script.StartScriptCommand.CanExecute(null));
            Connect();

            script.StartScriptCommand.Execute(null);
            Assert.DoesNotContain("#", script.ScriptErrorMarker.Text);
            Assert.True(ProgramFixture.WaitFor(() => script.ScriptRunner.State == CommandStates.None && Shown(Out, 0x7DF).Length == 2));
            Assert.Equal(new byte[] { 0x0C, 0x0D }, Shown(Out, 0x7DF).Select(f => f.Data[2]));
        }

        [Fact]
        public void M1_FormulasComputeFromTheTrafficWhileUsed()
        {
            var formulas = vm.FormulaManagerViewModel;
            for (int i = 0; i < 3; i++)
                formulas.AddCommand.Execute(null);
            var items = formulas.FormulaManager.FormulaItems.ToList();
            (items[0].FormulaInputItem.Header, items[0].FormulaInputItem.Data, items[0].FormulaInputItem.Formula) = ("123", "%% %% %% nn", "n*2");
            (items[1].FormulaInputItem.Header, items[1].FormulaInputItem.Formula) = ("7E8", "1+1");
            (items[2].FormulaInputItem.Header, items[2].FormulaInputItem.Formula) = ("123", "n*");
            formulas.CheckAllCommand.Execute(null);
            Assert.Equal(3, formulas.ActiveFormulaModuleCounter.Counter);
            Connect();

            Assert.True(ProgramFixture.WaitFor(() => Shown(In, 0x123).Length >= 2
                && Equals(items[0].FormulaValueItem.Value, 2.0 * Shown(In, 0x123).Last().Data[3])));
            Assert.Null(items[1].FormulaValueItem.Value);
            Assert.Null(items[2].FormulaValueItem.Value);
            formulas.UncheckAllCommand.Execute(null);
            Assert.Equal(0, formulas.ActiveFormulaModuleCounter.Counter);
        }

        [Fact]
        public void MF1_FirstFramesAreAnsweredWithFlowControl()
        {
            var settings = vm.MultiFrameSettings;
            (settings.Enabled, settings.Header, settings.ResponseHeader) = (true, "7E8", "7E0");
            Connect(SimulatedSniffer.SOLROVEL965PortName);
            void Receive(string header, string data) => program.BasicModel.ReceivedFrameParser.GetBytes(null, new BytesTransferedEventArgs(
                new FrameCanData(header.StringToByteArrayHeader('l'), data.StringToByteArray(), In).DataToBeSent));

            var answers = new List<FrameCanData>();
            program.BasicModel.FrameLLCSender.PreviewFramesSent += (s, e) => answers.AddRange(e.Frames.Cast<FrameCanData>());

            Receive("7E8", "02 41 0C");
            Receive("7E9", "10 14 49 02 01 31 32 33");
            Receive("7E8", "10 14 49 02 01 31 32 33");
            settings.Enabled = false;
            Receive("7E8", "10 14 49 02 01 31 32 33");
            var answer = Assert.Single(answers);
            Assert.Equal((0x7E0, 0x30), (BitConverter.ToUInt16(answer.Header, 0), answer.Data[0]));
            Assert.True(ProgramFixture.WaitFor(() => Shown(Out, 0x7E0).Length == 1));

            Assert.True(program.XmlSaver.Save());
            using var again = new ProgramFixture(program.Folder);
            var read = again.MainModel.MultiFrameManager.MultiFrameSettings;
            Assert.Equal((false, "7E8", "7E0"), (read.Enabled, read.Header, read.ResponseHeader));
        }
    }
}
