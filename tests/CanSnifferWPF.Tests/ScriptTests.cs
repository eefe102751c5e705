/*
 * Tests script commands against a recording sender and a frame parser, with no device or program
 * fixture. One test traces how a script with an unreadable line is turned into commands, marked
 * and refused by the runner; the other starts a script, waits for frames, and checks that Stop
 * returns within a second and no frames follow.
 */
using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs T12 + P2: bad script lines are marked and block the start; Stop ends a running script.
    public class ScriptTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets its own sender,
        /// parser, runner and factory.
        /// </summary>
        private readonly RecordingSender sender = new RecordingSender();
        private readonly FrameParser<FrameLLC> parser = new FrameParser<FrameLLC>(new CanFrameFactory());
        private readonly StandardScriptRunner runner = new StandardScriptRunner();
        private readonly StandardScriptCommandFactory factory;

        public ScriptTests()
        {
            factory = new StandardScriptCommandFactory(sender, new ScriptTimeManagerWithMMTimer(), parser);
        }

        [Fact]
        public void BadLineIsMarkedAndTheScriptDoesNotStart()
        {
            // Three lines and the text after the last line break give four commands; the send line
            // cannot be read and becomes an erroring EmptyCommand, while the comment line becomes
            // one without an error.
            var commands = factory.CreateCommands("> 0 7DF 02 01 0C\r\nsend 7DF 01\r\n// 7DF\r\n").ToList();

            Assert.Equal(4, commands.Count);
            Assert.True(Assert.IsType<EmptyCommand>(commands[1]).Error);
            Assert.False(Assert.IsType<EmptyCommand>(commands[2]).Error);
            var marker = new ScriptErrorMarker("#");
            marker.Update(commands);
            // The marker puts "#" on the error line and leaves the other three lines empty, joined
            // by line breaks.
            Assert.Equal("\r\n#\r\n\r\n", marker.Text);

            runner.LoadCommands(commands);
            Assert.False(runner.Start());
            Assert.Equal(CommandStates.None, runner.State);
            Assert.Empty(sender.Frames);
        }

        [Fact]
        public async Task StopEndsARunningScript()
        {
            runner.LoadCommands(factory.CreateCommands("> 0 7DF 01 p10\r\n< 0 7E8"));
            Assert.True(runner.Start());
            // Waiting for two frames makes sure the script is actually running when Stop is
            // called.
            Assert.True(ProgramFixture.WaitFor(() => sender.Frames.Count >= 2));

            // Stop runs on its own task so that a Stop which never returns fails the one-second
            // WhenAny instead of hanging the test.
            var stop = Task.Run(runner.Stop);
            Assert.Same(stop, await Task.WhenAny(stop, Task.Delay(1000)));
            Assert.Equal(CommandStates.None, runner.State);
            int sent = sender.Frames.Count;
            // No new frame in 40 ms shows that nothing is sent after Stop has returned.
            Thread.Sleep(40);
            Assert.Equal(sent, sender.Frames.Count);
        }
    }
}
