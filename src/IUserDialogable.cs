/*
 * Opens save or load file dialogs, returning a bool and the file name through an out parameter.
 */
namespace CanSnifferWPF
{
    public interface IUserDialogable
    {
        bool OpenSaveDialog(string filter, string title, string extension, out string fileName);
        bool OpenLoadDialog(string filter, string title, string extension, out string fileName);       
    }
}
