/*
 * Keeps only the newest page's frames in memory and moves each finished page to a per-process file
 * on disk. When a page is added, the page before it is saved and the frame lists of all pages
 * except the newest are cleared. GetSelectedPage reads a saved page back from its file, or
 * delivers the in-memory current page for the newest or an out-of-range index. Each file holds a
 * 4-byte length, then the raw frame bytes, then one block of extra properties for each data frame.
 * ClearPages deletes the files along with the pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary;

namespace CanSnifferWPF
{
    /// <summary>
    /// Класс хранилища с диском и обычными страницами.
    /// </summary>
    public class StorageWithFileAndObservableCollection : StorageWithObservableCollection<FrameLLC>
    {
        /// <summary>
        /// Имя временных файлов.
        /// </summary>
        private static readonly string FileName = $"Frames";
        // коллекция имен файлов
        private List<string> fileNames = new List<string>();
        // Id процесса для создания уникальных файлов
        private int processId;

        /// <summary>
        /// Создание нового хранилища.
        /// </summary>
        /// <param name="framesPerPage">Количество фреймов на страницу.</param>
        public StorageWithFileAndObservableCollection(int framesPerPage) : base(framesPerPage)
        {
            // The process id prefixes every file name so that separate running instances get
            // different names; for example, process 1234 saving page 3 writes "1234Frames3".
            processId = System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// Получение требуемой страницы.
        /// </summary>
        /// <param name="n">Номер страницы.</param>
        public override bool GetSelectedPage(int n)
        {
            bool result;
            lock (synchObject)
            {
                // Valid indexes run from 0 to pages.Count() - 1.
                if (n < pages.Count() && n >= 0)
                {
                    // Pages before the last were emptied by AddPage, so their frames come only
                    // from disk; with 3 pages, n = 0 or 1 loads a file and n = 2 uses currentPage.
                    if (n < pages.Count() - 1)
                    {
                        DeliverFrames(LoadFromDisk(n));
                    }
                    else
                        DeliverFrames( currentPage.Data);
                    result = true;
                }
                else
                {
                    // An out-of-range index, such as -1, still delivers the current page but
                    // reports false.
                    DeliverFrames(currentPage.Data);
                    result = false;
                }

                // The page-got event fires in both branches, after delivery.
                FirePageGotEvent();
            }
            return result;
        }

        /// <summary>
        /// Очистка.
        /// </summary>
        protected override void ClearPages()
        {
            // The base class clears the page collection first, then each recorded file is deleted;
            // files already gone are skipped.
            base.ClearPages();
            foreach (var fileName in fileNames)
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            fileNames.Clear();
        }

        /// <summary>
        /// Добавление новой страницы.
        /// </summary>
        /// <param name="page">Добавляемая страница.</param>
        protected override void AddPage(Page<FrameLLC> page)
        {
            base.AddPage(page);
            // This snapshot is taken after the base add, so its last element is the new page.
            var previousPages = pages.ToArray();
            if (previousPages.Length > 1)
            {
                // The element at Length - 2 is the page that was just completed, and it is saved
                // under that index so LoadFromDisk(n) finds it; adding a fourth page saves page 2
                // as "…Frames2".
                SaveToDisk(previousPages[previousPages.Length - 2].Data, previousPages.Length - 2);
            }
            // Every page except the new one is emptied. Earlier pages were already saved, so only
            // the one saved above actually loses frames here.
            for (int i = 0; i < previousPages.Length - 1; i++)
            {
                previousPages[i].Data.Clear();
            }
        }

        /// <summary>
        /// Инициализация страниц.
        /// </summary>
        protected override void InitializePages()
        {
            base.InitializePages();
            // The name list is rebuilt together with the pages.
            fileNames = new List<string>();
        }

        /// <summary>
        /// Удаление страницы.
        /// </summary>
        /// <param name="page">Удаляемая страница.</param>
        /// <returns>Результат удаления.</returns>
        protected override bool RemovePage(Page<FrameLLC> page)
        {
            // Only the base removal runs, and the page's file stays listed in fileNames until
            // ClearPages.
            return base.RemovePage(page);
        }

        /// <summary>
        /// Сохранение данных на диск.
        /// </summary>
        /// <param name="frames">Пакеты для сохранения.</param>
        /// <param name="n">Номер страницы хранилища.</param>
        private void SaveToDisk(IEnumerable<FrameLLC> frames, int n)
        {
            var fileName = $"{processId}{FileName}{n}";
            // FileMode.CreateNew throws if a file with this name already exists, and in that case
            // the name is not added to the list.
            using (var fs = new FileStream(fileName, FileMode.CreateNew))
            {
                fileNames.Add(fileName);
                // A zero placeholder reserves the header, because the total length is known only
                // after all frames are written.
                fs.Write(BitConverter.GetBytes(0), 0, sizeof(int));
                int length = 0;
                foreach (var frame in frames)
                {
                    var bytesToBeSent = frame.DataToBeSent;
                    length += bytesToBeSent.Length;
                    fs.Write(bytesToBeSent, 0, bytesToBeSent.Length);
                }
                fs.Seek(0, SeekOrigin.Begin);
                // The header is overwritten with the sum of the frame byte lengths, which does not
                // include the header itself. The stream then seeks back to the end.
                fs.Write(BitConverter.GetBytes(length), 0, BitConverter.GetBytes(length).Length);
                fs.Seek(0, SeekOrigin.End);
                // Then each data frame's additional properties, as LoadFromDisk reads them: their
                // count, then per property the name's length, the value's length, the name and the value.
                BinaryFormatter formatter = new BinaryFormatter();
                // Only FrameCanData frames get a block, written in frame order; frames that are
                // not decorators write a count of 0, so each block still matches one frame on
                // load.
                foreach (var frame in frames.OfType<FrameCanData>())
                {
                    var properties = (frame as FrameCanDataDecorator)?.AdditionalProperties.ToArray() ?? new KeyValuePair<string, object>[0];
                    fs.WriteByte((byte)properties.Length);
                    foreach (var property in properties)
                    {
                        var name = System.Text.Encoding.ASCII.GetBytes(property.Key);
                        byte[] value;
                        using (MemoryStream stream = new MemoryStream())
                        {
                            formatter.Serialize(stream, property.Value);
                            value = stream.ToArray();
                        }
                        fs.WriteByte((byte)name.Length);
                        fs.Write(BitConverter.GetBytes(value.Length), 0, sizeof(int));
                        fs.Write(name, 0, name.Length);
                        fs.Write(value, 0, value.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Загрузка данных с диска.
        /// </summary>
        /// <param name="n">Номер страницы в хранилище.</param>
        /// <returns>Загруженные пакеты.</returns>
        private IEnumerable<FrameCanDataDecorator> LoadFromDisk(int n)
        {
            // The file name is built the same way as in SaveToDisk.
            using (FileStream reader = new FileStream($"{processId}{FileName}{n}", FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                byte[] buffer = new byte[4];
                reader.Read(buffer, 0, 4);
                int length = BitConverter.ToInt32(buffer, 0);
                var framesBytes = new byte[length];
                // Exactly the header's length is read, which leaves the stream at the first
                // property block.
                reader.Read(framesBytes, 0, length);
                var loadedFrames = new FrameParserHelper<FrameLLC>(new CanFrameFactory()).GetBytes(framesBytes, out int k);
                var tempFrames = new List<FrameCanDataDecorator>();
                foreach (var loadedFrame in loadedFrames)
                {
                    if (loadedFrame is FrameCanData fcd)
                    {
                        // Each parsed data frame consumes the next property block. Frames of other
                        // types are parsed but not returned.
                        var decorator = new FrameCanDataDecorator(fcd);
                        var additionalPropertiesCount = reader.ReadByte();
                        for (int l = 0; l < additionalPropertiesCount; l++)
                        {
                            var nameLength = reader.ReadByte();
                            reader.Read(buffer, 0, 4);
                            var nameBuff = new byte[nameLength];
                            reader.Read(nameBuff, 0, nameLength);
                            var propertyName = System.Text.Encoding.ASCII.GetString(nameBuff);
                            var segmentBuf = new byte[BitConverter.ToInt32(buffer, 0)];
                            reader.Read(segmentBuf, 0, segmentBuf.Length);
                            object propertyValue;
                            using (MemoryStream stream = new MemoryStream(segmentBuf))
                            {
                                propertyValue = formatter.Deserialize(stream);
                            }
                            // If a name is repeated, TryAdd keeps its first value.
                            decorator.AdditionalProperties.TryAdd(propertyName, propertyValue);
                        }
                        tempFrames.Add(decorator);
                    }
                }
                // The list is complete before the stream is closed, so the caller does not need
                // the file.
                return tempFrames;
            }
        }
    }
}
