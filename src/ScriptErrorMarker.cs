/*
 * Produces a text column, aligned line for line with a script, that shows a marker on each line
 * whose command is an EmptyCommand flagged with an error and nothing on the others. Update
 * rebuilds Text from the command list, and the private setter raises PropertyChanged so a bound
 * view shows the new markers.
 */
namespace CanSnifferWPF
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Calmelia.CanSnifferModel;

    public class ScriptErrorMarker : INotifyPropertyChanged
    {
        private string text;
        /// <summary>
        /// Marker text placed on error lines, supplied by the creator.
        /// </summary>
        private string emptyLine;
        
        public string Text
        {
            get
            {
                return text;
            }

            private set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public ScriptErrorMarker(string emptyLine)
        {
            this.emptyLine = emptyLine;
        }

        public void Update(IEnumerable<ICommand> commands)
        {
            List<string> lines = new List<string>();

            foreach (var command in commands)
            {
                if (command is EmptyCommand && (command as EmptyCommand).Error)
                {
                    lines.Add(emptyLine);
                }
                else 
                    lines.Add(string.Empty);
            }

            // For three commands where only the second is a failing EmptyCommand, Text is an empty
            // line, the marker and another empty line, joined with CRLF. An empty command list
            // gives an empty string.
            Text = string.Join("\r\n", lines);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
