/*
 * Time for script commands: a millisecond clock and waits that a stopped script can cut short.
 * ScriptTimeManagerWithMMTimer waits on a wait handle against a Stopwatch; its precision is the
 * system timer's resolution, which the program sets to 1 ms (multimedia timer period) at start.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    public interface ITimeManagerForCommand
    {
        /// <summary>
        /// Milliseconds since the time manager was created.
        /// </summary>
        long Now { get; }

        /// <summary>
        /// Waits until Now reaches time; false when the token was cancelled first.
        /// </summary>
        bool WaitUntil(long time, CancellationToken token);
    }

    public class ScriptTimeManagerWithMMTimer : ITimeManagerForCommand
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public long Now => stopwatch.ElapsedMilliseconds;

        public bool WaitUntil(long time, CancellationToken token)
        {
            long remaining;
            while ((remaining = time - Now) > 0)
            {
                if (token.WaitHandle.WaitOne((int)Math.Min(remaining, int.MaxValue)))
                    return false;
            }
            return !token.IsCancellationRequested;
        }
    }
}
