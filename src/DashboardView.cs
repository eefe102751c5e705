/*
 * Stores a named dashboard as a plain list of control view models. Renames are announced with the
 * previous name attached, which DashboardViewsDic uses to undo a rename.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml.Schema;

namespace CanSnifferWPF
{
    public class DashboardView : INotifyPropertyChanged
    {
        private string name;

        List<CanSnifferControlViewModel> controlsViewModelCollection = new List<CanSnifferControlViewModel>();
        /// <summary>
        /// Oba akcesory delegują do controlsViewModelCollection
        /// </summary>
        public IEnumerable<CanSnifferControlViewModel> ControlsViewModelCollection
        {
            // Both accessors copy. Callers get a snapshot list, and changing that list does not
            // alter the view. Assigning null throws from ToList.
            get
            {
                return controlsViewModelCollection.ToList();
            }
            set
            {
                controlsViewModelCollection = value.ToList();
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            // Raises the event on every assignment, even when the name is unchanged, and passes
            // the previous name as OldValue.
            set
            {
                var oldValue = name;
                name = value;
                NotifyPropertyChangedWithOldValue("Name", oldValue);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void NotifyPropertyChangedWithOldValue(string propertyName, object oldValue)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgsWithOldValue(propertyName, oldValue));
        }
    }
}
