/*
 * Loads a file into, or saves it from, the whole content of a WPF RichTextBox as plain text. Both
 * use a TextRange that spans the document from its start to its end.
 */
namespace CanSnifferWPF
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    public static class RichTextBoxManager
    {
        public static void LoadToRichTextBox(RichTextBox richTextBox, string fileName)
        {
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

            // OpenOrCreate means a missing file is created empty rather than raising an error.
            FileStream fileStream = new FileStream(fileName, FileMode.OpenOrCreate);

            try
            {
                textRange.Load(fileStream, DataFormats.Text);
            }
            finally
            {
                fileStream.Close();
            }
        }

        public static void SaveFromRichTextBox(RichTextBox richTextBox, string fileName)
        {
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

            // Create truncates an existing file, so the saved text replaces its old content
            // entirely.
            FileStream fileStream = new FileStream(fileName, FileMode.Create);

            try
            {
                textRange.Save(fileStream, DataFormats.Text);
            }
            finally
            {
                fileStream.Close();
            }
        }
    }

}
