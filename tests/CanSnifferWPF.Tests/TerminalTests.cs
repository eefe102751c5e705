/*
 * Exercises the terminal panels of the program's MainViewModel: connection to simulated sniffers,
 * the frames view, copy, save, load, script export and the boot loader. Most tests call Loaded,
 * which writes frame text into the fixture folder and feeds it through Load into the display
 * chain's storage. Rows then reads the displayed rows, retrying while the display thread changes
 * the list, and WaitRows polls until a row count is reached. Private members of TerminalViewModel
 * are reached by reflection, so the copy text can be checked without a clipboard. BL1 plugs in an
 * extra simulated device and unplugs it in a finally block.
 */
using System.Reflection;
using Calmelia.CanSnifferModel;
using DFU_Example;
using SnifferSimulation;
using Xunit;
using static Calmelia.CanSnifferModel.FrameSources;
using static CanSnifferWPF.Tests.ProgramFixture;

namespace CanSnifferWPF.Tests
{
    // Jobs K1-K4, T1-T12, BL1: connection, frames view and boot loader of the terminal panels,
    // through the MainViewModel the program builds, against the simulated sniffers.
    public class TerminalTests
    {
        /// <summary>
        /// The simulated sniffer's port name used for SOLROVEL connections below.
        /// </summary>
        private const string Solrovel = SimulatedSniffer.SOLROVEL965PortName;

        // Requests sent (<), answers received (>), a 29-bit frame: as the terminal copies and saves.
        private const string Sample = "< 0:00:00.000\t7DF\t02 01 0C\r\n> 0:00:00.012\t7E8\t04 41 0C 1A\r\n"
            + "< 0:00:00.088\t7DF\t02 01 0D\r\n> 0:00:00.011\t7E8\t03 41 0D 20\r\n> 0:00:00.050\tl18DAF110\t02 01 00\r\n";

        /// <summary>
        /// Loops until one enumeration of the displayed data completes without
        /// InvalidOperationException, then returns a snapshot list.
        /// </summary>
        internal static List<FrameCanDataDecorator> Rows(MainViewModel vm)
        {
            while (true)
                try { return vm.TerminalViewModel.CurrentDisplayManager.Data.OfType<FrameCanDataDecorator>().ToList(); }
                catch (InvalidOperationException) { }  // changed by the display thread meanwhile
        }

        /// <summary>
        /// On failure the message shows the row count reached, not the one expected.
        /// </summary>
        private static void WaitRows(MainViewModel vm, int count) => Assert.True(WaitFor(() => Rows(vm).Count == count), $"{Rows(vm).Count} rows");

        // TerminalLoadViewModel.LoadCommand after its file dialog, with the chosen file.
        private static void Load(ProgramFixture program, string fileName)
        {
            // The display is cleared first, so only the loaded file's frames are shown.
            var chain = program.MainModel.StorageToDisplayChainManager;
            chain.ClearDisplay();
            // Fields are split on tab and data bytes on space. Times are stored under key "T",
            // read as deltas, with ':' as separator. Direction is stored under "S" from '>' and
            // '<'. T8 shows that '<' lines come back as Out.
            var loader = new FramesFileLoader(new SourceFrameLoader(new TimeLoaderDecorator(
                new BasicFrameLoader(new[] { "\t" }, new[] { " " }, 'l'), "T", ':'), "S", '>', '<'), 1000);
            // Subscribed before Load runs, so every frame the loader produces reaches the storage.
            loader.FramesReceived += chain.Storage.GetFrames;
            // Runs the load on the chain's own dispatch, the way a user command does.
            chain.DispatchUserAction(() => loader.Load(fileName));
        }

        /// <summary>
        /// The default of 5 rows matches the five frame lines of Sample.
        /// </summary>
        private static MainViewModel Loaded(ProgramFixture program, string text = Sample, int rows = 5)
        {
            var vm = program.CreateMainViewModel();
            File.WriteAllText(Path.Combine(program.Folder, "in.txt"), text);
            Load(program, Path.Combine(program.Folder, "in.txt"));
            WaitRows(vm, rows);
            return vm;
        }

        // What AuxiliaryTerminalViewModel.OnDisplayChanged (it makes a WPF collection view) does.
        private static void Show(ProgramFixture program, MainViewModel vm, FrameSources source, int rows)
        {
            // The source filter takes effect only when UpdateDisplay rebuilds the view.
            vm.FiltersViewModel.SourceFilter.FrameSource = source;
            program.MainModel.StorageToDisplayChainManager.UpdateDisplay();
            WaitRows(vm, rows);
        }

        /// <summary>
        /// Reads a private field by name; renaming that field breaks every test that copies or
        /// saves.
        /// </summary>
        private static IFrameLLCStringParser CopyParser(TerminalViewModel terminal) => (IFrameLLCStringParser)typeof(TerminalViewModel)
            .GetField("standardCopyParser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(terminal);

        // What TerminalViewModel.CopyCommand puts on the clipboard for the selected rows.
        private static string CopyText(TerminalViewModel terminal) => string.Concat((List<string>)typeof(TerminalViewModel)
            .GetMethod("ParseFramesToString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(terminal, new[] { CopyParser(terminal) }));

        [Fact]
        public void K1_ScanListsBothSimulatedSniffersAndSelectsTheFirst()
        {
            using var program = new ProgramFixture();
            var comm = program.CreateMainViewModel().CommunicationViewModel;
            // Before a scan there is no device, so Connect is disabled.
            Assert.False(comm.ConnectCommand.CanExecute(null));

            comm.ScanCommand.Execute(null);

            // Waits until a device has been selected and the scanner has finished.
            Assert.True(WaitFor(() => comm.SelectedDevice != null && !comm.DevicesScanner.IsScanning));
            var ports = comm.DevicesStorage.DeviceList.Cast<CalmeliaSnifferDeviceSpec>().Select(d => d.COMName).ToHashSet();
            // Both simulated ports must be among the scanned ports; other ports may appear as
            // well.
            Assert.Subset(ports, new HashSet<string> { SimulatedSniffer.ATMX965PortName, Solrovel });
            Assert.Same(comm.DevicesStorage.DeviceList[0], comm.SelectedDevice);
            Assert.True(comm.ConnectCommand.CanExecute(null));
        }

        [Fact]
        public void K2_K3_ConnectTakesTheFirstDeviceWithoutAChoiceAndTheBusOptionsReachTheDevice()
        {
            using var program = new ProgramFixture();
            var comm = program.CreateMainViewModel().CommunicationViewModel;
            program.BasicModel.DevicesScanner.Scan();
            var settings = comm.CommunicationSettings;
            settings.CANSpeed = CANSpeed.KBPS125;  // stored only while disconnected
            // With no selection, Connect falls back to the first scanned device.
            comm.SelectedDevice = null;

            comm.ConnectCommand.Execute(null);

            var first = program.BasicModel.DevicesScanner.COMs.First();
            var atmx = SimulatedSniffer.Find(first.COMName);
            Assert.True(comm.Communication.IsConnected && atmx.IsConnected);
            Assert.Same(first, comm.DevicesStorage.ConnectedDevice);
            Assert.False(comm.ScanCommand.CanExecute(null));
            // The ATMX device received the speed set while disconnected and is told to return sent
            // frames.
            Assert.True(atmx.CANSpeed == CANSpeed.KBPS125 && atmx.ReturnsSentFrames && settings.SentReturning);
            settings.TimeStamp = settings.SilentMode = true;
            Assert.True(atmx.TimeStamps && atmx.Silent && program.BasicModel.FrameLLCSender.CanSend);  // silent blocks only SOLROVEL

            // The same command disconnects when already connected.
            comm.ConnectCommand.Execute(null);
            Assert.False(comm.Communication.IsConnected || atmx.IsConnected);
            Assert.Null(comm.DevicesStorage.ConnectedDevice);
            settings.CANSpeed = CANSpeed.KBPS500;
            // The speed is changed while disconnected and then reaches SOLROVEL. Silent mode set
            // earlier stays on, and this device does not return sent frames.
            program.Connect(comm, Solrovel);
            var solrovel = SimulatedSniffer.Find(Solrovel);
            Assert.True(solrovel.CANSpeed == CANSpeed.KBPS500 && solrovel.Silent && !solrovel.ReturnsSentFrames);
            Assert.False(program.BasicModel.FrameLLCSender.CanSend);
        }

        [Fact]
        public void K4_T6_CountersCountEachDirectionWithTheRateAndClearEmptiesEverything()
        {
            using var program = new ProgramFixture();
            // Twelve received frames 100 ms apart. Two sent frames inserted at positions 3 and 8
            // give 14 rows.
            var lines = Enumerable.Range(1, 12).Select(i => $"> 0:00:00.100\t123\t00 {i:X2}\r\n").ToList();
            lines.Insert(3, "< 0:00:00.000\t7DF\t01\r\n");
            lines.Insert(8, "< 0:00:00.000\t7DF\t02\r\n");
            var vm = Loaded(program, string.Concat(lines), 14);

            Assert.True(WaitFor(() => vm.ReceivedFramesCounter.Count == 12));
            Assert.Equal(2, vm.SentFramesCounter.Count);
            // Received frames 0.100 s apart give 10 frames per second, checked to three decimals.
            Assert.Equal(10, vm.ReceivedFPSCounter.FramesPerSecond, 3);

            vm.TerminalViewModel.ClearCommand.Execute(null);
            WaitRows(vm, 0);
            // A sum of zero means all three counters were reset by Clear.
            Assert.Equal(0, vm.ReceivedFramesCounter.Count + vm.SentFramesCounter.Count + vm.ReceivedFPSCounter.FramesPerSecond);
        }

        [Fact]
        public void T1_ReceivedTrafficAndSentFramesShowLive()
        {
            using var program = new ProgramFixture();
            var vm = program.CreateMainViewModel();
            // Header bytes are low byte first: { 0xDF, 0x07 } is header 7DF.
            var request = new FrameCanData(new byte[] { 0xDF, 0x07 }, new byte[] { 2, 1, 0x0C });
            Assert.False(program.BasicModel.FrameLLCSender.Send(request));  // not connected yet

            program.Connect(vm.CommunicationViewModel, Solrovel);
            // The simulated SOLROVEL produces incoming traffic on its own once connected.
            Assert.True(WaitFor(() => Rows(vm).Count(r => r.FrameSource == In) >= 2));
            Assert.True(program.BasicModel.FrameLLCSender.Send(request));

            Assert.True(WaitFor(() => Rows(vm).Any(r => r.FrameSource == Out)));
            Assert.Equal(request.Data, Assert.Single(Rows(vm), r => r.FrameSource == Out).Data);
            // The first row is the simulated traffic with header 0x123, not the request.
            Assert.Equal(new byte[] { 0x23, 0x01 }, Rows(vm).First().Header);
        }

        [Fact]
        public void T2_T3_UniqueHeaderShowsOneRowPerHeaderAndFreezeStopsFollowingTheNewestRow()
        {
            using var program = new ProgramFixture();
            var vm = Loaded(program);
            var terminal = vm.TerminalViewModel;
            var follower = (ScrollManager)terminal.CurrentFreezer;
            // The scroll follower tracks the newest row, index 4 of the five loaded.
            Assert.True(WaitFor(() => follower.ScrolledItem == Rows(vm)[4], 1000));

            terminal.UniqueHeaderCommand.Execute(null);
            // Sample has three distinct headers: 7DF, 7E8 and 18DAF110.
            WaitRows(vm, 3);
            // The 7E8 row holds the latest answer's data, not the first one's.
            Assert.Equal(new byte[] { 3, 0x41, 0x0D, 0x20 }, Rows(vm).Single(r => r.Header[0] == 0xE8).Data);
            // Turning unique headers on also freezes following.
            Assert.True(terminal.UniqueHeader && follower.Freeze);
            terminal.UniqueHeaderCommand.Execute(null);
            Assert.False(terminal.UniqueHeader || follower.Freeze);
            WaitRows(vm, 5);

            follower.Freeze = true;
            // Pushes an empty frame straight into storage, bypassing the loader, so a sixth row
            // appears.
            program.BasicModel.FramesStorage.GetFrames(null, new FrameReceivedEventArgs<FrameLLC>(new[] { new FrameCanData() }));
            WaitRows(vm, 6);
            // Gives the follower time to move; it must still be on row 4 while frozen.
            Thread.Sleep(300);
            Assert.Same(Rows(vm)[4], follower.ScrolledItem);
            // Clear also turns Freeze off.
            terminal.ClearCommand.Execute(null);
            Assert.False(follower.Freeze);
            WaitRows(vm, 0);

            terminal.UniqueHeaderCommand.Execute(null);  // a new header's row takes its place in header order
            program.BasicModel.FramesStorage.GetFrames(null, new FrameReceivedEventArgs<FrameLLC>(new[]
                { new FrameCanData(new byte[] { 0xE8, 0x07 }, new byte[] { 1 }), new FrameCanData(new byte[] { 0x23, 0x01 }, new byte[] { 2 }) }));
            WaitRows(vm, 2);
            // 0x123 comes before 0x7E8 even though 7E8 arrived first.
            Assert.Equal(new byte[] { 0x23, 0xE8 }, Rows(vm).Select(r => r.Header[0]));
        }

        [Fact]
        public void T4_T11_DirectionAndAFilterMadeFromARowLimitTheView()
        {
            using var program = new ProgramFixture();
            var vm = Loaded(program);
            // Sample holds two sent frames.
            Show(program, vm, Out, 2);
            Assert.All(Rows(vm), r => Assert.Equal(Out, r.FrameSource));
            Show(program, vm, All, 5);

            var command = vm.TerminalViewModel.AddToFiltersCommand;
            // A string is not a row, so the command refuses it.
            Assert.False(command.CanExecute("7E8"));
            // Makes filters from row 1 (a 7E8 answer) and row 4 (the 29-bit frame).
            command.Execute(Rows(vm)[1]);
            command.Execute(Rows(vm)[4]);

            Assert.Equal(2, vm.FiltersViewModel.UsedSoftwareFiltersCounter.Counter);
            Assert.Contains("18DAF110", vm.FiltersViewModel.Text);
            vm.FiltersViewModel.SoftwareFilters.FilterType = SoftwareFilterType.Allow;
            // With Allow, the two 7E8 answers and the 29-bit frame remain, and both 7DF requests
            // are hidden.
            Show(program, vm, All, 3);
            Assert.DoesNotContain(Rows(vm), r => r.Header[0] == 0xDF);
        }

        [Fact]
        public void T5_AnOlderPageCanBeShownAndTheLivePageComesBack()
        {
            using var program = new ProgramFixture();
            var vm = program.CreateMainViewModel();
            var chain = program.MainModel.StorageToDisplayChainManager;
            // 100003 frames with header 0x123, each carrying its index as data.
            var frames = Enumerable.Range(0, 100003).Select(i => (FrameLLC)new FrameCanData(new byte[] { 0x23, 0x01 }, BitConverter.GetBytes(i)));
            program.BasicModel.FramesStorage.GetFrames(null, new FrameReceivedEventArgs<FrameLLC>(frames.ToList()));
            // Page 0 holds 100000 frames, so the last three spill onto page 1, which is shown
            // live.
            Assert.Equal(1, chain.Storage.CurrentPageIndex);
            WaitRows(vm, 3);

            // AuxiliaryTerminalViewModel's page commands set these.
            chain.SelectedIndex = 0;
            chain.UpdateDisplay();
            WaitRows(vm, 100000);
            // Only pages 0 and 1 exist, so index 2 is rejected and the index stays 0.
            chain.SelectedIndex = 2;  // no such page: ignored
            Assert.Equal(0, chain.SelectedIndex);

            // -1 returns to the live page.
            chain.SelectedIndex = -1;
            chain.UpdateDisplay();
            WaitRows(vm, 3);
            // The last row carries index 100002.
            Assert.Equal(BitConverter.GetBytes(100002), Rows(vm)[2].Data);
            vm.TerminalViewModel.ClearCommand.Execute(null);
            // Clear leaves a single page with index 0.
            Assert.True(WaitFor(() => chain.Storage.CurrentPageIndex == 0 && chain.Storage.Pages.Count() == 1));
        }

        [Fact]
        public void T7_T10_CopyWritesTheSelectedRowsInTimeOrderAtTheChosenPrecision()
        {
            using var program = new ProgramFixture();
            var vm = Loaded(program);
            var rows = Rows(vm);
            // Nothing selected yields an empty string.
            Assert.Equal("", CopyText(vm.TerminalViewModel));  // nothing selected: clipboard untouched

            // Selected in reverse order, with a non-frame object mixed in.
            vm.TerminalViewModel.SelectedItems = new List<object> { rows[4], "not a frame", rows[1] };
            // The output is in time order (row 1, then row 4), and the string is skipped.
            Assert.Equal("> 0:00:00.012\t7E8\t04 41 0C 1A\r\n> 0:00:00.050\tl18DAF110\t02 01 00\r\n", CopyText(vm.TerminalViewModel));

            // HundredUs adds a fourth decimal: 0.012 becomes 0.0120.
            vm.TerminalViewModel.DisplaySettings.TimePrecision = TimePrecisions.HundredUs;
            Assert.StartsWith("> 0:00:00.0120\t7E8", CopyText(vm.TerminalViewModel));
        }

        [Fact]
        public void T8_T9_SaveWritesEveryStoredFrameAndLoadBringsThemBack()
        {
            using var program = new ProgramFixture();
            const string remote = "> 0:00:00.010\t123\tR\r\n";
            // "hello" and "7E8\tZZ" yield no frame, so Sample's 5 lines plus the remote line give
            // 6 rows.
            var vm = Loaded(program, "hello\r\n" + Sample + remote + "7E8\tZZ\r\n", 6);  // lines that are no frame are skipped
            // Three '>' answers from Sample plus the remote frame.
            Show(program, vm, In, 4);
            var chain = program.MainModel.StorageToDisplayChainManager;

            // TerminalViewModel.SaveCommand after its file dialog, with the chosen file.
            var file = Path.Combine(program.Folder, "saved.txt");
            var saver = new FrameLLCSaver(CopyParser(vm.TerminalViewModel));
            // Saves every stored page, not only the shown rows: the file holds the Out frames as
            // well, in Sample's form.
            chain.DispatchUserAction(() => saver.Save(file, chain.Storage.Pages));
            Assert.True(WaitFor(() => File.Exists(file) && File.ReadAllText(file) == Sample + remote));

            vm.FiltersViewModel.SourceFilter.FrameSource = All;
            Load(program, file);
            WaitRows(vm, 6);
            // Row 2 is Sample's second '<' request, loaded back as Out.
            Assert.Equal(Out, Rows(vm)[2].FrameSource);
            // Times in the file are deltas, and "T" holds their running sum in ms: 0 + 12 + 88 +
            // 11 + 50 = 161 for row 4.
            Assert.Equal(161.0, Rows(vm)[4].AdditionalProperties["T"]);
            // The "R" data marks a remote frame.
            Assert.True(Rows(vm)[5].Remote);
        }

        [Fact]
        public void T12_AddToScriptAppendsLinesTheScriptReadsWithoutError()
        {
            using var program = new ProgramFixture();
            var vm = Loaded(program);
            var terminal = vm.TerminalViewModel;
            terminal.SelectedItems = new List<object>();
            terminal.AddToScriptCommand.Execute(null);
            // An empty selection adds nothing to the script.
            Assert.Equal("", vm.ScriptViewModel.Text);

            terminal.SelectedItems = Rows(vm).Take(2).ToList();
            terminal.AddToScriptCommand.Execute(null);
            terminal.SelectedItems = Rows(vm).Skip(4).ToList();
            terminal.AddToScriptCommand.Execute(null);

            // Rows 0, 1 and 4 appended in two calls. Each line's '<' or '>' is the opposite of
            // Sample's.
            Assert.Equal("> 0:00:00.000\t7DF\t02 01 0C\r\n< 0:00:00.012\t7E8\t04 41 0C 1A\r\n< 0:00:00.050\tl18DAF110\t02 01 00\r\n", vm.ScriptViewModel.Text);
            // Lines the script cannot read get marked with "#", and none are expected.
            var marker = new ScriptErrorMarker("#");
            marker.Update(new StandardScriptCommandFactory(program.BasicModel.FrameLLCSender, program.MainModel.TimeManagerForScript,
                program.BasicModel.ReceivedFrameParser).CreateCommands(vm.ScriptViewModel.Text));
            Assert.DoesNotContain("#", marker.Text);
        }

        [Fact]
        public void BL1_BootLoaderListsAtmxAndDfuDevicesAndReportsTheFlash()
        {
            var device = new SimulatedSniffer(SnifferDeviceTypes.ATMX965, "SIM-BOOTVM", "SIMBOOTVM01");
            // Plugged in before the fixture is built; unplugged in finally so later tests do not
            // see it.
            SimulatedSniffer.Plug(device);
            try
            {
                using var program = new ProgramFixture();
                var boot = program.CreateMainViewModel().BootLoaderViewModel;
                var (manager, communication) = (program.BasicModel.BootLoaderManager, program.BasicModel.Communication);
                program.BasicModel.DevicesScanner.Scan();
                var spec = boot.AvailableDevices.OfType<ATMX960DeviceSpec>().Single(d => d.COMName == device.PortName);
                Assert.True(boot.LoadProgram.CanExecute(spec));
                // The SOLROVEL device is not offered for programming.
                Assert.False(boot.LoadProgram.CanExecute(program.BasicModel.DevicesScanner.COMs.Single(d => d.COMName == Solrovel)));

                // LoadProgramInThread after its file dialog and question, with the chosen file.
                var bootloader = new FrameBootloader().DataToBeSent;
                // Sending the FrameBootloader bytes over a connection to the device makes it
                // appear as a DFU device with the same serial number on the next scan.
                communication.EstablishCommunication(new object[] { spec.COMName, spec.BaudRate });
                communication.Send(bootloader, (uint)bootloader.Length);
                manager.ScanDevices();
                var dfu = Assert.Single(boot.AvailableDevices.OfType<DFUDevice>(), d => d.SerialNumber == spec.SerialNumber);
                manager.FileName = Path.Combine(program.Folder, "image.adfu");
                // A three-byte image file to flash.
                File.WriteAllBytes(manager.FileName, new byte[] { 1, 2, 3 });
                manager.BootProgram(dfu.DevicePath);

                Assert.Equal(CanSnifferWPF.Properties.Resources.BootLoaderSuccess, boot.StateInfo);
                // The simulated device now holds exactly the image's bytes.
                Assert.Equal(new byte[] { 1, 2, 3 }, device.Firmware);
            }
            finally
            {
                SimulatedSniffer.Unplug(device);
            }
        }
    }
}
