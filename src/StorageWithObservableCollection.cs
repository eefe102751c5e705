using System.Collections.ObjectModel;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Хранилище со страницами, отображаемыми через ObservableCollection.
    /// </summary>
    /// <typeparam name="T">Тип пакетов.</typeparam>
    public class StorageWithObservableCollection<T> : Storage<T>
    {
        /// <summary>
        /// Наблюдаемая коллекция страниц.
        /// </summary>
        public ObservableCollection<Page<T>> ObservablePages => pages as ObservableCollection<Page<T>>;

        public StorageWithObservableCollection(int framesPerPage) : base(framesPerPage, 250)
        { }

        /// <summary>
        /// Добавление страницы.
        /// </summary>
        /// <param name="page">Добавляемая страница.</param>
        protected override void AddPage(Page<T> page)
        {
            DispatcherExtension.InvokeIfRequired(() => (pages as ObservableCollection<Page<T>>).Add(page));
        }

        /// <summary>
        /// Очистка страниц.
        /// </summary>
        protected override void ClearPages()
        {
            DispatcherExtension.InvokeIfRequired(() => (pages as ObservableCollection<Page<T>>).Clear());
        }

        /// <summary>
        /// Инициализация страниц.
        /// </summary>
        protected override void InitializePages()
        {
            pages = new ObservableCollection<Page<T>>();
        }

        /// <summary>
        /// Удаление страницы.
        /// </summary>
        /// <param name="page">Удаляемая страница.</param>
        /// <returns>Результат удаления.</returns>
        protected override bool RemovePage(Page<T> page)
        {
            bool result = false;
            DispatcherExtension.InvokeIfRequired(() => result = (pages as ObservableCollection<Page<T>>).Remove(page));
            return result;
        }
    }
}
