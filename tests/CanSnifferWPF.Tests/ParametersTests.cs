using System.Reflection;
using Calmelia.CanSnifferFormula;
using OblaLia.XMLLibrary;
using Xunit;
using VariableModes = Calmelia.CanSnifferFormula.UserVariableConfig.VariableModes;

namespace CanSnifferWPF.Tests
{
    // The parameters panel: the parameter tree and its commands, the receive and transmit editors, export/import.
    public class ParametersTests : IDisposable
    {
        private readonly ProgramFixture program = new ProgramFixture();
        private readonly ParametersCompositeViewModel panel;

        public ParametersTests()
        {
            // As SwitchPanelViewModel.CreateParametersPanel builds the panel's DataContext.
            panel = (ParametersCompositeViewModel)new ParametersCompositeViewModelFactory
                { ParametersModel = program.ParametersModel, Saver = program.XmlSaver }.Create();
        }

        public void Dispose()
        {
            program.Dispose();
            ParameterIdManager.Instance.Clear();
            CompositeIdManager.Instance.Clear();
        }

        private ParameterCommandsViewModel Commands => panel.CompositeViewModel;
        private Composite Root => panel.ParametersModel.MainComponent;

        private SpecializedComposite AddGroup(string name)
        {
            Commands.AddComposite.Execute(Root);
            var group = (SpecializedComposite)Commands.SelectedItem;
            group.Name = name;
            return group;
        }

        private LeafWithParameter AddParameter(Component target, ParameterTypes type, string name)
        {
            (type == ParameterTypes.Receive ? Commands.AddReceiveParameter : Commands.AddTransmitParameter).Execute(target);
            var leaf = (LeafWithParameter)Commands.SelectedItem;
            leaf.Name = name;
            return leaf;
        }

        private static SpecializedComposite Folder(Composite group, ParameterTypes type) =>
            group.ComponetsList.OfType<SpecializedComposite>().Single(x => x.Type == type);

        private static string[] Names(Composite composite) => composite.ComponetsList.Select(x => x.Name).ToArray();

        /// <summary>The private step a command takes right after its message box or file dialog.</summary>
        private void AfterDialog(string method, params object[] args) =>
            typeof(ParameterCommandsViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Commands, args);

        /// <summary>A group "Engine" with receive "RPM" (byte 1 = n, byte 2 = FF, n*2) and "Oil", and transmit "Speed".</summary>
        private SpecializedComposite Engine()
        {
            var engine = AddGroup("Engine");
            var rpm = new ReceiveParameterViewModel(AddParameter(engine, ParameterTypes.Receive, "RPM").Parameter);
            rpm.Header.ByteHeader = "7E8";
            rpm.AddByte.Execute(null);
            rpm.AddByte.Execute(null);
            rpm.DataBytes[0].Value = "n";
            rpm.DataBytes[1].Value = "FF";
            rpm.FormulaForm = "n*2";
            AddParameter(engine, ParameterTypes.Receive, "Oil");
            var speed = new TransmitParameterViewModel(AddParameter(engine, ParameterTypes.Transmit, "Speed").Parameter);
            speed.AddByte.Execute(null);
            speed.DataBytes[0].Value = "N";
            speed.FormulaForm = "n*10";
            return engine;
        }

        [Fact]
        public void Q1_AddGroupMakesUniquelyNamedGroupsWithRxAndTxParts()
        {
            Assert.False(Commands.AddComposite.CanExecute(null));
            Commands.AddComposite.Execute(Root);
            Commands.AddComposite.Execute(Root);

            var groups = Root.ComponetsList.Cast<SpecializedComposite>().ToList();
            Assert.Equal(new[] { Properties.Resources.NewGroup, Properties.Resources.NewGroup + " 1" }, groups.Select(x => x.Name));
            Assert.Same(groups[1], Commands.SelectedItem);
            Assert.Same(Root, Commands.ExpandedItem);
            Assert.NotEqual(groups[0].Id, groups[1].Id);
            foreach (var group in groups)
                Assert.Equal(new[] { (ParameterTypes.Receive, "RX", group.Id), (ParameterTypes.Transmit, "TX", group.Id) },
                    group.ComponetsList.Cast<SpecializedComposite>().Select(x => (x.Type, x.Name, x.Id)));
        }

        [Fact]
        public void Q2_AddParameterGoesIntoTheMatchingPartWithItsStartingFormula()
        {
            var engine = AddGroup("Engine");
            Assert.False(Commands.AddReceiveParameter.CanExecute(Root));
            Assert.False(Commands.AddParameterCommand.CanExecute(engine));

            var rpm = AddParameter(Folder(engine, ParameterTypes.Transmit), ParameterTypes.Receive, "RPM");
            rpm.Name = "";
            Commands.AddParameterCommand.Execute(rpm);
            var speed = AddParameter(engine, ParameterTypes.Transmit, "Speed");

            Assert.Equal(new[] { Properties.Resources.NewParameter, "RPM" }, Names(Folder(engine, ParameterTypes.Receive)));
            Assert.Same(Folder(engine, ParameterTypes.Transmit), speed.Parent);
            Assert.Equal(("00000000000b", ParameterTypes.Receive), (rpm.Parameter.FormulaInputItem.Header, rpm.Parameter.Type));
            Assert.Equal(new[] { VariableModes.SystemInput }, rpm.Parameter.FormulaInputItem.UserVariablesConfig.Select(x => x.Mode));
            Assert.Equal(new[] { ("n", VariableModes.UserInput, "n"), ("N", VariableModes.Output, "n") },
                speed.Parameter.FormulaInputItem.UserVariablesConfig.Select(x => (x.Name, x.Mode, x.AdditionalInfo)));
            foreach (var parameter in new[] { rpm.Parameter, speed.Parameter })
            {
                Assert.Same(parameter, ParameterIdManager.Instance.Parameters[parameter.Id]);
                Assert.Equal(engine.Id, (uint)parameter.Id);
            }
        }

        [Fact]
        public void Q3_HeaderHexAndBitsStayInStep()
        {
            var parameter = AddParameter(AddGroup("Engine"), ParameterTypes.Receive, "RPM").Parameter;
            var header = new ReceiveParameterViewModel(parameter).Header;

            header.ByteHeader = "7E8";
            Assert.Equal("11111101000b", parameter.FormulaInputItem.Header);
            Assert.Equal(11, header.BitValues.Count(x => x.IsValid));
            header.BitValues.Single(x => x.Id == 4).Value = "?";
            Assert.Equal(("1111110%000b", "-"), (parameter.FormulaInputItem.Header, header.ByteHeader));
            header.ByteHeader = "";
            header.ByteHeader = "-";
            Assert.Equal("1111110%000b", parameter.FormulaInputItem.Header);

            header.LongHeader = true;
            header.ByteHeader = "18DAF110";
            Assert.Equal("l" + Convert.ToString(0x18DAF110, 2).PadLeft(29, '0') + "b", parameter.FormulaInputItem.Header);
            Assert.Equal(29, header.BitValues.Count(x => x.IsValid));
        }

        [Fact]
        public void Q4_DataBytesAndVariablesMakeTheDataPattern()
        {
            var parameter = AddParameter(AddGroup("Engine"), ParameterTypes.Receive, "RPM").Parameter;
            var editor = new ReceiveParameterViewModel(parameter);
            editor.AddByte.Execute(null);
            editor.AddByte.Execute(null);
            editor.DataBytes[0].Value = "n";
            editor.DataBytes[1].Value = "FF";
            editor.AddVariable.Execute(null);
            editor.Variables[1].Name = "n";
            editor.DataBytes[1].BitValues[7].Value = "m";

            Assert.Equal("%%%%%%%%1111111%", parameter.FormulaInputItem.Data);
            Assert.Equal(new[] { ("n", 0, 7, UserVariableConfig.TypesEnum.Byte), ("m", 15, 15, UserVariableConfig.TypesEnum.Byte) },
                parameter.FormulaInputItem.UserVariablesConfig.Select(x => (x.Name, x.StartBit, x.EndBit, x.Type)));
            Assert.False(editor.AddVariable.CanExecute(null));
            editor.Variables[0].VariableType = VariableTypes.IntegerNumber;
            Assert.Equal(UserVariableConfig.TypesEnum.SByte, parameter.FormulaInputItem.UserVariablesConfig.First().Type);
            while (editor.AddByte.CanExecute(null))
                editor.AddByte.Execute(null);
            Assert.Equal(64, parameter.FormulaInputItem.Data.Length);
        }

        [Fact]
        public void Q5_ReceiveFormulaGivesExampleValueAndRange()
        {
            var rpm = Folder(Engine(), ParameterTypes.Receive).ComponetsList.OfType<LeafWithParameter>().Single(x => x.Name == "RPM").Parameter;
            var editor = new ReceiveParameterViewModel(rpm);
            editor.ExampleData = "05FF";
            Assert.Equal((10.0, false), (Convert.ToDouble(editor.ExampleValue), rpm.FormulaError));
            Assert.Equal((0.0, 510.0), (rpm.MinValue, rpm.MaxValue));

            editor.AutomaticMaxValue = false;
            editor.FormulaForm = "n*3";
            Assert.Equal((15.0, 0.0, 510.0), (Convert.ToDouble(editor.ExampleValue), rpm.MinValue, rpm.MaxValue));

            editor.FormulaForm = "n*";
            Assert.True(rpm.FormulaError);
            Assert.False(string.IsNullOrEmpty(rpm.FormulaErrorMessage));
            Assert.Equal(float.NaN, editor.ExampleValue);

            // A 64-bit natural variable reaches its top value.
            var wide = new ReceiveParameterViewModel(AddParameter(Root.ComponetsList[0], ParameterTypes.Receive, "Odometer").Parameter);
            for (int i = 0; i < 8; i++)
            {
                wide.AddByte.Execute(null);
                wide.DataBytes[i].Value = "n";
            }
            wide.FormulaForm = "n";
            Assert.Equal((0.0, (double)ulong.MaxValue), (wide.Parameter.MinValue, wide.Parameter.MaxValue));

            rpm.AutoClearTimeOut = 10;
            rpm.AutoClearTimeOut = 3;
            Assert.Equal(10u, rpm.AutoClearTimeOut);
        }

        [Fact]
        public void Q6_TransmitFormulaUserInputsAndInterval()
        {
            var speed = AddParameter(AddGroup("Engine"), ParameterTypes.Transmit, "Speed").Parameter;
            var editor = new TransmitParameterViewModel(speed);
            editor.AddByte.Execute(null);
            editor.DataBytes[0].Value = "N";
            editor.FormulaForm = "n*10";
            Assert.Equal(("N", "n*10", false), (editor.FormulaName, speed.FormulaInputItem.UserVariablesConfig.Single(x => x.Mode == VariableModes.Output).AdditionalInfo, speed.FormulaError));
            Assert.Equal("%%%%%%%%", speed.FormulaInputItem.Data);
            Assert.False(editor.AddVariable.CanExecute(null));
            Assert.Equal(100u, speed.SendingOptions.TimeInterval);

            editor.AddUserInputVariable.Execute(null);
            editor.AddUserInputVariable.Execute(null);
            Assert.False(editor.AddUserInputVariable.CanExecute(null));
            editor.DeleteUserInputVariable.Execute(editor.UserInputVariables[1]);
            editor.AddUserInputVariable.Execute(null);
            editor.UserInputVariables[2].Name = "n";
            Assert.Equal(new[] { "n", "p", "m" }, editor.UserInputVariables.Select(x => x.Name));

            editor.FormulaForm = "n*";
            Assert.True(speed.FormulaError);
            Assert.False(string.IsNullOrEmpty(speed.FormulaErrorMessage));
        }

        [Fact]
        public void Q7_DeleteCutCopyPasteAndSortTheTree()
        {
            var engine = Engine();
            var body = AddGroup("Body");
            var engineRx = Folder(engine, ParameterTypes.Receive);
            var rpm = engineRx.ComponetsList.Single(x => x.Name == "RPM");
            Assert.False(Commands.Delete.CanExecute(engineRx));
            Assert.False(Commands.Delete.CanExecute(Root));
            Assert.False(Commands.Copy.CanExecute(Root));
            Assert.False(Commands.Paste.CanExecute(body));

            Commands.Copy.Execute(rpm);
            Assert.Equal("RPM", Commands.CopiedElement.Name);
            Commands.Paste.Execute(body);
            Commands.Paste.Execute(engineRx);
            var copy = (LeafWithParameter)Folder(body, ParameterTypes.Receive).ComponetsList.Single();
            Assert.Equal(("RPM", body.Id, "n*2"), (copy.Name, (uint)copy.Parameter.Id, copy.Parameter.FormulaInputItem.Formula));
            Assert.Equal(new[] { "Oil", "RPM", "RPM 1" }, Names(engineRx));

            Commands.Cut.Execute(rpm);
            Commands.Paste.Execute(Folder(body, ParameterTypes.Transmit));
            Assert.Equal(new[] { "Oil", "RPM 1" }, Names(engineRx));
            Assert.Equal(new[] { "RPM", "RPM 1" }, Names(Folder(body, ParameterTypes.Receive)));

            engineRx.ComponetsList[1].Name = "ABS";
            Commands.Sort.Execute(engineRx);
            Assert.Equal(new[] { "ABS", "Oil" }, Names(engineRx));

            var oil = (LeafWithParameter)engineRx.ComponetsList[1];
            AfterDialog("RemoveComponent", oil, engineRx);
            Assert.Equal(new[] { "ABS" }, Names(engineRx));
            Assert.DoesNotContain(oil.Parameter, ParameterIdManager.Instance.ParametersOC);
        }

        [Fact]
        public void Q8_UndoAndRedoTreeEdits()
        {
            Assert.False(Commands.Undo.CanExecute(null));
            var rx = Folder(AddGroup("Engine"), ParameterTypes.Receive);
            var rpm = AddParameter(rx, ParameterTypes.Receive, "RPM");
            ulong id = rpm.Parameter.Id;
            Commands.Cut.Execute(rpm);
            Assert.False(Commands.Redo.CanExecute(null));

            Commands.Undo.Execute(null);
            Assert.Same(rx, rpm.Parent);
            Assert.Same(rpm.Parameter, ParameterIdManager.Instance.Parameters[id]);
            Commands.Undo.Execute(null);
            Assert.Empty(rx.ComponetsList);
            Assert.False(ParameterIdManager.Instance.Parameters.ContainsKey(id));
            Commands.Redo.Execute(null);
            Assert.Equal(new[] { "RPM" }, Names(rx));
            Assert.True(Commands.Redo.CanExecute(null));

            AddParameter(rx, ParameterTypes.Receive, "Oil");
            Assert.False(Commands.Redo.CanExecute(null));
        }

        [Fact]
        public void Q9_ExportAGroupAndImportItOnTheRoot()
        {
            var engine = Engine();
            string file = Path.Combine(program.Folder, "engine.xml");
            // Export, after its save dialog.
            var exporter = new ComponentSaver("Parameters") { Component = engine };
            exporter.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
            var saver = new XMLSaver(file, "config");
            saver.Add(exporter);
            Assert.True(saver.Save());

            // Import, after its open dialog.
            var importer = new ComponentSaver("Parameters");
            importer.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
            importer.AdditionalComponentSavers.Add(new SpecializedCompositeSaver());
            saver = new XMLSaver(file, "config");
            saver.Add(importer);
            saver.Read();
            AfterDialog("PutComponent", importer.Component, Root);

            Assert.Equal(new[] { "Engine", "Engine 1" }, Names(Root));
            var copy = (SpecializedComposite)Root.ComponetsList[1];
            Assert.NotEqual(engine.Id, copy.Id);
            Assert.Equal(new[] { "Oil", "RPM" }, Names(Folder(copy, ParameterTypes.Receive)));
            var rpm = Folder(copy, ParameterTypes.Receive).ComponetsList.OfType<LeafWithParameter>().Last().Parameter;
            Assert.Equal(("11111101000b", "%%%%%%%%11111111", "n*2", copy.Id), (rpm.FormulaInputItem.Header, rpm.FormulaInputItem.Data, rpm.FormulaInputItem.Formula, (uint)rpm.Id));
            Assert.Equal("n*10", Folder(copy, ParameterTypes.Transmit).ComponetsList.OfType<LeafWithParameter>().Single()
                .Parameter.FormulaInputItem.UserVariablesConfig.Single(x => x.Mode == VariableModes.Output).AdditionalInfo);
            Assert.Same(copy, Commands.SelectedItem);

            // Importing the "RX" part on a leaf merges its parameters into the leaf's part.
            AfterDialog("PutComponent", Folder(copy, ParameterTypes.Receive).Clone(), Folder(engine, ParameterTypes.Receive).ComponetsList[0]);
            Assert.Equal(new[] { "Oil", "Oil 1", "RPM", "RPM 1" }, Names(Folder(engine, ParameterTypes.Receive)));
        }

        [Fact]
        public void ParameterTreeSavedInTheConfigurationReadsBackWithTheSameIds()
        {
            Engine();
            AddGroup("Body");
            Commands.Sort.Execute(Root);
            Assert.True(program.XmlSaver.Save());
            string Tree(Component c) => c switch
            {
                LeafWithParameter l => $"{l.Name}#{l.Parameter.Id}:{l.Parameter.Type}:{l.Parameter.FormulaInputItem.Header}:{l.Parameter.FormulaInputItem.Data}:{l.Parameter.FormulaInputItem.Formula}:"
                    + string.Join(",", l.Parameter.FormulaInputItem.UserVariablesConfig.Select(v => $"{v.Name}/{v.Mode}/{v.StartBit}-{v.EndBit}/{v.AdditionalInfo}")),
                SpecializedComposite s => $"{s.Name}#{s.Id}:{s.Type}[{string.Join(";", s.ComponetsList.Select(Tree))}]",
                Composite g => $"{g.Name}[{string.Join(";", g.ComponetsList.Select(Tree))}]",
                _ => "?"
            };
            string saved = Tree(Root);
            ParameterIdManager.Instance.Clear();
            CompositeIdManager.Instance.Clear();

            using var restarted = new ProgramFixture(program.Folder);
            Assert.Equal(saved, Tree(restarted.ParametersModel.MainComponent));
            Assert.Equal(3, ParameterIdManager.Instance.Parameters.Count);
        }
    }
}
