using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary;

namespace CanSnifferWPF
{
    /// <summary>
    /// Класс управления цепочкой обработки и отображения получаемых пакетов.
    /// </summary>
    /// <typeparam name="T">Тип пакетов.</typeparam>
    public class StorageToDisplayChainManager<T> : IDisposable, INotifyPropertyChanged where T : class
    {
        // хранилище пакетов
        private readonly Storage<T>     storage;
        // источник пакетов
        private IFrameGetable<T> frameReceiver;
        // список обработчиков пакетов
        private readonly List<DisplayManager<T>> displayManagers = new List<DisplayManager<T>>();
        // очередь команд на управление
        private readonly BlockingCollection<Command> commands = new BlockingCollection<Command>();
        // индекс отображаемой страницы
        private int selectedIndex = -1;
        // основная задача
        private readonly Task mainTask;
        // признак объекта disposed
        private bool alreadyDisposed;

        // Команды управления
        private enum Commands
        {
            Clear,
            Update,
            PageChanged,
            StopUpdate,
            UserAction,
            AddDisplayManager,
            RemoveDisplayManager,
            Break
        }

        /// <summary>
        /// Класс базовой команды.
        /// </summary>
        private class Command
        {
            /// <summary>
            /// Тип команды.
            /// </summary>
            public Commands CommandType { get; private set; }

            /// <summary>
            /// Дополнительная информация.
            /// </summary>
            public object[] AdditionalInfo { get; private set; }

            /// <summary>
            /// Создание новой команды.
            /// </summary>
            /// <param name="commandType">Тип команды.</param>
            /// <param name="additionalInfo">Дополнительная информация.</param>
            public Command(Commands commandType, params object[] additionalInfo)
            {
                CommandType = commandType;
                AdditionalInfo = additionalInfo;
            }
        }

        /// <summary>
        /// Создание нового менеджера цепочки хранилища и средств отображения пакетов.
        /// </summary>
        /// <param name="storage">Хранилище.</param>
        /// <param name="frameReceiver">Источник пакетов.</param>
        public StorageToDisplayChainManager(Storage<T> storage, IFrameGetable<T> frameReceiver)
        {
            this.storage = storage;
            this.frameReceiver = frameReceiver;
            this.storage.PropertyChanged += OnPropertyChanged;
            mainTask = new Task(Run, TaskCreationOptions.LongRunning);
            mainTask.Start();
        }

        /// <summary>
        /// Индекс отображаемой страницы.
        /// </summary>
        public int SelectedIndex
        {
            get => selectedIndex;

            set
            {
                if (value <= storage.CurrentPageIndex)
                {
                    selectedIndex = value;
                    NotifyPropertyChange(nameof(SelectedIndex));
                }
            }
        }

        /// <summary>
        /// Обработчики пакетов.
        /// </summary>
        public IEnumerable<DisplayManager<T>> DisplayManagers => displayManagers;

        /// <summary>
        /// Источник пакетов.
        /// </summary>
        public IFrameGetable<T> FrameReceiver
        {
            get => frameReceiver;
            set
            {
                // The change waits for the command task, which alone runs Update and so owns the
                // display managers, the transfer and the subscriptions.
                DispatchUserAction(() =>
                {
                    if(frameReceiver!= null)
                    {
                        storage.FramesReceived -= frameReceiver.GetFrames;
                    }
                    frameReceiver = value;
                    NotifyPropertyChange(nameof(FrameReceiver));
                });
            }
        }

        /// <summary>
        /// Хранилище.
        /// </summary>
        public Storage<T> Storage => storage;

        /// <summary>
        /// Добавление нового обработчика пакетов.
        /// </summary>
        /// <param name="displayManager">Новый обработчик.</param>
        public void AddDisplayManager(DisplayManager<T> displayManager)
        {
            commands.Add(new Command(Commands.AddDisplayManager, displayManager));
        }

        /// <summary>
        /// Удаление обработчика пакетов.
        /// </summary>
        /// <param name="displayManager">Удаляемый обработчик.</param>
        public void RemoveDisplayManager(DisplayManager<T> displayManager)
        {
            commands.Add(new Command(Commands.RemoveDisplayManager, displayManager));
        }

        /// <summary>
        /// Обновление страницы.
        /// </summary>
        public void UpdateDisplay()
        {
            commands.Add(new Command(Commands.Update));
        }

        /// <summary>
        /// Очистка.
        /// </summary>
        public void ClearDisplay()
        {
            commands.Add(new Command(Commands.Clear));
        }

        /// <summary>
        /// Обработка события изменения страницы.
        /// </summary>
        /// <param name="e">Аргументы изменения страницы.</param>
        public virtual void OnCurrentPageChanged(PropertyChangedEventArgs e)
        {
            if (selectedIndex >= storage.CurrentPageIndex - 1 || selectedIndex == -1)
                commands.Add(new Command(Commands.PageChanged, e));
        }

        /// <summary>
        /// Обработка действия пользователя.
        /// </summary>
        /// <param name="action">Действие пользователя.</param>
        public virtual void DispatchUserAction(Action action)
        {
            commands.Add(new Command(Commands.UserAction, action));
        }

        /// <summary>
        /// Метод обновления.
        /// </summary>
        protected virtual void Update()
        {
            OnPreviewUpdateDisplay();

            storage.StopTransfer();
            foreach(var manager in displayManagers)
            {
                manager.Clear();
                manager.StopUpdate();
            }

            storage.FramesReceived -= frameReceiver.GetFrames;
            storage.FramesReceived += frameReceiver.GetFrames;

            storage.GetSelectedPage(selectedIndex);

            storage.FramesReceived -= frameReceiver.GetFrames;

            if (storage.CurrentPageIndex == selectedIndex || selectedIndex < 0)
                storage.FramesReceived += frameReceiver.GetFrames;

            storage.StartTransfer();
            foreach (var manager in displayManagers)
                manager.StartUpdate();
        }

        /// <summary>
        /// Метод синхронизации.
        /// </summary>
        protected virtual void UpdateAllPages()
        {
            OnPreviewUpdateDisplay();

            storage.StopTransfer();
            foreach (var manager in displayManagers)
            {
                manager.Clear();
                manager.StopUpdate();
            }

            storage.FramesReceived -= frameReceiver.GetFrames;
            storage.FramesReceived += frameReceiver.GetFrames;

            for (int i = 0; i <= storage.CurrentPageIndex; i++)
                storage.GetSelectedPage(i);

            storage.FramesReceived -= frameReceiver.GetFrames;

            if (storage.CurrentPageIndex == selectedIndex || selectedIndex < 0)
                storage.FramesReceived += frameReceiver.GetFrames;

            storage.StartTransfer();
            foreach (var manager in displayManagers)
                manager.StartUpdate();
        }

        /// <summary>
        /// Метод очистки.
        /// </summary>
        protected virtual void Clear()
        {
            storage.StopTransfer();
            storage.Clear();
            foreach (var displayManager in displayManagers)
            {
                displayManager.Reset();
            }
            storage.StartTransfer();
        }

        /// <summary>
        /// Обработка события изменения страницы.
        /// </summary>
        /// <param name="e">Параметры изменения.</param>
        protected virtual void ChangePage(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Storage<T>.Pages))
            {
               Update();
            }
        }

        /// <summary>
        /// Обработка действия пользователя.
        /// </summary>
        /// <param name="action">Действие пользователя.</param>
        protected virtual void Dispatch(Action action)
        {
            storage.StopTransfer();
            action();
            storage.StartTransfer();
            Update();
        }

        #region Event Handlers Stuff

        /// <summary>
        /// Событие обновления данных перед изменением страницы.
        /// </summary>
        public event EventHandler PreviewDisplayUpdated;

        /// <summary>
        /// Метод вызова события.
        /// </summary>
        protected void OnPreviewUpdateDisplay()
        {
            PreviewDisplayUpdated?.Invoke(this, new EventArgs());
        }

        #endregion

        #region Implementation of INotifyPropertyChange

        /// <summary>
        /// Событие изменения свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызов события изменения свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Обработка событий изменения свойств хранилища.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Параметры изменений.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCurrentPageChanged(e);
        }

        #endregion

        /// <summary>
        /// Метод, выполняющийся в задаче обработки команд.
        /// </summary>
        private void Run()
        {
            foreach (var nextCommand in commands.GetConsumingEnumerable())
            {
               switch (nextCommand.CommandType)
               {
                   case Commands.Update:
                        Update();
                        break;
                    case Commands.Clear:
                        Clear();
                        break;
                    case Commands.PageChanged:
                        ChangePage(nextCommand.AdditionalInfo[0] as PropertyChangedEventArgs);
                        break;
                    case Commands.UserAction:
                        Dispatch(nextCommand.AdditionalInfo[0] as Action);
                        break;
                    case Commands.AddDisplayManager:
                        if(nextCommand.AdditionalInfo[0] is DisplayManager<T>)
                        {
                            displayManagers.Add(nextCommand.AdditionalInfo[0] as DisplayManager<T>);
                            UpdateAllPages();
                        }
                        break;
                    case Commands.RemoveDisplayManager:
                        if (nextCommand.AdditionalInfo[0] is DisplayManager<T>)
                        {
                            displayManagers.Remove(nextCommand.AdditionalInfo[0] as DisplayManager<T>);
                        }
                        break;
                    case Commands.Break:
                        storage.FramesReceived -= frameReceiver.GetFrames;
                        storage.FramesReceived += frameReceiver.GetFrames;
                        return;
                }
            }
        }

        /// <summary>
        /// Стандартный метод Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Собственный метод Dispose.
        /// </summary>
        /// <param name="disposing">Признак дополнительной очистки.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;

            storage.PropertyChanged -= OnPropertyChanged;
            commands.Add(new Command(Commands.Break));
            alreadyDisposed = true;
        }
    }
}
