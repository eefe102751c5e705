/*
 * Exercises the parameters panel as the program's panel factory builds it. It covers groups with
 * RX and TX parts, receive and transmit parameters with their header, data and formula editors,
 * tree editing with undo and redo, and export and import through XMLSaver. Parameter and group ids
 * come from the singletons ParameterIdManager and CompositeIdManager, which outlive a test, so
 * Dispose clears them. Steps that normally follow a message box or file dialog are run by calling
 * the private method through reflection. Most tests start from Engine(), one group holding two
 * receive parameters and one transmit parameter.
 */
using System.Reflection;
using Calmelia.CanSnifferFormula;
using OblaLia.XMLLibrary;
using Xunit;
using Modes = Calmelia.CanSnifferFormula.UserVariableConfig.VariableModes;
using static CanSnifferWPF.ParameterTypes;

namespace CanSnifferWPF.Tests
{
    // The parameters panel: the parameter tree and its commands, the receive and transmit editors, export/import.
    public class ParametersTests : IDisposable
    {
        private readonly ProgramFixture program = new ProgramFixture();
        private readonly ParametersCompositeViewModel panel;

        public ParametersTests()
        {
            // As SwitchPanelViewModel.CreateParametersPanel does.
            panel = (ParametersCompositeViewModel)new ParametersCompositeViewModelFactory
                { ParametersModel = program.ParametersModel, Saver = program.XmlSaver }.Create();
        }

        public void Dispose()
        {
            program.Dispose();
            // The fixture is disposed before its folder is deleted.
            Directory.Delete(program.Folder, true);
            // Without these two calls, ids registered by one test would still be held by the
            // singletons in the next.
            ParameterIdManager.Instance.Clear();
            CompositeIdManager.Instance.Clear();
        }

        /// <summary>
        /// Every helper works on this one instance, so SelectedItem always holds the item added
        /// last.
        /// </summary>
        private ParameterCommandsViewModel Commands => panel.CompositeViewModel;
        private Composite Root => panel.ParametersModel.MainComponent;

        private SpecializedComposite AddGroup(string name)
        {
            Commands.AddComposite.Execute(Root);
            // AddComposite selects the group it creates, which is how the new group is found.
            var group = (SpecializedComposite)Commands.SelectedItem;
            group.Name = name;
            return group;
        }

        private LeafWithParameter AddParameter(Component target, ParameterTypes type, string name)
        {
            (type == Receive ? Commands.AddReceiveParameter : Commands.AddTransmitParameter).Execute(target);
            // The add command selects the new leaf, whether the target was a group or one of its
            // parts.
            var leaf = (LeafWithParameter)Commands.SelectedItem;
            leaf.Name = name;
            return leaf;
        }

        /// <summary>
        /// Single throws unless the group has exactly one part of the type.
        /// </summary>
        private static SpecializedComposite Part(Composite group, ParameterTypes type) =>
            group.ComponetsList.OfType<SpecializedComposite>().Single(x => x.Type == type);

        /// <summary>
        /// Index 1 of Engine's RX part is RPM although Oil is added after it. The tests therefore
        /// expect a part's children in name order.
        /// </summary>
        private static Parameter Param(Composite part, int index) => ((LeafWithParameter)part.ComponetsList[index]).Parameter;

        private static string[] Names(Composite composite) => composite.ComponetsList.Select(x => x.Name).ToArray();

        // The step a command takes right after its message box or file dialog.
        private void AfterDialog(string method, params object[] args) =>
            typeof(ParameterCommandsViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Commands, args);

        // Group "Engine": receive "Oil" and "RPM" (header 7E8, byte 1 = n, byte 2 = FF, n*2), transmit "Speed" (byte N, n*10).
        private SpecializedComposite Engine()
        {
            var engine = AddGroup("Engine");
            var rpm = new ReceiveParameterViewModel(AddParameter(engine, Receive, "RPM").Parameter);
            // Header 7E8 is written into the parameter as 11 header bits.
            rpm.Header.ByteHeader = "7E8";
            rpm.AddByte.Execute(null);
            rpm.AddByte.Execute(null);
            // Byte 0 becomes the variable n, and byte 1 is the constant FF.
            rpm.DataBytes[0].Value = "n";
            rpm.DataBytes[1].Value = "FF";
            rpm.FormulaForm = "n*2";
            AddParameter(engine, Receive, "Oil");
            // The transmit editor's single byte is the output variable N.
            var speed = new TransmitParameterViewModel(AddParameter(engine, Transmit, "Speed").Parameter);
            speed.AddByte.Execute(null);
            speed.DataBytes[0].Value = "N";
            speed.FormulaForm = "n*10";
            return engine;
        }

        [Fact]
        public void Q1_AddGroupMakesUniquelyNamedGroupsWithRxAndTxParts()
        {
            // AddComposite needs a target.
            Assert.False(Commands.AddComposite.CanExecute(null));
            Commands.AddComposite.Execute(Root);
            Commands.AddComposite.Execute(Root);

            var groups = Root.ComponetsList.Cast<SpecializedComposite>().ToList();
            // The second group gets " 1" appended to keep names unique, and the new group is
            // selected.
            Assert.Equal(new[] { Properties.Resources.NewGroup, Properties.Resources.NewGroup + " 1" }, groups.Select(x => x.Name));
            Assert.Same(groups[1], Commands.SelectedItem);
            Assert.NotEqual(groups[0].Id, groups[1].Id);
            foreach (var group in groups)
                Assert.Equal(new[] { (Receive, "RX", group.Id), (Transmit, "TX", group.Id) },
                    group.ComponetsList.Cast<SpecializedComposite>().Select(x => (x.Type, x.Name, x.Id)));
        }

        [Fact]
        public void Q2_AddParameterGoesIntoTheMatchingPartWithItsStartingFormula()
        {
            var engine = AddGroup("Engine");
            // Receive parameters cannot go onto the root, and AddParameterCommand does not accept
            // a group.
            Assert.False(Commands.AddReceiveParameter.CanExecute(Root) || Commands.AddParameterCommand.CanExecute(engine));

            var rpm = AddParameter(Part(engine, Transmit), Receive, "RPM");
            rpm.Name = "";
            // The empty name is refused, so the leaf stays "RPM". AddParameterCommand on a
            // parameter adds a default-named sibling in the same part, which sorts first.
            Commands.AddParameterCommand.Execute(rpm);
            var speed = AddParameter(engine, Transmit, "Speed");

            Assert.Equal((Properties.Resources.NewParameter, "RPM", Part(engine, Transmit)), (Names(rpm.Parent)[0], Names(rpm.Parent)[1], speed.Parent));
            var rx = rpm.Parameter.FormulaInputItem;
            // A new receive parameter starts with 11 zero header bits and one SystemInput
            // variable. A transmit one starts with user input "n" and output "N", whose formula is
            // "n".
            Assert.Equal(("00000000000b", Modes.SystemInput), (rx.Header, rx.UserVariablesConfig.Single().Mode));
            Assert.Equal(new[] { ("n", Modes.UserInput, "n"), ("N", Modes.Output, "n") },
                speed.Parameter.FormulaInputItem.UserVariablesConfig.Select(x => (x.Name, x.Mode, x.AdditionalInfo)));
            // The cast keeps the low 32 bits of the 64-bit parameter id, which must equal the
            // group's id.
            Assert.Equal(engine.Id, (uint)ParameterIdManager.Instance.Parameters[rpm.Parameter.Id].Id);
        }

        [Fact]
        public void Q3_HeaderHexAndBitsStayInStep()
        {
            var parameter = AddParameter(AddGroup("Engine"), Receive, "RPM").Parameter;
            var header = new ReceiveParameterViewModel(parameter).Header;

            header.ByteHeader = "7E8";
            // 0x7E8 is 11111101000 in binary, 11 valid bits.
            Assert.Equal(("11111101000b", 11), (parameter.FormulaInputItem.Header, header.BitValues.Count(x => x.IsValid)));
            header.BitValues.Single(x => x.Id == 4).Value = "?";
            // An empty or "-" ByteHeader leaves the bits as they are, with the "?" bit kept as '%'
            // in the pattern.
            header.ByteHeader = "";
            header.ByteHeader = "-";
            Assert.Equal(("1111110%000b", "-"), (parameter.FormulaInputItem.Header, header.ByteHeader));

            header.LongHeader = true;
            header.ByteHeader = "18DAF110";
            // A long header gets an "l" prefix and 29 bits, with 0x18DAF110 padded on the left to
            // that width.
            Assert.Equal(("l" + Convert.ToString(0x18DAF110, 2).PadLeft(29, '0') + "b", 29), (parameter.FormulaInputItem.Header, header.BitValues.Count(x => x.IsValid)));
        }

        [Fact]
        public void Q4_DataBytesAndVariablesMakeTheDataPattern()
        {
            var rpm = Param(Part(Engine(), Receive), 1);
            var editor = new ReceiveParameterViewModel(rpm);
            Assert.Equal(new[] { "n", "FF" }, editor.DataBytes.Select(x => x.Value));
            editor.AddVariable.Execute(null);
            // Only one variable can be added beside n.
            Assert.False(editor.AddVariable.CanExecute(null));
            // A duplicate name is refused, so the new variable keeps "m".
            editor.Variables[1].Name = "n";
            editor.DataBytes[1].BitValues[7].Value = "m";
            editor.Variables[0].VariableType = VariableTypes.IntegerNumber;
            // Byte 0 is n (eight '%'), and byte 1 is FF with its highest bit taken by m, giving
            // "1111111%".
            Assert.Equal("%%%%%%%%1111111%", rpm.FormulaInputItem.Data);
            // IntegerNumber turns the 8-bit n into SByte, while m stays a one-bit Byte at bit 15.
            Assert.Equal(new[] { ("n", 0, 7, UserVariableConfig.TypesEnum.SByte), ("m", 15, 15, UserVariableConfig.TypesEnum.Byte) },
                rpm.FormulaInputItem.UserVariablesConfig.Select(x => (x.Name, x.StartBit, x.EndBit, x.Type)));
            while (editor.AddByte.CanExecute(null))
                editor.AddByte.Execute(null);
            // Bytes can be added up to eight, giving 64 pattern characters.
            Assert.Equal(64, rpm.FormulaInputItem.Data.Length);
        }

        [Fact]
        public void Q5_ReceiveFormulaGivesExampleValueAndRange()
        {
            var rpm = Param(Part(Engine(), Receive), 1);
            var editor = new ReceiveParameterViewModel(rpm);
            editor.ExampleData = "05FF";
            // Example bytes 05 FF give n = 5 and 5 × 2 = 10. The range follows n from 0 to 255,
            // giving 0 to 510.
            Assert.Equal((10.0, false, 0.0, 510.0), (Convert.ToDouble(editor.ExampleValue), rpm.FormulaError, rpm.MinValue, rpm.MaxValue));

            editor.AutomaticMaxValue = false;
            editor.FormulaForm = "n*3";
            // With the automatic maximum off, a new formula changes the example value, 5 × 3 = 15,
            // but not the stored range.
            Assert.Equal((15.0, 0.0, 510.0), (Convert.ToDouble(editor.ExampleValue), rpm.MinValue, rpm.MaxValue));

            editor.FormulaForm = "n*";
            Assert.True(rpm.FormulaError && !string.IsNullOrEmpty(rpm.FormulaErrorMessage));
            // An unparsable formula sets FormulaError with a message and makes the example value
            // NaN.
            Assert.Equal(float.NaN, editor.ExampleValue);

            // 64-bit natural variable
            var wide = new ReceiveParameterViewModel(AddParameter(Root.ComponetsList[0], Receive, "Odometer").Parameter);
            for (int i = 0; i < 8; i++)
            {
                wide.AddByte.Execute(null);
                wide.DataBytes[i].Value = "n";
            }
            wide.FormulaForm = "n";
            // Eight bytes of n make a 64-bit natural variable whose range reaches ulong.MaxValue.
            Assert.Equal((0.0, (double)ulong.MaxValue), (wide.Parameter.MinValue, wide.Parameter.MaxValue));

            rpm.AutoClearTimeOut = 10;
            rpm.AutoClearTimeOut = 3;
            // The value 3 is refused, so 10 is kept.
            Assert.Equal(10u, rpm.AutoClearTimeOut);
        }

        [Fact]
        public void Q6_TransmitFormulaUserInputsAndInterval()
        {
            var speed = Param(Part(Engine(), Transmit), 0);
            var editor = new TransmitParameterViewModel(speed);
            var output = speed.FormulaInputItem.UserVariablesConfig.Single(x => x.Mode == Modes.Output);
            // The transmit editor shows the output's formula "n*10" over bits 0 to 7, and the
            // formula parses.
            Assert.Equal(("N", "n*10", "n*10", 0, 7, false), (editor.FormulaName, editor.FormulaForm, output.AdditionalInfo, output.StartBit, output.EndBit, speed.FormulaError));
            // Transmit parameters take no further data variables.
            Assert.False(editor.AddVariable.CanExecute(null));

            editor.AddUserInputVariable.Execute(null);
            editor.AddUserInputVariable.Execute(null);
            // Two more user inputs can be added beside n, and then no more.
            Assert.False(editor.AddUserInputVariable.CanExecute(null));
            editor.DeleteUserInputVariable.Execute(editor.UserInputVariables[1]);
            editor.AddUserInputVariable.Execute(null);
            editor.UserInputVariables[2].Name = "n";
            // The deleted input's name is handed to the next one added. Renaming the third to the
            // existing "n" is refused, so it keeps "m".
            Assert.Equal(new[] { "n", "p", "m" }, editor.UserInputVariables.Select(x => x.Name));

            editor.FormulaForm = "n*";
            Assert.True(speed.FormulaError && !string.IsNullOrEmpty(speed.FormulaErrorMessage));
        }

        [Fact]
        public void Q7_DeleteCutCopyAndPasteInTheTree()
        {
            var engine = Engine();
            var body = AddGroup("Body");
            var engineRx = Part(engine, Receive);
            var rpm = engineRx.ComponetsList[1];
            // Parts and the root cannot be deleted, the root cannot be copied, and nothing can be
            // pasted before a copy.
            Assert.False(Commands.Delete.CanExecute(engineRx) || Commands.Delete.CanExecute(Root) || Commands.Copy.CanExecute(Root) || Commands.Paste.CanExecute(body));
            Commands.Copy.Execute(rpm);
            Commands.Paste.Execute(body);
            Commands.Paste.Execute(engineRx);
            var copy = Param(Part(body, Receive), 0);
            // A copy pasted into another group keeps its name and formula and takes that group's
            // id.
            Assert.Equal(("RPM", body.Id, "n*2"), (copy.Name, (uint)copy.Id, copy.FormulaInputItem.Formula));
            // Pasted into its own part, the copy is renamed "RPM 1".
            Assert.Equal(new[] { "Oil", "RPM", "RPM 1" }, Names(engineRx));

            Commands.Cut.Execute(rpm);
            Commands.Paste.Execute(Part(body, Transmit));
            // A receive parameter pasted onto a TX part goes to the group's RX part. There the
            // plain "RPM" name is free, so it keeps it.
            Assert.Equal(new[] { "RPM", "RPM 1" }, Names(Part(body, Receive)));

            var oil = Param(engineRx, 0);
            AfterDialog("RemoveComponent", engineRx.ComponetsList[0], engineRx);
            Assert.Equal(new[] { "RPM 1" }, Names(engineRx));
            // RemoveComponent also removes the parameter from ParameterIdManager.
            Assert.DoesNotContain(oil, ParameterIdManager.Instance.ParametersOC);
        }

        [Fact]
        public void Q8_UndoAndRedoTreeEdits()
        {
            Assert.False(Commands.Undo.CanExecute(null));
            var rx = Part(AddGroup("Engine"), Receive);
            var rpm = AddParameter(rx, Receive, "RPM");
            ulong id = rpm.Parameter.Id;
            Commands.Cut.Execute(rpm);

            Commands.Undo.Execute(null);
            // The first undo reverses the cut, and the second reverses the add, releasing the
            // parameter's id.
            Assert.Same(rx, rpm.Parent);
            Commands.Undo.Execute(null);
            Assert.Empty(rx.ComponetsList);
            Assert.False(ParameterIdManager.Instance.Parameters.ContainsKey(id));
            Commands.Redo.Execute(null);
            Assert.Equal(new[] { "RPM" }, Names(rx));
            // The redo of the cut is still available after redoing the add.
            Assert.True(Commands.Redo.CanExecute(null));

            AddParameter(rx, Receive, "Oil");
            // A new edit clears the redo history.
            Assert.False(Commands.Redo.CanExecute(null));
        }

        [Fact]
        public void Q8_UndoneGroupsAndParametersKeepTheirGroupIds()
        {
            // A top-level group added, undone and redone holds its id: a pasted copy gets another.
            var engine = AddGroup("Engine");
            Commands.Undo.Execute(null);
            Commands.Redo.Execute(null);
            Commands.Copy.Execute(engine);
            Commands.Paste.Execute(Root);
            Assert.NotEqual(engine.Id, ((SpecializedComposite)Root.ComponetsList.Single(x => x.Name == "Engine 1")).Id);

            // The parameters window edits the same tree with its own history: a parameter cut in the
            // panel, whose id a paste in the window took, comes back by undo with an id of its group.
            var rx = Part(engine, Receive);
            var rpm = AddParameter(rx, Receive, "RPM");
            // Built on the same ParametersModel and saver but with its own Commands instance.
            var window = new ParametersCompositeViewModel(program.ParametersModel, program.XmlSaver).CompositeViewModel;
            window.Copy.Execute(rpm);
            Commands.Cut.Execute(rpm);
            window.Paste.Execute(rx);
            Commands.Undo.Execute(null);
            Assert.Equal((rx, engine.Id), (rpm.Parent, (uint)rpm.Parameter.Id));
        }

        [Fact]
        public void Q9_ExportAGroupAndImportItOnTheRoot()
        {
            var engine = Engine();
            // Both the export and the import use engine.xml in the fixture's folder with a
            // "config" root. Only the importer also gets a SpecializedCompositeSaver.
            XMLSaver File(ComponentSaver section)
            {
                var file = new XMLSaver(Path.Combine(program.Folder, "engine.xml"), "config");
                section.AdditionalComponentSavers.Add(new LeafWithParameterSaver());
                file.Add(section);
                return file;
            }
            // Export and import, each after its file dialog.
            Assert.True(File(new ComponentSaver("Parameters") { Component = engine }).Save());
            var importer = new ComponentSaver("Parameters");
            importer.AdditionalComponentSavers.Add(new SpecializedCompositeSaver());
            File(importer).Read();
            // Put on the root, the imported group is renamed "Engine 1" and gets a new id.
            AfterDialog("PutComponent", importer.Component, Root);

            Assert.Equal(new[] { "Engine", "Engine 1" }, Names(Root));
            var copy = (SpecializedComposite)Root.ComponetsList[1];
            Assert.NotEqual(engine.Id, copy.Id);
            Assert.Equal(new[] { "Oil", "RPM" }, Names(Part(copy, Receive)));
            var rpm = Param(Part(copy, Receive), 1);
            // The parameter's header, data pattern ("n" then FF) and formula survive the round
            // trip, and its id is based on the new group's id.
            Assert.Equal(("11111101000b", "%%%%%%%%11111111", "n*2", copy.Id), (rpm.FormulaInputItem.Header, rpm.FormulaInputItem.Data, rpm.FormulaInputItem.Formula, (uint)rpm.Id));

            // The "RX" part imported on a parameter merges into that parameter's part.
            AfterDialog("PutComponent", Part(copy, Receive).Clone(), Part(engine, Receive).ComponetsList[0]);
            // The incoming Oil and RPM take " 1" names beside the existing ones.
            Assert.Equal(new[] { "Oil", "Oil 1", "RPM", "RPM 1" }, Names(Part(engine, Receive)));
        }

        [Fact]
        public void ParameterTreeSavedInTheConfigurationReadsBackWithTheSameIds()
        {
            Engine();
            AddGroup("Body");
            // Sorting before the save fixes the tree order the XML is compared in.
            Commands.Sort.Execute(Root);
            Assert.True(program.XmlSaver.Save());
            string Tree() => System.Xml.Linq.XDocument.Load(program.XmlSaver.FileName).Root.Element("Parameters").ToString();
            string saved = Tree();
            // Clearing the id managers makes the restart register every id again from the file.
            ParameterIdManager.Instance.Clear();
            CompositeIdManager.Instance.Clear();

            using var restarted = new ProgramFixture(program.Folder);
            Assert.True(restarted.XmlSaver.Save());
            // Reading and saving again must give the identical Parameters section. The three
            // parameters are Oil, RPM and Speed.
            Assert.Equal(saved, Tree());
            Assert.Equal(3, ParameterIdManager.Instance.Parameters.Count);
        }
    }
}
