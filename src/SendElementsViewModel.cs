using System;
using Calmelia.CanSnifferModel;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// ViewModel для представления ExtendableList с описанием того, что умеет SenderRunners или Responders
    /// </summary>
    public abstract class SendElementsViewModel : IDisposable
    {
        protected ExtendableList loopRunner;
        protected ObservableCollection<Object> collection;

        //Команды
        RelayCommand deleteCommand;
        RelayCommand addCommand;
        MyCommand startEverythingCommand;
        MyCommand stopEverythingCommand;

        //Устройство отправки
        protected IFrameLLCSender frameLLCSender;

        bool alreadyDisposed;

        //Дубликатор INotifyCollectionChanged, предоставляющий информацию о количестве
        //повторяющихся запросов
        ActiveModuleCounter sendActiveModuleCounter;

        public SendElementsViewModel(ExtendableList loopRunner, IFrameLLCSender frameLLCSender)
        {
            this.frameLLCSender = frameLLCSender;
            if (this.frameLLCSender != null)
                this.frameLLCSender.PropertyChanged += this.OnConnectionChanged;

            this.loopRunner = loopRunner;

            this.deleteCommand = new RelayCommand(this.Delete);
            this.addCommand = new RelayCommand(this.Add);

            this.startEverythingCommand = new MyCommand(this.StartAllCommandExecute, this.CanStartStopAllCommandExecute);
            this.stopEverythingCommand = new MyCommand(this.StopAllCommandExecute, this.CanStartStopAllCommandExecute);
        }

        /// <summary>
        /// Срабатывает при изменении любого свойства у IFrameLLCSender
        /// и обновляет доступность команд StartAllCommand и StopAllCommand
        /// </summary>
        private void OnConnectionChanged(object sender, PropertyChangedEventArgs e)
        {
            this.startEverythingCommand.FireCanExecutedChanged();
            this.stopEverythingCommand.FireCanExecutedChanged();
        }

        protected abstract void StopAllCommandExecute();

        protected abstract void StartAllCommandExecute();

        /// <summary>
        /// Проверяет доступность команд StartAllCommand и StopAllCommand
        /// в зависимости от возможности отправки у IFrameLLCSender
        /// </summary>
        protected virtual bool CanStartStopAllCommandExecute()
        {
            return frameLLCSender != null && frameLLCSender.CanSend;
        }

        public ObservableCollection<Object> Collection
        {
            get
            {
                return this.collection;
            }
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                return this.deleteCommand;
            }
        }
        public RelayCommand AddCommand
        {
            get
            {
                return this.addCommand;
            }
        }
        public MyCommand StartAllCommand
        {
            get
            {
                return this.startEverythingCommand;
            }
        }
        public MyCommand StopAllCommand
        {
            get
            {
                return this.stopEverythingCommand;
            }
        }
        public ActiveModuleCounter SendActiveModuleCounter 
        {
            get => this.sendActiveModuleCounter;
            protected set => this.sendActiveModuleCounter = value;
        }
        public IFrameLLCSender FrameLLCSender
        {
            get
            {
                return this.frameLLCSender;
            }

        }

        protected abstract void Add(object obj);

        protected abstract void Delete(object obj);

        /// <summary>
        /// Реализация интерфейса IDisposible
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }


        /// <summary>
        /// Реализация интерфейса IDisposible
        /// Произведет высвобождение ресурсов всех элементов коллекции (если элемент
        /// является IDisposible) и отпишется от событий устройства отправки
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.alreadyDisposed) return;
            if (disposing)
            {
                //Если элемент коллекции реализует IDisposable, то
                //вызвать метод Dispose
                foreach (Object item in this.collection)
                {
                    IDisposable disposable = item as IDisposable;
                    if(disposable != null)
                        disposable.Dispose();
                }

                if (this.frameLLCSender != null)
                    this.frameLLCSender.PropertyChanged -= this.OnConnectionChanged;
            }
            this.alreadyDisposed = true;
        }
    }
}
