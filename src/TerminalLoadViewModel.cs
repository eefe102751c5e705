/*
 * Loads a saved frame log from a text file into storage, and the load is only enabled while the
 * communication link is not connected. The command's enabled state is re-queried on every property
 * change of the communication object, and Dispose detaches that handler.
 */
using System;
using System.Windows.Input;
using Calmelia.CanSnifferModel;
using CanSnifferWPF.Properties;
using Microsoft.Win32;
using OblaLia.CommunicationClassLibrary;

namespace CanSnifferWPF
{
    public class TerminalLoadViewModel : IDisposable
    {
        private MyCommand loadCommand;
        private ICommunication communication;
        private StorageToDisplayChainManager<FrameLLC> storageToDisplayChainManager;
        private bool alreadyDisposed;

        public MyCommand LoadCommand
        {
            get
            {
                return loadCommand;
            }
        }

        public TerminalLoadViewModel(ICommunication communication, StorageToDisplayChainManager<FrameLLC> storageToDisplayChainManager)
        {
            loadCommand = new MyCommand(LoadExecute, CanLoadExecute);
            this.communication = communication;
            this.storageToDisplayChainManager = storageToDisplayChainManager;
            this.communication.PropertyChanged += OnUpdate;
        }

        private void OnUpdate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            loadCommand.FireCanExecutedChanged();
        }

        private bool CanLoadExecute()
        {
            return !communication.IsConnected;
        }

        /// <summary>
        /// A cancelled dialog leaves the display and storage untouched. Otherwise the display is
        /// cleared first, so the file's frames replace what was shown.
        /// </summary>
        private void LoadExecute()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = ".txt";
            dlg.Filter = Resources.TextDocuments + "|*.txt"
                + "|" + Resources.AllFiles + "|*.*";
            if (dlg.ShowDialog() == true)
            {               
                string fileName = dlg.FileName;

                storageToDisplayChainManager.ClearDisplay();
                // Each decorator wraps the next loader with its own tokens. FramesFileLoader
                // raises FramesReceived, which is wired straight to the storage's GetFrames, so
                // parsed frames land in storage as they arrive.
                var framesFileLoader = new FramesFileLoader(
                    new SourceFrameLoader(
                    new TimeLoaderDecorator(
                    new BasicFrameLoader(new string[] { "\t" }, new string[] { " " }, 'l')
                        , "T", ':'), "S", '>', '<')
                        , 1000);
                framesFileLoader.FramesReceived += storageToDisplayChainManager.Storage.GetFrames;
                Mouse.OverrideCursor = Cursors.Wait;
                // The wait cursor is set before the load is dispatched. After Load returns, the
                // storage handler is removed again. The cursor reset goes through
                // DispatcherExtension.InvokeIfRequired because WPF cursor changes must run on the
                // UI thread.
                storageToDisplayChainManager.DispatchUserAction(() =>
                {
                    framesFileLoader.Load(fileName);
                    framesFileLoader.FramesReceived -= storageToDisplayChainManager.Storage.GetFrames;
                    DispatcherExtension.InvokeIfRequired(() => { Mouse.OverrideCursor = null; });
                });                
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;

            communication.PropertyChanged -= OnUpdate;
            alreadyDisposed = true;
        }

        #endregion
    }
}
