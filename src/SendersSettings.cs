/*
 * Holds the mode used by the senders view, one of None, FastSending or Parameters. It raises
 * PropertyChanged after every assignment so bound controls follow it.
 */
namespace CanSnifferWPF
{
    using System.ComponentModel;

    public class SendersSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Fast sending is the starting mode.
        /// </summary>
        SendersMode sendersMode = SendersMode.FastSending;

        public enum SendersMode
        {
            None, FastSending, Parameters
        }

        public SendersMode Mode
        {
            get
            {
                return sendersMode;
            }
            set
            {
                sendersMode = value;
                // Notifies even when the same mode is assigned again.
                NotifyPropertyChange("Mode");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
