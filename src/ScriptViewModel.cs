/*
 * Holds the editable text of a script and drives an IScriptRunner with it. Start turns the text
 * into commands through the factory, marks errors, loads the commands into the runner and starts
 * it, and the same command stops a running script. Load and Save read and write the text as a .txt
 * file through standard file dialogs. The view model listens to PropertyChanged on both the sender
 * and the runner to re-check whether load and start are allowed. Dispose detaches those handlers
 * and releases the current-command presenter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Calmelia.CanSnifferModel;
using System.Windows;
using CanSnifferWPF.Properties;
using System.Threading.Tasks;

namespace CanSnifferWPF
{
    public class ScriptViewModel : ITextable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Setting Text always raises PropertyChanged, even when the new value equals the old one.
        /// </summary>
        public string Text { 
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.NotifyPropertyChange("Text");
            }
        }

        ScriptErrorMarker scriptErrorMarker;

        MyCommand loadScriptCommand;
        MyCommand startScriptCommand;
        RelayCommand saveScriptCommand;

        IFrameLLCSender frameLLCSender;
        IScriptRunner scriptRunner;

        IScriptCommandFactory scriptCommandFactory;

        public MyCommand LoadScriptCommand
        {
            get
            {
                return this.loadScriptCommand;
            }
        }
        public MyCommand StartScriptCommand
        {
            get
            {
                return this.startScriptCommand;
            }
        }
        public RelayCommand SaveScriptCommand
        {
            get
            {
                return this.saveScriptCommand;
            }
        }

        public ScriptErrorMarker ScriptErrorMarker
        {
            get
            {
                return this.scriptErrorMarker;
            }
        }
        public IScriptRunner ScriptRunner
        {
            get
            {
                return this.scriptRunner;
            }
        }

        CurrentCommandOfScriptPresenter currentCommandPresenter;
        public CurrentCommandOfScriptPresenter CurrentCommandPresenter
        {
            get => this.currentCommandPresenter;
            private set => this.currentCommandPresenter = value;
        }

        public IFrameLLCSender FrameLLCSender
        {
            get 
            { 
                return this.frameLLCSender;
            }
        }

        bool alreadyDisposed;

        string text = String.Empty;
        public ScriptViewModel(IScriptRunner scriptRunner, IScriptCommandFactory scriptCommandFactory, IFrameLLCSender frameLLCSender)
        {
            this.scriptRunner = scriptRunner;
            this.frameLLCSender = frameLLCSender;

            this.scriptCommandFactory = scriptCommandFactory;

            this.scriptErrorMarker = new ScriptErrorMarker("#");

            // The presenter is created only for a StandardScriptRunner. For any other runner
            // CurrentCommandPresenter stays null, which Dispose checks.
            if (this.scriptRunner is StandardScriptRunner)
                this.CurrentCommandPresenter = new CurrentCommandOfScriptPresenter((this.scriptRunner as StandardScriptRunner), 100);

            this.saveScriptCommand = new RelayCommand(Save);
            this.loadScriptCommand = new MyCommand(this.ExecuteLoad, this.CanExecuteLoad);
            this.startScriptCommand = new MyCommand(this.Start, this.CanStart);

            // These subscriptions keep this object reachable from the sender and the runner until
            // Dispose removes them.
            this.frameLLCSender.PropertyChanged += this.OnConnectionChange;
            this.scriptRunner.PropertyChanged += this.OnRunningChange;
        }

        private bool CanStart()
        {
            // While the script is executing this returns true even if the sender cannot send, so
            // the same command stays available to stop the script. Otherwise starting requires
            // CanSend.
            return this.scriptRunner.State == CommandStates.Executing || this.frameLLCSender.CanSend;
        }

        private void Start()
        {
            // States other than None and Executing fall through without any action.
            switch (this.scriptRunner.State)
            {
                case CommandStates.None:
                    // Commands are rebuilt from the current Text on every start, and the error
                    // marker is updated from them before the runner receives them.
                    IEnumerable<IScriptCommand> commands = this.scriptCommandFactory.CreateCommands(this.Text);
                    this.scriptErrorMarker.Update(commands);
                    //Если скриптРаннер может загружать сгенерированные команды в свое содержимое после генерации
                    if (this.scriptRunner is ICommandLoadable) 
                        (this.scriptRunner as ICommandLoadable).LoadCommands(commands);
                    //Пытаемся запустить раннер
                    //Если старт не удался (не удалось загрузить команды), то выводим на экран ошибку
                    if (!this.scriptRunner.Start())
                        ShowStartDisabled();
                    break;
                case CommandStates.Executing:
                    //Останов не в GUI потоке, чтобы не блокировать окно до появление увеличенной кнопки остановки
                    Task.Factory.StartNew(() => 
                        {
                            // Stop runs on a thread-pool task, so the runner's State may change
                            // after Start has returned. Command availability then updates through
                            // OnRunningChange.
                            this.scriptRunner.Stop();
                        });
                    break;
            }
        }

        /// <summary>
        /// The message box is WPF, so it stays out of the starting method.
        /// </summary>
        private static void ShowStartDisabled()
        {
            MessageBox.Show(Resources.ScriptStartDisabledMessageBox, Resources.ScriptStartDisabledMessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        bool CanExecuteLoad()
        {
            // Loading is offered only when the runner state is None, so the command is disabled
            // during execution.
            return this.scriptRunner.State == CommandStates.None;
        }

        void ExecuteLoad()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.DefaultExt = ".txt";
            openFileDialog.Filter = Resources.TextDocuments + "|*.txt";
            openFileDialog.Title = Resources.ScriptOpenTitle;
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true goes on. A cancelled
            // dialog leaves Text unchanged.
            if (result == true && result != null)
            {
                // A missing file is silently ignored. ReadAllText replaces the whole text, which
                // raises PropertyChanged through the Text setter.
                if(System.IO.File.Exists(openFileDialog.FileName)) 
                {
                    this.Text = System.IO.File.ReadAllText(openFileDialog.FileName);
                }
            }
        }

        void Save(object obj)
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = ".txt";
            saveFileDialog.Filter = Resources.TextDocuments + "|*.txt";
            saveFileDialog.Title = Resources.ScriptSaveTitle;
            var result = saveFileDialog.ShowDialog();
            if (result == true && result != null)
            {
                // WriteAllText creates the file or overwrites an existing one with the current
                // text.
                System.IO.File.WriteAllText(saveFileDialog.FileName, this.Text);
            }
        }

        private void OnRunningChange(object sender, PropertyChangedEventArgs e)
        {
            // Only a State change affects CanExecute here, so other runner properties are ignored.
            if (e.PropertyName == "State")
            {
                this.loadScriptCommand.FireCanExecutedChanged();
                this.startScriptCommand.FireCanExecutedChanged();
            }
        }

        private void OnConnectionChange(object sender, PropertyChangedEventArgs e)
        {
            // Any sender property change re-queries both commands, because CanStart reads CanSend.
            this.loadScriptCommand.FireCanExecutedChanged();
            this.startScriptCommand.FireCanExecutedChanged();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return early, so handlers are detached and the presenter disposed
            // only once.
            if (this.alreadyDisposed) return;
            if (disposing)
            {
                this.frameLLCSender.PropertyChanged -= this.OnConnectionChange;
                this.scriptRunner.PropertyChanged -= this.OnRunningChange;

                if (this.CurrentCommandPresenter != null)
                    this.CurrentCommandPresenter.Dispose();
            }
            this.alreadyDisposed = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
