using Calmelia.CanSnifferModel;
using Xunit;
using static CanSnifferWPF.Tests.SendersTests;

namespace CanSnifferWPF.Tests
{
    // Jobs T12 + P2: a script made of terminal lines runs; bad lines are marked and block the start.
    public class ScriptTests
    {
        private readonly RecordingSender sender = new RecordingSender();
        private readonly FrameParser<FrameLLC> parser = new FrameParser<FrameLLC>(new CanFrameFactory());
        private readonly StandardScriptRunner runner = new StandardScriptRunner();
        private readonly StandardScriptCommandFactory factory;

        public ScriptTests()
        {
            factory = new StandardScriptCommandFactory(sender, new ScriptTimeManagerWithMMTimer(), parser);
        }

        private static void WaitFor(Func<bool> condition)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && stopwatch.ElapsedMilliseconds < 2000)
                Thread.Sleep(2);
            Assert.True(condition());
        }

        [Fact]
        public void TerminalLinesSendAfterTheirTimesAndWaitForReceivedFrames()
        {
            runner.LoadCommands(factory.CreateCommands("> 0:00:00.000\t7DF\t02 01 0C\r\n< 0:00:00.002\t7E8\t04 41 0C\r\n> 0:00:00.060\t7DF\t02 01 0D\r\n> 0:00:00.040\tl18DAF110\t03\r\n"));
            Assert.True(runner.Start());

            WaitFor(() => sender.Frames.Count == 1);
            Thread.Sleep(60);
            Receive(parser, In("7E8", "04 41 0D"), In("7E0", "04 41 0C"));
            Thread.Sleep(60);
            Assert.Single(sender.Frames);
            Assert.Equal(1, runner.CommandNumber);

            Receive(parser, In("7E8", "04 41 0C"));
            long answered = sender.Now;
            WaitFor(() => runner.State == CommandStates.None);

            var frames = sender.Frames.Cast<FrameCanData>().ToList();
            Assert.Equal(new[] { 0x0C, 0x0D, 0x03 }, frames.Select(x => (int)x.Data.Last()));
            Assert.Equal(new byte[] { 0x10, 0xF1, 0xDA, 0x18 }, frames[2].Header);
            var times = sender.Times;
            Assert.InRange(times[1] - answered, 55, 200);
            Assert.InRange(times[2] - times[1], 38, 200);
        }

        [Fact]
        public void BadLineIsMarkedAndTheScriptDoesNotStart()
        {
            var commands = factory.CreateCommands("> 0 7DF 02 01 0C\r\nsend 7DF 01\r\n// 7DF\r\n").ToList();

            Assert.Equal(4, commands.Count);
            Assert.True(Assert.IsType<EmptyCommand>(commands[1]).Error);
            Assert.False(Assert.IsType<EmptyCommand>(commands[2]).Error);
            var marker = new ScriptErrorMarker("#");
            marker.Update(commands);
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
            WaitFor(() => sender.Frames.Count >= 2);

            var stop = Task.Run(runner.Stop);
            Assert.Same(stop, await Task.WhenAny(stop, Task.Delay(1000)));
            Assert.Equal(CommandStates.None, runner.State);
            int sent = sender.Frames.Count;
            Thread.Sleep(40);
            Assert.Equal(sent, sender.Frames.Count);
        }
    }
}
