/*
 * Checks the interface language and the shipped ReadMe. Setting DisplaySettings.LanguageVersion
 * must switch the resource texts at once and be written by XmlSaver. A second ProgramFixture on
 * the same folder must restore it, even with the UI culture set to English first.
 */
using System.Globalization;
using System.Reflection;
using Xunit;

namespace CanSnifferWPF.Tests
{
    /// <summary>
    /// S5 (the interface language through DisplaySettings, kept in the configuration) and S4 (ReadMe.txt
    /// beside the program, where HyperLinkViewModel opens it from).
    /// </summary>
    public class LanguageTests
    {
        [Fact]
        public void ChosenLanguageSetsTheTextsBothWaysAndSurvivesASaveAndRead()
        {
            // The language switch can leave CurrentUICulture and DefaultThreadCurrentUICulture
            // changed for the whole process. Both are put back in finally so later tests read
            // resources in their own culture.
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                string folder;
                using (var program = new ProgramFixture())
                {
                    folder = program.Folder;
                    var settings = program.MainModel.DisplaySettings;
                    settings.LanguageVersion = LanguageVersions.Polish;
                    Assert.Equal(LanguageVersions.Polish, settings.LanguageVersion);
                    Assert.Equal("Język", Properties.Resources.LanguageChoice);
                    settings.LanguageVersion = LanguageVersions.English;
                    Assert.Equal(LanguageVersions.English, settings.LanguageVersion);
                    Assert.Equal("Language", Properties.Resources.LanguageChoice);
                    settings.LanguageVersion = LanguageVersions.Polish;
                    program.XmlSaver.Save();
                }
                // English is forced before the restart, so Polish texts afterwards can only come
                // from the saved setting.
                CultureInfo.CurrentUICulture = new CultureInfo("en");
                using (var program = new ProgramFixture(folder))
                {
                    Assert.Equal(LanguageVersions.Polish, program.MainModel.DisplaySettings.LanguageVersion);
                    Assert.Equal("Przepraszamy", Properties.Resources.Sorry);
                }
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = null;
            }
        }

        [Fact]
        public void ReadMeShipsBesideTheProgram()
        {
            // The file must sit in the folder of the assembly holding HyperLinkViewModel and must
            // not be empty. FileInfo.Length throws if the file is absent.
            var programFolder = Path.GetDirectoryName(typeof(HyperLinkViewModel).Assembly.Location);
            Assert.True(new FileInfo(Path.Combine(programFolder, "ReadMe.txt")).Length > 0);
        }
    }
}
