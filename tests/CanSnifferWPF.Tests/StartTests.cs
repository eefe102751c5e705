using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs S1 and C1: the program builds its models, saves its configuration and resumes it after a fresh start.
    public class StartTests
    {
        [Fact]
        public void SavedConfigurationComesBackAfterAFreshStart()
        {
            string folder;
            using (var program = new ProgramFixture())
            {
                folder = program.Folder;
                program.MainModel.SoftwareFilters.Add(new Filter("7E8", "") { IsUsed = true });
                var mainViewModel = program.CreateMainViewModel();
                Assert.NotNull(mainViewModel.TerminalViewModel);
                Assert.True(program.XmlSaver.Save());
            }
            using (var program = new ProgramFixture(folder))
            {
                Assert.Single(program.MainModel.SoftwareFilters.Filters);
                Assert.Equal("Parameter Group", program.ParametersModel.MainComponent.Name);
            }
        }
    }
}
