/*
 * The script language, one command per line, in the form the terminal appends selected frames:
 *   > time header data...       wait the time, then send the frame
 *   < time header [data...]     wait for a received frame with this header (and these data)
 * The time is written as the terminal writes it, h:mm:ss.fff (or plain seconds); the header is hex, most significant digit first, with
 * 'l' in front for a 29-bit header; data are hex bytes. '>>' and '<<' mean the same as '>' and '<'.
 * After the header, 'r' marks a remote frame. A sending line may end with
 *   xN     send N times (in a row, or every P ms with pP)
 *   pP     send every P ms in the background, until the script ends (or N times with xN)
 * A receive line waits for a frame received after the last sending line ran. Blank lines and lines
 * starting with "//" do nothing; any other line is an error.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using Calmelia.CanSnifferModel.DisplayManagement;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IScriptCommandFactory
    {
        /// <summary>
        /// One command per line of the text, so that commands and lines line up.
        /// </summary>
        IEnumerable<IScriptCommand> CreateCommands(string text);
    }

    public class StandardScriptCommandFactory : IScriptCommandFactory
    {
        private readonly IFrameLLCSender frameLLCSender;
        private readonly ITimeManagerForCommand timeManager;
        private readonly ReceivedFramesInbox inbox = new ReceivedFramesInbox();

        /// <param name="receivedFrames">The frames the device sends to the PC.</param>
        public StandardScriptCommandFactory(IFrameLLCSender frameLLCSender, ITimeManagerForCommand timeManager, IFrameDeliverable<FrameLLC> receivedFrames)
        {
            this.frameLLCSender = frameLLCSender;
            this.timeManager = timeManager;
            receivedFrames.FramesReceived += inbox.GetFrames;
        }

        public IEnumerable<IScriptCommand> CreateCommands(string text)
        {
            inbox.Skip();
            return (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(CreateCommand).ToList();
        }

        private IScriptCommand CreateCommand(string line)
        {
            string trimmed = line.Trim();
            if (trimmed.Length == 0 || trimmed.StartsWith("//"))
                return new EmptyCommand(line, false);
            char direction = trimmed[0];
            if (direction != '>' && direction != '<')
                return new EmptyCommand(line, true);
            string[] tokens = trimmed.TrimStart(direction).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (trimmed.Length - trimmed.TrimStart(direction).Length > 2 || tokens.Length < 2
                || !TimeText.TryParse(tokens[0].Replace(',', '.'), ':', out double delay) || delay < 0
                || !IsHeader(tokens[1]))
                return new EmptyCommand(line, true);

            bool remote = false;
            var data = new List<byte>();
            int count = 1, period = 0;
            bool countSet = false, periodSet = false;
            foreach (string token in tokens.Skip(2))
            {
                string lower = token.ToLowerInvariant();
                if (lower == "r" && !remote && data.Count == 0 && !countSet && !periodSet)
                    remote = true;
                else if (token.Length <= 2 && token.All(Uri.IsHexDigit) && data.Count < 8 && !countSet && !periodSet)
                    data.Add(Convert.ToByte(token, 16));
                else if (direction == '>' && lower[0] == 'x' && !countSet && int.TryParse(lower.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out count) && count > 0)
                    countSet = true;
                else if (direction == '>' && lower[0] == 'p' && !periodSet && int.TryParse(lower.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out period) && period > 0)
                    periodSet = true;
                else
                    return new EmptyCommand(line, true);
            }
            byte[] header = tokens[1].StringToByteArrayHeader('l');
            if (direction == '<')
                return new ReceiveCommand(line, header, data.Count > 0 ? data.ToArray() : null, remote, inbox);
            return new SendingCommand(line, new FrameCanData(header, data.ToArray(), FrameSources.Out, remote), delay,
                                      periodSet && !countSet ? 0 : count, period, frameLLCSender, timeManager, inbox);
        }

        private static bool IsHeader(string token)
        {
            string digits = token[0] == 'l' || token[0] == 'L' ? token.Substring(1) : token;
            return digits.Length > 0 && digits.Length <= 8 && digits.All(Uri.IsHexDigit)
                && Convert.ToUInt32(digits, 16) <= 0x1FFFFFFF;
        }
    }

    /// <summary>
    /// Sends a frame after a delay: once, Count times in a row, or every Period ms in the
    /// background (Count times, or until the script ends when Count is 0).
    /// </summary>
    public class SendingCommand : IScriptCommand
    {
        private readonly IFrameLLCSender frameLLCSender;
        private readonly ITimeManagerForCommand timeManager;
        private readonly ReceivedFramesInbox inbox;

        internal SendingCommand(string text, FrameCanData frame, double delay, int count, int period,
                                IFrameLLCSender frameLLCSender, ITimeManagerForCommand timeManager, ReceivedFramesInbox inbox)
        {
            Text = text;
            Frame = frame;
            Delay = delay;
            Count = count;
            Period = period;
            this.frameLLCSender = frameLLCSender;
            this.timeManager = timeManager;
            this.inbox = inbox;
        }

        public string Text { get; private set; }

        public FrameCanData Frame { get; private set; }

        /// <summary>
        /// Delay in ms before the first sending.
        /// </summary>
        public double Delay { get; private set; }

        public int Count { get; private set; }

        public int Period { get; private set; }

        public Task Execute(CancellationToken token)
        {
            if (!timeManager.WaitUntil(timeManager.Now + (long)Math.Round(Delay), token))
                return null;
            if (Period == 0)
            {
                inbox.Skip();
                for (int i = 0; i < Count && !token.IsCancellationRequested; i++)
                    SendFrame();
                return null;
            }
            // Its own thread: a cyclic line waits for its whole run and would hold a pool thread.
            return Task.Factory.StartNew(() =>
            {
                long next = timeManager.Now;
                for (int i = 0; Count == 0 || i < Count; i++, next += Period)
                {
                    if (!timeManager.WaitUntil(next, token))
                        return;
                    SendFrame();
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Sends a new frame object each time: stored frames are told apart by reference.
        /// </summary>
        private void SendFrame()
        {
            frameLLCSender.Send(new FrameCanData(Frame.Header, Frame.Data, FrameSources.Out, Frame.Remote));
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Waits for a received frame with the header and, unless Data is null, the data.
    /// </summary>
    public class ReceiveCommand : IScriptCommand
    {
        private readonly ReceivedFramesInbox inbox;

        internal ReceiveCommand(string text, byte[] header, byte[] data, bool remote, ReceivedFramesInbox inbox)
        {
            Text = text;
            Header = header;
            Data = data;
            Remote = remote;
            this.inbox = inbox;
        }

        public string Text { get; private set; }

        public byte[] Header { get; private set; }

        public byte[] Data { get; private set; }

        public bool Remote { get; private set; }

        public Task Execute(CancellationToken token)
        {
            inbox.WaitFor(x => x.Header.SequenceEqual(Header) && (Data == null || x.Data.SequenceEqual(Data)) && (!Remote || x.Remote), token);
            return null;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The CAN frames received since the last Skip, the newest 1000 at most.
    /// </summary>
    internal class ReceivedFramesInbox : IFrameGetable<FrameLLC>
    {
        private const int MaxFrames = 1000;
        private readonly BlockingCollection<FrameCanData> frames = new BlockingCollection<FrameCanData>();

        public void GetFrames(object sender, FrameReceivedEventArgs<FrameLLC> e)
        {
            foreach (var frame in e.Frames.OfType<FrameCanData>().Where(x => x.FrameSource == FrameSources.In))
            {
                frames.Add(frame);
                if (frames.Count > MaxFrames)
                    frames.TryTake(out _);
            }
        }

        public void Skip()
        {
            while (frames.TryTake(out _))
            {
            }
        }

        /// <summary>
        /// Takes frames until one matches; false when cancelled first.
        /// </summary>
        public bool WaitFor(Func<FrameCanData, bool> match, CancellationToken token)
        {
            try
            {
                while (!match(frames.Take(token)))
                {
                }
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }
    }
}
