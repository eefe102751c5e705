/*
 * Offers three commands that call Save on every registered saver in order and differ only in how
 * they tell the user. Save reports failures only, SaveWithConfirmation reports both success and
 * failure, and SaveWithQuestion first asks whether to save and can cancel an operation whose
 * CancelEventArgs came in as the parameter. The question is asked only when no change tracker was
 * given or the tracker reports unsaved changes. A saver that returns false or throws makes the
 * whole run count as failed.
 */
using Calmelia.CanSnifferModel;
using CanSnifferWPF.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using MPProject.XMLLibrary;

namespace CanSnifferWPF
{
    public class SaveCommandViewModel 
    {
        /// <summary>
        /// Null when the object is built through the savers-only constructor, and then
        /// SaveWithQuestion asks every time.
        /// </summary>
        private ConfigurationChangeTracker configurationChangeTracker; 
        public RelayCommand Save { get; private set; }
        public RelayCommand SaveWithConfirmation { get; private set; }
        public RelayCommand SaveWithQuestion { get; private set; } 

        public SaveCommandViewModel(params ISaveable[] savers)
            : this(null, savers)
        { }

        /// <summary>
        /// Filled once in the constructor; the order given there is the order of saving.
        /// </summary>
        List<ISaveable> savers = new List<ISaveable>();
        
        public SaveCommandViewModel(ConfigurationChangeTracker configurationChangeTracker, params ISaveable[] savers)
        {
            this.savers.AddRange(savers);
            this.configurationChangeTracker = configurationChangeTracker;
            Save = new RelayCommand(SaveExecute);
            SaveWithConfirmation = new RelayCommand(SaveWithConfirmationExecute);
            SaveWithQuestion = new RelayCommand(SaveWithQuestionExecute);
        }

        private void SaveWithQuestionExecute(object obj)
        {
            // Starts as OK so that when nothing is unsaved, no question is shown and the Cancel
            // check below stays false.
            var result = MessageBoxResult.OK;
            bool success = true;
            if(configurationChangeTracker == null || configurationChangeTracker.UnsavedChanges)
                if((result = MessageBox.Show(Resources.ConfigurationSaveQuestion, Resources.ConfigurationSave,
                               MessageBoxButton.YesNoCancel, MessageBoxImage.Question)) == MessageBoxResult.Yes)
                {
                    try
                    {
                        foreach (var saver in savers)
                        {
                            // The &= operator always evaluates Save, so a false result does not
                            // skip later savers: true, false, true runs all three savers and ends
                            // with false. A throw stops the loop at that saver, and the later
                            // savers do not run.
                            success &= saver.Save();
                        }
                    }
                    catch
                    {
                        success = false;
                    }
                    finally
                    {
                        if (!success)
                            MessageBox.Show(Resources.ConfigurationSaveErrorInfo, Resources.ConfigurationSaveError,
                                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            // Only a Cancel answer sets Cancel; a No answer returns without saving and lets the
            // operation go on.
            var eventArgs = (obj as CancelEventArgs);
            if (result == MessageBoxResult.Cancel && eventArgs != null)
                eventArgs.Cancel = true;
        }
        
        private void SaveWithConfirmationExecute(object obj)
        {
            bool success = true;
            try
            {
                foreach (var saver in savers)
                {
                    success &= saver.Save();
                }
            }
            catch 
            {
                success = false;
            }
            finally
            {
                if (success)
                    MessageBox.Show(Resources.ConfigurationSaved);
                else
                    MessageBox.Show(Resources.ConfigurationSaveErrorInfo, Resources.ConfigurationSaveError,
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SaveExecute(object obj)
        {
            bool success = true;
            try
            {
                foreach (var saver in savers)
                {
                    success &= saver.Save();
                }
            }
            catch
            {
                success = false;
            }
            finally
            {
                if (!success)
                    ShowSaveError();
            }
        }

        private static void ShowSaveError()
        {
            MessageBox.Show(Resources.ConfigurationSaveErrorInfo, Resources.ConfigurationSaveError,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
