/*
 * Drives the configuration file workflow behind the New, Save and Load commands. Each opens a file
 * dialog in the current file's folder or, when there is none, the executable's folder. Before New
 * or Load replaces the current configuration, unsaved changes reported by the change tracker can
 * be saved first, and a failed save cancels the operation. The reloadable objects are cleared in
 * one pass and reloaded in a second. Saver.FileName is the shared state: a confirmed dialog
 * updates it before saving or reading, unless an earlier save failed.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Calmelia.CanSnifferModel;
using Microsoft.Win32;
using OblaLia.XMLLibrary;
namespace CanSnifferWPF
{
    public class ConfigViewModel : INotifyPropertyChanged
    {
        #region Load, Save commands

        public event EventHandler ClearDemanded;

        public RelayCommand LoadCommand
        {
            get { return loadCommand; }
        }

        public RelayCommand SaveCommand
        {
            get { return saveCommand; }
        }
        public RelayCommand NewCommand
        {
            get { return newCommand; }
        }
        #endregion

        #region Save/Load dependencies

        public ISaveableWithFileName Saver
        {
            get { return saver; }
        }
        public ISaveable UserDescriptionSaver
        {
            get { return userDescriptionSaver; }
        }


        private ConfigurationChangeTracker ConfigurationChangeTracker
        {
            get { return configurationChangeTracker; }
        }

        #endregion
        /// <summary>
        /// The params array collects the objects to clear and reload; with none passed it is empty
        /// and those loops do nothing.
        /// </summary>
        public ConfigViewModel(
                    ISaveableWithFileName saver,
                    ISaveable userDescriptionSaver,
                    ConfigurationChangeTracker configurationChangeTracker,
                    params IReloadable[] reloadable)
        {
            this.saver = saver;
            this.userDescriptionSaver = userDescriptionSaver;
            this.configurationChangeTracker = configurationChangeTracker;
            this.reloadable = reloadable;
            loadCommand = new RelayCommand(Load);
            saveCommand = new RelayCommand(Save);
            newCommand = new RelayCommand(CreateNew);
        }

        /// <summary>
        /// Picks a path for a new configuration, optionally saves pending changes to the old file,
        /// then writes to the new path. Answering No to the new-configuration question clears and
        /// reloads each reloadable before the save. Answering Yes keeps the current content, so the
        /// new file starts as a copy. Cancelling the dialog changes nothing.
        /// </summary>
        private void CreateNew(object obj)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            // GetDirectoryName is called only on a non-empty name. A bare file name yields an
            // empty directory and so also falls back to the executable's folder.
            string directoryName = string.IsNullOrEmpty(Saver.FileName) ? null : System.IO.Path.GetDirectoryName(Saver.FileName);
            if (string.IsNullOrEmpty(directoryName))
                directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sfd.InitialDirectory = directoryName;
            sfd.RestoreDirectory = true;
            sfd.DefaultExt = ".xml";
            sfd.Filter = Properties.Resources.XMLDocuments + " (.xml)|*.xml|" + Properties.Resources.AllFiles + "|*.*";
            sfd.Title = Properties.Resources.ConfigurationNewTitle;

            if (sfd.ShowDialog() == true)
            {
                if (ConfigurationChangeTracker.UnsavedChanges && MessageBox.Show(Properties.Resources.ConfigurationSaveQuestion,
                        Properties.Resources.ConfigurationSave,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        // This save goes to the old file name, because FileName is replaced only
                        // after this prompt.
                        Saver.Save();
                    }
                    catch
                    {
                        MessageBox.Show(Properties.Resources.ConfigurationSaveErrorInfo,
                            Properties.Resources.ConfigurationSaveError,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        return;
                    }
                }

                if (MessageBox.Show(Properties.Resources.ConfigurationNewQuestion,
                        Properties.Resources.ConfigurationNewMessageBoxTitle,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    foreach (var elem in reloadable)
                    {
                        elem.Clear();
                    }
                    foreach (var elem in reloadable)
                    {
                        elem.Reload();
                    }
                }
                // A failure here only shows an error. FileName already points at the new path, so
                // the next save targets it.
                Saver.FileName = sfd.FileName;
                try
                {
                    Saver.Save();
                }
                catch
                {
                    MessageBox.Show(Properties.Resources.ConfigurationSaveErrorInfo,
                        Properties.Resources.ConfigurationSaveError,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Prefills the dialog with the current file name and, once confirmed, saves the
        /// configuration and then the user description. Both share one try block, so if the
        /// configuration save throws, the description is not saved and a single error box is shown.
        /// </summary>
        private void Save(object obj)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            string directoryName = string.IsNullOrEmpty(Saver.FileName) ? null : System.IO.Path.GetDirectoryName(Saver.FileName);
            if (string.IsNullOrEmpty(directoryName))
                directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sfd.InitialDirectory = directoryName;
            sfd.FileName =Saver.FileName;
            sfd.RestoreDirectory = true;
            sfd.DefaultExt = ".xml";
            sfd.Filter = Properties.Resources.XMLDocuments+ " (.xml)|*.xml|"+Properties.Resources.AllFiles+"|*.*";
            sfd.Title = Properties.Resources.SaveConfigTitle;

            if (sfd.ShowDialog() == true)
            {
                Saver.FileName = sfd.FileName;
                try
                {
                    Saver.Save();
                    userDescriptionSaver.Save();
                }
                catch
                {
                    MessageBox.Show(Properties.Resources.ConfigurationSaveErrorInfo,
                        Properties.Resources.ConfigurationSaveError,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }

        }
        /// <summary>
        /// Loads a chosen file: offers to save unsaved changes, clears each reloadable, reads the
        /// new file and reloads. A failed read only shows an error, and Reload still runs
        /// afterwards.
        /// </summary>
        private void Load(object obj)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            string directoryName = string.IsNullOrEmpty(Saver.FileName) ? null : System.IO.Path.GetDirectoryName(Saver.FileName);
            if (string.IsNullOrEmpty(directoryName))
                directoryName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            ofd.InitialDirectory = directoryName;
            ofd.RestoreDirectory = true;
            ofd.DefaultExt = ".xml";
            ofd.Filter = Properties.Resources.XMLDocuments + " (.xml)|*.xml|" + Properties.Resources.AllFiles + "|*.*";
            ofd.Title = Properties.Resources.LoadConfigTitle;

            if (ofd.ShowDialog() == true)
            {
                if (ConfigurationChangeTracker.UnsavedChanges && MessageBox.Show(Properties.Resources.ConfigurationSaveQuestion, 
                    Properties.Resources.ConfigurationSave,
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        Saver.Save();
                    }
                    catch
                    {
                        MessageBox.Show(Properties.Resources.ConfigurationSaveErrorInfo,
                            Properties.Resources.ConfigurationSaveError,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        return;
                    }

                }


                // Clear runs on each reloadable before the read and Reload on each after it, so
                // the read happens between the two passes.
                foreach (var elem in reloadable)
                {
                    elem.Clear();
                }
                Saver.FileName = ofd.FileName;
                if (!Saver.Read())
                    MessageBox.Show(Properties.Resources.ConfigurationLoadErrorInfo,
                        Properties.Resources.ConfigurationLoadError,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                foreach (var elem in reloadable)
                {
                    elem.Reload();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises ClearDemanded with empty arguments, and only when a handler is attached.
        /// </summary>
        protected void NotifyClearDemanded()
        {
            if (ClearDemanded != null) ClearDemanded(this, EventArgs.Empty);
        }


        ISaveableWithFileName saver;
        private ISaveable userDescriptionSaver;
        RelayCommand loadCommand;
        RelayCommand saveCommand;
        RelayCommand newCommand;
        ConfigurationChangeTracker configurationChangeTracker;
        IReloadable[] reloadable;
    }
}
