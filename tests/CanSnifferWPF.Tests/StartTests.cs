/*
 * Checks that a configuration survives save as, load, new, quick save and a program restart,
 * driving the models and panel view models that a ProgramFixture builds. Fill enters input through
 * the panels' view models, and State flattens what the models then hold into one string that the
 * tests compare with Filled or Empty. LoadAsTheCommandDoes replays the clear, read and reload
 * steps of a load. A restart is one fixture disposed and a new one opened on the same folder, so
 * config.txt and the saved XML files carry over between the two.
 */
using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs S1 (resume the last session at start) and C1–C4 (save as, load, new, quick save), through the
    // models and the terminal panels' view models as WindowBase and MainViewModelFactory join them. Where a
    // command opens a file dialog or asks a question, the test makes the calls the command makes after it.
    public class StartTests
    {
        // Real input through the panels' view models: a sender, a filter, a formula and a parameter.
        private static void Fill(ProgramFixture program, MainViewModel main, string parameterName)
        {
            // The test then takes the last StandardSendRunner in the collection as the one just
            // added, so this relies on the add appending at the end.
            main.SendersWithParametersViewModel.AddCommand.Execute(null);
            var sender = program.MainModel.SendersList.Collection.OfType<StandardSendRunner>().Last();
            sender.Header = "7DF";
            sender.Data = "02 01 0C";
            // Two filter lines. The first becomes header 7E8, data "04 41 %", comment "rpm". The
            // leading ';' of the second yields a filter that is not in use, with header 7DF and
            // empty data and comment, which State renders as ";7DF ;".
            main.FiltersViewModel.Text = "7E8 04 41 %;rpm\n;7DF";
            // Set after the text so it is not overwritten; S1 checks that Reject survives a
            // restart.
            main.FiltersViewModel.SoftwareFilters.FilterType = SoftwareFilterType.Reject;
            main.FormulaManagerViewModel.AddCommand.Execute(null);
            // As with the sender, the new formula is taken as the last item.
            var formula = program.MainModel.FormulaManager.FormulaItems.Last().FormulaInputItem;
            formula.Header = "7E8";
            formula.Formula = "n*2";
            // The parameter goes straight into the model, not through a view model. Its name
            // varies per call so that C2 and C4 can tell a saved "RPM" from a later "Speed".
            program.ParametersModel.MainComponent.Add(new LeafWithParameter(new Parameter { Name = parameterName }));
        }

        // What the user sees of the configuration, in one line.
        private static string State(ProgramFixture program) => string.Join(" | ",
            string.Join(",", program.MainModel.SendersList.Collection.OfType<StandardSendRunner>().Select(x => x.Header + "/" + x.Data)),
            string.Join(",", program.MainModel.SoftwareFilters.Filters.Select(x => $"{(x.IsUsed ? "" : ";")}{x.Header} {x.Data};{x.Comment}")),
            string.Join(",", program.MainModel.FormulaManager.FormulaItems.Select(x => x.FormulaInputItem.Header + "=" + x.FormulaInputItem.Formula)),
            program.ParametersModel.MainComponent.Name + ":" + string.Join(",", program.ParametersModel.MainComponent.GetAllLeafNodes<LeafWithParameter>().Select(x => x.Name)));

        /// <summary>
        /// State after Fill with "RPM": one sender "7DF/02 01 0C", the two filters, one formula
        /// "7E8=n*2", and the root group "Parameter Group" holding the leaf RPM.
        /// </summary>
        private const string Filled = "7DF/02 01 0C | 7E8 04 41 %;rpm,;7DF ; | 7E8=n*2 | Parameter Group:RPM";
        /// <summary>
        /// Three empty lists joined by " | ", followed by the root group name with no leaves after
        /// the colon.
        /// </summary>
        private const string Empty = " |  |  | Parameter Group:";

        // ConfigViewModel.Load after its dialog (question "save changes?" answered No): clear, read the
        // chosen file, reload. SwitchPanelViewModel.Reload only rebuilds the shown WPF panel.
        private static void LoadAsTheCommandDoes(ProgramFixture program, string fileName)
        {
            // Clear runs on every reloadable before Read, so the file is read into emptied models.
            // Reload runs after Read, so the view models pick up what was read.
            var reloadables = program.MainViewModelFactory.ReloadableList;
            reloadables.ForEach(x => x.Clear());
            program.XmlSaver.FileName = fileName;
            program.XmlSaver.Read();
            // ToList is needed because ForEach is a List method, not one on the filtered sequence.
            reloadables.Where(x => !(x is SwitchPanelViewModel)).ToList().ForEach(x => x.Reload());
        }

        [Fact]
        public void S1_LastSavedFileComesBackAtStartAndWithoutConfigTxtConfigXmlIsUsed()
        {
            string folder;
            // First run: a fresh fixture starts Empty, is filled and is saved under session.xml.
            using (var program = new ProgramFixture())
            {
                folder = program.Folder;
                Assert.Equal(Empty, State(program));
                Fill(program, program.CreateMainViewModel(), "RPM");
                program.XmlSaver.FileName = Path.Combine(folder, "session.xml");
                Assert.True(program.XmlSaver.Save());
            }
            // Second run on the same folder: the fixture reopens session.xml as the last saved
            // file. The restored content must not count as an unsaved change.
            using (var program = new ProgramFixture(folder))
            {
                Assert.Equal(Path.Combine(folder, "session.xml"), program.XmlSaver.FileName);
                Assert.Equal(Filled, State(program));
                Assert.Equal(SoftwareFilterType.Reject, program.MainModel.SoftwareFilters.FilterType);
                Assert.False(program.Tracker.UnsavedChanges);
            }
            // With config.txt gone and a minimal config.xml present, start falls back to
            // config.xml. Because that file holds only an empty Responders element, the state is
            // Empty.
            File.Delete(Path.Combine(folder, "config.txt"));
            File.WriteAllText(Path.Combine(folder, "config.xml"), "<config><Responders /></config>");
            using (var program = new ProgramFixture(folder))
            {
                Assert.Equal(Path.Combine(folder, "config.xml"), program.XmlSaver.FileName);
                Assert.Equal(Empty, State(program));
            }
        }

        [Fact]
        public void C1_SaveAsWritesEverySectionAndTheDeviceDescriptionsUnderTheChosenName()
        {
            using var program = new ProgramFixture();
            var main = program.CreateMainViewModel();
            var config = main.ConfigViewModel;
            Fill(program, main, "RPM");
            // The view-model input marks the configuration as changed before any save.
            Assert.True(program.Tracker.UnsavedChanges);
            program.BasicModel.UserDescriptionXMlSaver.FileName = Path.Combine(program.Folder, "devices.xml");

            // The steps Save as takes after its dialog: name the file, save the configuration,
            // then save the device descriptions.
            config.Saver.FileName = Path.Combine(program.Folder, "test1.xml");
            config.Saver.Save();
            config.UserDescriptionSaver.Save();

            // A successful save clears the unsaved-changes flag.
            Assert.False(program.Tracker.UnsavedChanges);
            var saved = System.Xml.Linq.XDocument.Load(config.Saver.FileName).Root;
            Assert.Equal("config", saved.Name.LocalName);
            // Each of these twelve sections must be a direct child of the root, even sections that
            // Fill never touched.
            foreach (var section in new[] { "MultiFrame", "LoopRunner", "Responders", "CommunicationSettings", "SoftwareFilters", "Formulas", "DisplaySettings",
                                            "SendersSettings", "DataGridSettings", "Parameters", "PanelViews", "TerminalDictionary" })
                Assert.Contains(saved.Elements(), x => x.Name.LocalName == section);
            Assert.Contains("02 01 0C", saved.ToString());
            Assert.True(File.Exists(Path.Combine(program.Folder, "devices.xml")));
            // The first line of config.txt records the last saved file; S1 shows start reading it
            // back.
            Assert.Equal(config.Saver.FileName, File.ReadAllLines(Path.Combine(program.Folder, "config.txt"))[0]);

            // A file that cannot be written: the save throws (Save as shows its error) and the old file stays.
            string before = File.ReadAllText(config.Saver.FileName);
            // The folder does not exist, so the write fails.
            config.Saver.FileName = Path.Combine(program.Folder, "no such folder", "test2.xml");
            Assert.ThrowsAny<Exception>(() => config.Saver.Save());
            // The failed save leaves the earlier file untouched.
            Assert.Equal(before, File.ReadAllText(Path.Combine(program.Folder, "test1.xml")));
            // config.txt still names test1.xml, so a failed save does not change which file is
            // reopened at start.
            Assert.EndsWith("test1.xml", File.ReadAllLines(Path.Combine(program.Folder, "config.txt"))[0]);
        }

        [Fact]
        public void C2_LoadReplacesEverythingWithTheFilesContent()
        {
            using var program = new ProgramFixture();
            var main = program.CreateMainViewModel();
            Fill(program, main, "RPM");
            var first = Path.Combine(program.Folder, "first.xml");
            program.XmlSaver.FileName = first;
            Assert.True(program.XmlSaver.Save());
            // Replaces the filter text with different content before a second Fill adds another
            // sender, another formula and a "Speed" parameter.
            main.FiltersViewModel.Text = "123;456";
            Fill(program, main, "Speed");
            Assert.True(program.Tracker.UnsavedChanges);

            // Loads first.xml over the changed state.
            LoadAsTheCommandDoes(program, first);

            // Exactly Filled: the second sender, formula and Speed parameter are gone, not merged
            // with the file's content.
            Assert.Equal(Filled, State(program));
            Assert.False(program.Tracker.UnsavedChanges);
        }

        [Fact]
        public void C3_NewConfigurationStartsEmptyOrKeepsTheCurrentSettingsUnderTheNewName()
        {
            string folder;
            using (var program = new ProgramFixture())
            {
                folder = program.Folder;
                var main = program.CreateMainViewModel();
                Fill(program, main, "RPM");

                // "Keep the current settings?" Yes: the same content under the new name.
                main.ConfigViewModel.Saver.FileName = Path.Combine(folder, "copy.xml");
                main.ConfigViewModel.Saver.Save();
                // No: every reloadable part is cleared and reloaded, then saved under the new name.
                program.MainViewModelFactory.ReloadableList.ForEach(x => x.Clear());
                program.MainViewModelFactory.ReloadableList.Where(x => !(x is SwitchPanelViewModel)).ToList().ForEach(x => x.Reload());
                main.ConfigViewModel.Saver.FileName = Path.Combine(folder, "new.xml");
                main.ConfigViewModel.Saver.Save();
                // After the No path the state is Empty, and new.xml is the last saved file.
                Assert.Equal(Empty, State(program));
            }
            // The restart opens new.xml, the file named last, so it is Empty. Loading copy.xml
            // then shows that the Yes path kept the filled content.
            using (var program = new ProgramFixture(folder))
            {
                Assert.Equal(Empty, State(program));
                program.CreateMainViewModel();
                LoadAsTheCommandDoes(program, Path.Combine(folder, "copy.xml"));
                Assert.Equal(Filled, State(program));
            }
        }

        [Fact]
        public void C4_QuickSaveOverwritesTheCurrentFile()
        {
            string folder;
            using (var program = new ProgramFixture())
            {
                folder = program.Folder;
                var main = program.CreateMainViewModel();
                Fill(program, main, "Speed");
                // Quick save through the save button writes the current file while the parameter
                // is still named "Speed".
                main.SaveCommandViewModel.Save.Execute(null);
                // Renames the parameter in the model, so the restart shows "RPM" only if the next
                // save writes again.
                program.ParametersModel.MainComponent.GetAllLeafNodes<LeafWithParameter>().Single().Name = "RPM";
                // The parameters panel's own save button, on a view model built over the same
                // XmlSaver. The restart check shows that it rewrote the whole configuration with
                // "RPM", not just the parameters.
                new ParametersCompositeViewModel(program.ParametersModel, program.XmlSaver).SaveViewModel.Save.Execute(null);
                Assert.False(program.Tracker.UnsavedChanges);
            }
            // Restart on the same folder; every part except the renamed parameter comes from the
            // first quick save.
            using (var program = new ProgramFixture(folder))
                Assert.Equal(Filled, State(program));
        }
    }
}
