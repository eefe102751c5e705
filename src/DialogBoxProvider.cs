/*
 * Shows the standard Windows save and open file dialogs with a filter, title and default extension
 * from the caller. Each returns whether the user confirmed, and gives the chosen path through an
 * out parameter.
 */
namespace CanSnifferWPF
{
    using Microsoft.Win32;

    public class DialogBoxProvider : IUserDialogable
    {
        public bool OpenSaveDialog(string filter, string title, string extension, out string fileName)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Puts the process's current directory back after the dialog closes, so browsing does
            // not move later relative paths.
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Filter = filter;
            saveFileDialog.Title = title;
            // Appended when the user types a file name without an extension.
            saveFileDialog.DefaultExt = extension;

            if (saveFileDialog.ShowDialog().Value)
            {
                fileName = saveFileDialog.FileName;
                return true;
            }
            else
            {
                // Cancelling yields an empty name together with false, so callers must check the
                // return value before using the path.
                fileName = string.Empty;
                return false;
            }
        }

        public bool OpenLoadDialog(string filter, string title, string extension, out string fileName)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = filter;
            openFileDialog.Title = title;
            openFileDialog.DefaultExt = extension;

            if (openFileDialog.ShowDialog().Value)
            {
                fileName = openFileDialog.FileName;
                return true;
            }
            else
            {
                fileName = string.Empty;
                return false;
            }
        }
    }
}
