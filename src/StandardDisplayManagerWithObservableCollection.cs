using System.Collections.Generic;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Обычный обработчик пакетов с отображением через <see cref="BatchingObservableCollection{T}"/>.
    /// </summary>
    /// <typeparam name="T">Тип обрабатываемого пакета.</typeparam>
    public class StandardDisplayManagerWithObservableCollection<T> : DisplayManager<T> where T : class
    {
        /// <summary>
        /// Данные.
        /// </summary>
        protected BatchingObservableCollection<T> data;

        /// <summary>
        /// Обработка полученных данных.
        /// </summary>
        /// <param name="values">Данные для обработки.</param>
        protected override void AddFrames(List<object> values)
        {
            if (!data.InBatchUpdate)
                DispatcherExtension.InvokeIfRequired(() =>
                {
                    foreach (T value in values)
                        data.Add(value);
                });
            else
            {
                foreach (T value in values)
                    data.Add(value);
            }
        }

        /// <summary>
        /// Очистка данных.
        /// </summary>
        protected override void ClearData()
        {
            var isBatching = data.InBatchUpdate;
            if (isBatching)
                DispatcherExtension.InvokeIfRequired(() => data.EndBatch());
            DispatcherExtension.InvokeIfRequired(() => data.Clear());
            if (isBatching)
                DispatcherExtension.InvokeIfRequired(() => data.BatchUpdate());
        }

        /// <summary>
        /// Завершение batch.
        /// </summary>
        protected override void EndBatch()
        {
            DispatcherExtension.InvokeIfRequired(() => data.EndBatch());
        }

        /// <summary>
        /// Запуск batch
        /// </summary>
        protected override void BatchUpdate()
        {
            if (!data.InBatchUpdate)
                DispatcherExtension.InvokeIfRequired(() => data.BatchUpdate());
        }

        /// <summary>
        /// Инициализация начальных данных.
        /// </summary>
        protected override void InitializeData()
        {
            data = new BatchingObservableCollection<T>();
        }

        /// <summary>
        /// Данные.
        /// </summary>
        public override IEnumerable<T> Data => data;
    }
}
