/*
 * Drives dashboard panels end to end through a ProgramFixture. Groups and parameters are built
 * with the same commands the parameter editor uses, and panels are added through the panel list. A
 * simulated device connection records every stored CAN data frame in a queue, which the tests
 * count by header. Parameter and group ids live in process-wide registers, so Dispose empties them
 * after each test, and Restart does the same before a new fixture reopens the saved folder. The
 * tests cover panel naming and limits, group and view choice, saving and reloading, edit mode,
 * gauge sizing, canvas zoom, received values and sent frames.
 */
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using DragAndDrop;
using OblaLia.XMLLibrary;
using SnifferSimulation;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // A gauge with a channel and a request channel: the program's gauges set WPF brushes when
    // made, which .NET 10 cannot load, so the dashboards here carry this one.
    public class TestGauge : CanSnifferControlViewModel
    {
        /// <summary>
        /// 170 is this gauge's base size, and the sizing test relies on it: a SizeScale of 2 gives
        /// 340, and a Height of 85 gives a SizeScale of 0.5.
        /// </summary>
        public TestGauge() { _width = _height = 170; }
        /// <summary>
        /// The channels are copied explicitly, so a copied gauge holds the same Parameter instances
        /// as its source.
        /// </summary>
        public TestGauge(TestGauge source) : base(source) { Param = source.Param; ReqParam = source.ReqParam; }
        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing the Parameter object itself, yet the restart
        /// and export tests still expect the channel to come back, matched by its id.
        /// </summary>
        [XmlIgnore] public Parameter Param { get; set; }
        [XmlIgnore] public Parameter ReqParam { get; set; }
        /// <summary>
        /// Only Param is reported as used; ReqParam is left out of this list.
        /// </summary>
        public override List<Parameter> GetUsedParameters() => new List<Parameter> { Param };
        /// <summary>
        /// The model is cast to TestGauge, so copying any other control type throws
        /// InvalidCastException.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model) => new TestGauge((TestGauge)model);
    }

    // A control whose class sets no size of its own.
    public class BareGauge : CanSnifferControlViewModel
    {
        public override List<Parameter> GetUsedParameters() => new List<Parameter>();
        /// <summary>
        /// The copy is a fresh BareGauge, so nothing of the source, including its size, is carried
        /// over.
        /// </summary>
        public override DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model) => new BareGauge();
    }

    // Jobs S3 and B1-B10: dashboard panels, their views and gauges, live values.
    public class DashboardTests : IDisposable
    {
        /// <summary>
        /// The storage's event thread fills this queue while the test thread reads it, hence a
        /// concurrent queue. xUnit makes a new class instance for each test, so each test starts
        /// with an empty queue.
        /// </summary>
        private readonly ConcurrentQueue<FrameCanData> frames = new ConcurrentQueue<FrameCanData>();

        // Made with the parameter commands: "Engine" with RX "RPM" (0x123, the device's counter),
        // TX "Throttle" (0x1F0, value in byte 0), TX "RPM request" (0x7DF, every 50 ms); "Body".
        private static (Composite engine, Parameter rpm, Parameter throttle, Parameter request, Composite body) Groups(ProgramFixture program)
        {
            // Each Group call adds a composite under the root and then takes the root's last
            // child, so it relies on AddComposite appending at the end.
            var commands = new ParameterCommandsViewModel();
            var root = program.ParametersModel.MainComponent;
            Composite Group(string name)
            {
                commands.AddComposite.Execute(root);
                var group = (Composite)root.ComponetsList.Last();
                group.Name = name;
                return group;
            }
            var (engine, body) = (Group("Engine"), Group("Body"));
            Parameter Add(Composite group, RelayCommand add, string name, string header)
            {
                add.Execute(group);
                // The new parameter is read as the last entry of the id manager's collection, so
                // the add commands must append there before returning.
                var parameter = ParameterIdManager.Instance.ParametersOC.Last();
                parameter.Name = name;
                parameter.FormulaInputItem.Header = header;
                return parameter;
            }
            var rpm = Add(engine, commands.AddReceiveParameter, "RPM", "00100100011b");
            // Single() expects a new receive parameter to come with exactly one variable. Here it
            // is widened to all 32 bits and read big-endian as an unsigned counter, so the formula
            // n gives the counter itself.
            var n = rpm.FormulaInputItem.UserVariablesConfig.Single();
            (n.StartBit, n.EndBit, n.Type, n.Endian) = (0, 31, UserVariableConfig.TypesEnum.UInt32, EndianEnum.BigEndian);
            rpm.FormulaInputItem.Formula = "n";
            var throttle = Add(engine, commands.AddTransmitParameter, "Throttle", "00111110000b");
            var request = Add(engine, commands.AddTransmitParameter, "RPM request", "11111011111b");
            // The eight zero bits make one data byte, and the output variable fills bits 0 to 7 of
            // it, so a value of 12 is sent as the byte 12.
            throttle.FormulaInputItem.Data = "00000000";
            var output = throttle.FormulaInputItem.UserVariablesConfig.Single(x => x.Mode == UserVariableConfig.VariableModes.Output);
            (output.StartBit, output.EndBit) = (0, 7);
            // The request test expects at least four repeats within 2000 ms and no more once the
            // group changes.
            request.SendingOptions.TimeInterval = 50;
            Add(body, commands.AddReceiveParameter, "Door", "00000000001b");
            return (engine, rpm, throttle, request, body);
        }

        private static DashboardViewModel2 Panel(ProgramFixture program, Composite group = null)
        {
            // Add takes no argument and appends the panel, so the last item is the new one. A null
            // group leaves the panel with no chosen group.
            program.MultipleDashboardViewModel.Add.Execute(null);
            var dashboard = program.MultipleDashboardViewModel.PanelItems.Last().DashboardViewModel;
            dashboard.DictionaryChooser.ChosenComposite = group;
            return dashboard;
        }

        // Connected as the dashboard's connect button does, to the SOLROVEL965 (the PC sends every
        // frame itself, and the storage gets them as sent); the stored frames are recorded.
        private void ConnectAndRecord(ProgramFixture program)
        {
            // Only CAN data frames are kept, and the handler stays attached for the life of the
            // fixture.
            program.BasicModel.FramesStorage.NewFramesReceived += (s, e) => e.Frames.OfType<FrameCanData>().ToList().ForEach(frames.Enqueue);
            program.Connect(program.DashboardCommunication, SimulatedSniffer.SOLROVEL965PortName);
        }

        /// <summary>
        /// Rebuilds the header from two low-byte-first bytes. &lt;&lt; binds tighter than |, so
        /// 0x7DF, sent as DF 07, reads back as 0x7DF. Only outgoing frames are counted.
        /// </summary>
        private int Sent(int header) => frames.Count(f => f.FrameSource == FrameSources.Out && (f.Header[0] | f.Header[1] << 8) == header);

        // The program started again on its file, with empty id registers as a new process has.
        private ProgramFixture Restart(ProgramFixture program)
        {
            // The steps run in order: the old fixture is disposed, then this class's Dispose
            // empties the registers, then a new fixture opens the same folder. Folder is still
            // read from the disposed fixture.
            program.Dispose();
            Dispose();
            return new ProgramFixture(program.Folder);
        }

        public void Dispose()
        {
            // ToList makes a copy first, so the loop walks that copy while RemoveParameter runs.
            foreach (var parameter in ParameterIdManager.Instance.Parameters.Values.ToList())
                ParameterIdManager.Instance.RemoveParameter(parameter);
            CompositeIdManager.Instance.Clear();
        }

        [Fact]
        public void PanelsAreAddedRenamedDeletedAndComeBackAfterRestart()
        {
            using var program = new ProgramFixture();
            var panels = program.MultipleDashboardViewModel;
            string Names(ProgramFixture p) => string.Join(",", p.MultipleDashboardViewModel.PanelItems.Select(x => x.Name));
            // Three panels are added, named Panel1 to Panel3 by default.
            for (int i = 0; i < 3; i++)
                panels.Add.Execute(null);
            panels.PanelItems[1].Name = "Engine";
            // A second panel named Engine is refused and keeps the name Panel3, as the next
            // assertion shows.
            panels.PanelItems[2].Name = "Engine";
            Assert.Equal("Panel1,Engine,Panel3", Names(program));

            panels.SelectedItem = panels.PanelItems[1];
            // The selected panel cannot be deleted, though another panel can.
            Assert.False(panels.Delete.CanExecute(panels.SelectedItem));
            panels.Delete.Execute(panels.PanelItems[0]);
            Assert.Equal("Engine,Panel3", Names(program));
            // Adds panels until the command refuses; the list is capped at ten.
            while (panels.Add.CanExecute(null))
                panels.Add.Execute(null);
            Assert.Equal(10, panels.PanelItems.Count);
            // Save must come before Restart, since the new fixture reads only what is on disk.
            program.XmlSaver.Save();
            string names = Names(program);
            using var restarted = Restart(program);
            Assert.Equal(names, Names(restarted));
        }

        [Fact]
        public void ChosenGroupGivesItsChannelsAndAViewAndIsKeptInTheConfiguration()
        {
            using var program = new ProgramFixture();
            var (engine, rpm, throttle, request, body) = Groups(program);
            var chooser = Panel(program).DictionaryChooser;
            // Only the two groups are offered. With no group chosen, no view can be saved under a
            // new name.
            Assert.Equal(new Component[] { engine, body }, chooser.Composites);
            Assert.False(chooser.SaveViewAsCommand.CanExecute("Test"));

            chooser.ChosenComposite = engine;
            Assert.Equal(new[] { rpm }, chooser.RxParameters);
            Assert.Equal(new HashSet<Parameter> { throttle, request }, chooser.TxParameters.ToHashSet());
            // Choosing a group gives it exactly one view, and that view becomes the chosen one.
            Assert.Same(Assert.Single(chooser.DashboardsViews), chooser.ChosenView);
            new ParameterCommandsViewModel().AddReceiveParameter.Execute(engine);
            // A parameter added to the chosen group afterwards appears in the RX list at once.
            Assert.Equal(2, chooser.RxParameters.Count);

            chooser.ChosenComposite = body;
            Assert.Equal("Door", Assert.Single(chooser.RxParameters).Name);
            program.XmlSaver.Save();
            string view = chooser.ChosenView.Name;
            // Removing the chosen group clears the choice. The file was saved before the removal,
            // so after the restart Body and its view are chosen again.
            program.ParametersModel.MainComponent.Remove(body); // as the delete command does when confirmed
            Assert.Null(chooser.ChosenComposite);

            using var restarted = Restart(program);
            var again = restarted.MultipleDashboardViewModel.PanelItems.Single().DashboardViewModel.DictionaryChooser;
            Assert.Equal(("Body", view), (again.ChosenComposite.Name, again.ChosenView.Name));
        }

        [Fact]
        public void GroupWhoseSavedIdNoLongerMatchesIsFoundByItsNameWithItsViews()
        {
            using var program = new ProgramFixture();
            var engine = Groups(program).engine;
            var chooser = Panel(program, engine).DictionaryChooser;
            chooser.AddViewCommand.Execute(null);
            chooser.ChosenView = chooser.DashboardsViews[1];
            program.XmlSaver.Save();
            string file = program.XmlSaver.FileName;
            // Rewrites the group's saved Id attribute to 7, so on reading the group can only be
            // matched by its name. Its two views and the chosen second view must still come back.
            File.WriteAllText(file, File.ReadAllText(file).Replace($"Id=\"{((SpecializedComposite)engine).Id}\"", "Id=\"7\""));

            using var restarted = Restart(program);
            var again = restarted.MultipleDashboardViewModel.PanelItems.Single().DashboardViewModel.DictionaryChooser;
            Assert.Equal("Engine", again.ChosenComposite?.Name);
            Assert.Equal(chooser.DashboardsViews.Select(x => x.Name), again.DashboardsViews.Select(x => x.Name));
            Assert.Equal(chooser.ChosenView.Name, again.ChosenView.Name);
        }

        [Fact]
        public void ViewsAreAddedSavedUnderANameSwitchedAndDeleted()
        {
            using var program = new ProgramFixture();
            var (engine, rpm, _, _, _) = Groups(program);
            var dashboard = Panel(program, engine);
            var chooser = dashboard.DictionaryChooser;
            var first = chooser.ChosenView;
            string name = first.Name;
            // An unchanged view has nothing to save.
            Assert.False(chooser.SaveViewCommand.CanExecute(null));

            dashboard.ControlsViewModelCollection.Add(new TestGauge { Param = rpm, Left = 10 });
            // Adding a gauge marks the view as changed. SaveViewAs still needs a name, so a null
            // argument is refused.
            Assert.True(chooser.SaveViewCommand.CanExecute(null));
            Assert.False(chooser.SaveViewAsCommand.CanExecute(null));
            // Save-as copies the gauges into a new view named Test and selects it, leaving the
            // first view empty.
            chooser.SaveViewAsCommand.Execute("Test");
            Assert.Equal(new[] { name, "Test" }, chooser.DashboardsViews.Select(x => x.Name));
            Assert.Equal("Test", chooser.ChosenView.Name);
            Assert.Empty(first.ControlsViewModelCollection);

            chooser.AddViewCommand.Execute(null);
            chooser.DashboardsViews[2].Name = "Test";
            // A name already in use is not applied; the third view ends up named as the first view
            // followed by 1.
            Assert.Equal(name + "1", chooser.DashboardsViews[2].Name);
            // The chosen view cannot be deleted; the third view is removed instead, leaving two
            // views.
            Assert.False(chooser.DeleteViewCommand.CanExecute(chooser.ChosenView));
            chooser.DeleteViewCommand.Execute(chooser.DashboardsViews[2]);

            // Switching views swaps the panel's gauges for the chosen view's saved ones: none for
            // the first view, and the gauge at Left 10 for Test.
            chooser.ChosenView = first;
            Assert.Empty(dashboard.ControlsViewModelCollection);
            chooser.ChosenView = chooser.DashboardsViews[1];
            Assert.Equal(10, Assert.Single(dashboard.ControlsViewModelCollection).Left);

            using var restarted = Restart(program);
            // There is no explicit Save before Restart, yet both views are expected back, along
            // with the gauge still tied to rpm by id.
            var views = restarted.DashboardViewsDic.DashboardViews.Single(x => x.Key.Name == "Engine").Value;
            Assert.Equal(new[] { name, "Test" }, views.Select(x => x.Name));
            Assert.Equal(rpm.Id, ((TestGauge)views[1].ControlsViewModelCollection.Single()).Param.Id);
        }

        [Fact]
        public void EditModeDisablesGaugesWithoutMarkingTheViewChanged()
        {
            using var program = new ProgramFixture();
            var dashboard = Panel(program, Groups(program).engine);
            var gauge = new TestGauge();
            dashboard.ControlsViewModelCollection.Add(gauge);
            // The view is saved here so that any later change would show up as SaveView becoming
            // executable.
            dashboard.DictionaryChooser.SaveViewCommand.Execute(null);

            // ModeChange toggles edit mode. Entering it disables the gauges without counting as an
            // unsaved change, and leaving it enables them again.
            dashboard.ModeChange.Execute(null);
            Assert.Equal((true, false), (dashboard.IsEditionMode, gauge.IsEnabled));
            Assert.False(dashboard.DictionaryChooser.SaveViewCommand.CanExecute(null));
            dashboard.ModeChange.Execute(null);
            Assert.True(gauge.IsEnabled);

            // After Clear the panel holds no gauges, so toggling edit mode leaves GetParameters
            // empty.
            dashboard.Clear(); // as leaving the panel does
            dashboard.ModeChange.Execute(null);
            Assert.Empty(dashboard.GetParameters());
        }

        [Fact]
        public void PaletteOffersTheGaugesAndPlacingOrResizingOneIsAnUnsavedChange()
        {
            using var program = new ProgramFixture();
            var dashboard = Panel(program, Groups(program).engine);
            var palette = dashboard.AvailableControlsViewModelsCollection.Select(x => x.Name).ToList();
            // The palette holds seven control types, listed by class name.
            Assert.Equal(7, palette.Count);
            Assert.Contains("ValueInputGaugeViewModel", palette);
            var gauge = new TestGauge();
            dashboard.ControlsViewModelCollection.Add(gauge);
            Assert.True(dashboard.DictionaryChooser.SaveViewCommand.CanExecute(null));
            dashboard.DictionaryChooser.SaveViewCommand.Execute(null);

            // With a base size of 170, a scale of 2 gives 340 by 340. Setting Height to 85 sets
            // the scale to 85 / 170 = 0.5. Resizing also counts as an unsaved change.
            gauge.SizeScale = 2;
            Assert.Equal((340.0, 340.0), (gauge.Width, gauge.Height));
            gauge.Height = 85;
            Assert.Equal(0.5, gauge.SizeScale);
            Assert.True(dashboard.DictionaryChooser.SaveViewCommand.CanExecute(null));

            // This control has no base size of its own, so scaling starts from its current size:
            // 100 by 50 times 2 gives 200 by 100.
            var bare = new BareGauge { Width = 100, Height = 50 };
            bare.SizeScale = 2;
            Assert.Equal((200.0, 100.0), (bare.Width, bare.Height));
        }

        [Fact]
        public void CanvasZoomsOnlyInEditModeBetweenHalfAndDouble()
        {
            var canvas = new DashboardCanvasViewModel();
            // Zoom is disabled until edit mode is on. Stepping to both ends shows the rate is
            // bounded at 2.0 and 0.5.
            Assert.False(canvas.ZoomIn.CanExecute(null));
            canvas.InEditionMode = true;
            while (canvas.ZoomIn.CanExecute(null))
                canvas.ZoomIn.Execute(null);
            Assert.Equal(2.0, canvas.ScaleRate);
            while (canvas.ZoomOut.CanExecute(null))
                canvas.ZoomOut.Execute(null);
            Assert.Equal(0.5, canvas.ScaleRate);
        }

        [Fact]
        public void ReceiveParameterFollowsTheDeviceOnlyWhileADashboardIsShown()
        {
            using var program = new ProgramFixture();
            var rpm = Groups(program).rpm;
            ConnectAndRecord(program);
            // Frames already arrive from the device, but rpm stays null until IsCounted is set.
            // After that its value appears and keeps rising with the device's counter.
            Assert.True(ProgramFixture.WaitFor(() => frames.Count >= 3));
            Assert.Null(rpm.CurrentValue);

            program.ParametersCalculator.IsCounted = true;
            Assert.True(ProgramFixture.WaitFor(() => rpm.CurrentValue is double));
            double first = (double)rpm.CurrentValue;
            Assert.True(ProgramFixture.WaitFor(() => (double)rpm.CurrentValue > first));
        }

        [Fact]
        public void InputValueIsSentOnce()
        {
            using var program = new ProgramFixture();
            var throttle = Groups(program).throttle;
            ConnectAndRecord(program);
            // One assignment gives exactly one frame with header 0x1F0, whose single data byte is
            // 12.
            throttle.CurrentValue = 12.0; // as the input gauge's Send does with the parsed text
            Assert.True(ProgramFixture.WaitFor(() => Sent(0x1F0) == 1));
            Assert.Equal(new byte[] { 12 }, frames.First(f => f.FrameSource == FrameSources.Out).Data);

            // A disposed calculator sends no more.
            program.ParametersCalculator.Dispose();
            throttle.CurrentValue = 13.0;
            // The 200 ms wait gives any late frame time to show up before the count is checked
            // again.
            Thread.Sleep(200);
            Assert.Equal(1, Sent(0x1F0));
        }

        [Fact]
        public void RequestIsRepeatedUntilTheGroupChanges()
        {
            using var program = new ProgramFixture();
            var (engine, _, _, request, body) = Groups(program);
            var chooser = Panel(program, engine).DictionaryChooser;
            ConnectAndRecord(program);
            // A null value with IsRunning set starts the repetition; at least four frames are
            // awaited within 2000 ms.
            request.CurrentValue = null; // as the request gauge's Send does
            request.IsRunning = true;
            Assert.True(ProgramFixture.WaitFor(() => Sent(0x7DF) >= 4, 2000));

            // Choosing another group stops the request. The 100 ms wait lets frames already in
            // flight arrive, and after that the count must stay the same for 200 ms.
            chooser.ChosenComposite = body;
            Assert.False(request.IsRunning);
            Thread.Sleep(100);
            int count = Sent(0x7DF);
            Thread.Sleep(200);
            Assert.Equal(count, Sent(0x7DF));
        }

        [Fact]
        public void ExportedGaugesAreImportedWithTheirParameters()
        {
            using var program = new ProgramFixture();
            var (engine, rpm, throttle, request, _) = Groups(program);
            var dashboard = Panel(program, engine);
            dashboard.ControlsViewModelCollection.Add(new TestGauge { Param = rpm, ReqParam = request, Top = 20 });
            dashboard.ControlsViewModelCollection.Add(new TestGauge { Param = throttle });
            // Export's and Import's steps after the file dialog.
            string file = Path.Combine(program.Folder, "export.xml");
            // Export writes only the controls, through a separate saver and file. Import reads
            // them into a fresh saver, and each channel resolves to the same Parameter instance by
            // its id.
            var export = new XMLSaver(file, "config");
            export.Add(new DashboardControlsXMlSaver("dashboard") { Controls = dashboard.ControlsViewModelCollection });
            export.Save();
            var imported = new DashboardControlsXMlSaver("dashboard");
            var import = new XMLSaver(file, "config");
            import.Add(imported);
            import.Read();
            var gauges = imported.Controls.Cast<TestGauge>().ToArray();
            Assert.Equal((rpm, request, 20.0), (gauges[0].Param, gauges[0].ReqParam, gauges[0].Top));
            Assert.Same(throttle, gauges[1].Param);

            // Every occurrence of rpm's id text becomes 99, an id the test never registered.
            // Reading again then leaves the first gauge without a channel instead of failing.
            File.WriteAllText(file, File.ReadAllText(file).Replace(rpm.Id.ToString(), "99"));
            import.Read();
            Assert.Null(imported.Controls.Cast<TestGauge>().First().Param);
        }

        [Fact]
        public void TextValueControlFromTheToolboxComputesItsFormulaFromTheFramesHandedToThePanel()
        {
            using var program = new ProgramFixture();
            using var control = new BasicDashboardControlViewModel();
            (control.FormulaInputItem.Header, control.FormulaInputItem.Formula) = ("7E8", "n*2");
            // Header 7E8 with formula n*2, where n is read from bits 0 to 7 of the data.
            var n = control.FormulaInputItem.AddVariable();
            (n.StartBit, n.EndBit) = (0, 7);
            // As PropertiesPanelViewModel joins a dropped control to the frame source of its panel.
            program.SwitchPanelViewModel.DashboardFrames.FramesReceived += control.GetFrames;
            // The header is split low byte first, the same way headers are read back elsewhere in
            // these tests.
            void Receive(int header, byte data) => program.BasicModel.FramesStorage.GetFrames(this, new FrameReceivedEventArgs<FrameLLC>(
                new[] { new FrameCanData(new[] { (byte)header, (byte)(header >> 8) }, new[] { data }, FrameSources.In) }));

            // Frames given to the storage reach the control only through the panel frame source it
            // was joined to. The byte 5 under header 0x7E8 gives 10.
            Receive(0x7E8, 5);
            Assert.Equal(10.0, control.Value);
            // Header 0x7E9 does not match, so the value stays 10.
            Receive(0x7E9, 6);
            Assert.Equal(10.0, control.Value);
        }
    }
}
