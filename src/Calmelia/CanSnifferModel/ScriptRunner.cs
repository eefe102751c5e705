/*
 * The PC-side script: a list of commands, one per script line, run in order on the runner's own
 * thread. A command may leave work running in the background (cyclic sending); a pass of the
 * script ends when its last line and that work have ended, and Loop starts the next pass. Stop
 * cancels the running command and the background work and waits for them.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public enum CommandStates
    {
        None,
        Executing
    }

    public interface ICommand
    {
        /// <summary>
        /// Runs the command and returns when the script may go on with the next line; work the
        /// command goes on with in the background is returned as a task, otherwise null.
        /// </summary>
        Task Execute(CancellationToken token);
    }

    public interface IScriptCommand : ICommand
    {
        /// <summary>
        /// The script line the command was made from.
        /// </summary>
        string Text { get; }
    }

    /// <summary>
    /// A line that does nothing: blank, a comment, or (Error) a line that could not be read.
    /// </summary>
    public class EmptyCommand : IScriptCommand
    {
        public EmptyCommand(string text, bool error)
        {
            Text = text;
            Error = error;
        }

        public string Text { get; private set; }

        public bool Error { get; private set; }

        public Task Execute(CancellationToken token)
        {
            return null;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public interface ICommandLoadable
    {
        void LoadCommands(IEnumerable<IScriptCommand> commands);
    }

    public interface IScriptRunner : INotifyPropertyChanged
    {
        CommandStates State { get; }

        /// <summary>
        /// False when the script cannot start: no command to run, a line with an error, or already
        /// running.
        /// </summary>
        bool Start();

        /// <summary>
        /// Ends a running script and waits until it has ended.
        /// </summary>
        void Stop();
    }

    public class StandardScriptRunner : IScriptRunner, ICommandLoadable
    {
        private readonly object synchObject = new object();
        private List<IScriptCommand> commands = new List<IScriptCommand>();
        private CommandStates state;
        private int commandNumber;
        private IScriptCommand currentCommand;
        private bool loop;
        private Thread worker;
        private CancellationTokenSource cancellation;

        public IEnumerable<IScriptCommand> Commands => commands;

        public CommandStates State
        {
            get { return state; }
            private set
            {
                if (state == value)
                    return;
                state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Index of the running command, which is its line number counted from 0.
        /// </summary>
        public int CommandNumber
        {
            get { return commandNumber; }
            private set
            {
                commandNumber = value;
                OnPropertyChanged(nameof(CommandNumber));
            }
        }

        public IScriptCommand CurrentCommand
        {
            get { return currentCommand; }
            private set
            {
                currentCommand = value;
                OnPropertyChanged(nameof(CurrentCommand));
            }
        }

        /// <summary>
        /// Runs the script again from its first line after each pass, until stopped.
        /// </summary>
        public bool Loop
        {
            get { return loop; }
            set
            {
                loop = value;
                OnPropertyChanged(nameof(Loop));
            }
        }

        public void LoadCommands(IEnumerable<IScriptCommand> commands)
        {
            lock (synchObject)
            {
                if (state == CommandStates.None)
                    this.commands = commands.ToList();
            }
        }

        public bool Start()
        {
            lock (synchObject)
            {
                if (state != CommandStates.None || commands.All(x => x is EmptyCommand)
                    || commands.Any(x => x is EmptyCommand && (x as EmptyCommand).Error))
                    return false;
                cancellation = new CancellationTokenSource();
                CancellationToken token = cancellation.Token;
                List<IScriptCommand> toRun = commands;
                worker = new Thread(() => Work(toRun, token)) { IsBackground = true, Name = "Script" };
                State = CommandStates.Executing;
                worker.Start();
                return true;
            }
        }

        public void Stop()
        {
            Thread running;
            lock (synchObject)
            {
                cancellation?.Cancel();
                running = worker;
            }
            if (running != null && running != Thread.CurrentThread)
                running.Join();
        }

        private void Work(List<IScriptCommand> toRun, CancellationToken token)
        {
            var background = new List<Task>();
            try
            {
                do
                {
                    background = new List<Task>();
                    for (int i = 0; i < toRun.Count && !token.IsCancellationRequested; i++)
                    {
                        CommandNumber = i;
                        CurrentCommand = toRun[i];
                        Task task = toRun[i].Execute(token);
                        if (task != null)
                            background.Add(task);
                    }
                    Task.WaitAll(background.ToArray());
                }
                while (loop && !token.IsCancellationRequested);
            }
            catch (Exception)
            {
                // A command that fails ends the script, as Stop does.
            }
            finally
            {
                // Background sendings end with the script, also when a command failed.
                lock (synchObject)
                    cancellation.Cancel();
                try
                {
                    Task.WaitAll(background.ToArray());
                }
                catch (AggregateException)
                {
                }
                lock (synchObject)
                {
                    worker = null;
                    state = CommandStates.None;
                }
                OnPropertyChanged(nameof(State));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
