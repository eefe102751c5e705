/*
 * Mirrors a device scanner's list into a bindable collection. Whenever the scanner raises
 * PropertyChanged, the changed property is read by reflection. If that property holds a sequence
 * of objects, DeviceList is cleared and refilled through the dispatcher. ConnectedDevice is a
 * separate selection that only raises its own change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    public class AvailableDevicesStorage : INotifyPropertyChanged
    {
        private object connectedDevice;
        public ObservableCollection<object> DeviceList { get; set; }


        public object ConnectedDevice
        {
            get { return connectedDevice; }
            set
            {
                connectedDevice = value;
                NotifyPropertyChange("ConnectedDevice");
            }
        }


        public AvailableDevicesStorage(INotifyPropertyChanged deviceScanner)
        {
            DeviceList = new ObservableCollection<object>();
            deviceScanner.PropertyChanged += new PropertyChangedEventHandler(OnDevicesChanged);
        }

        private void OnDevicesChanged(object sender, PropertyChangedEventArgs e)
        {
            // The reported name is looked up on the scanner's runtime type. A name with no
            // matching public property is ignored, and so is a value that is not an
            // IEnumerable<object>, such as a bool or a List<int>.
            var pInfo = sender.GetType().GetProperty(e.PropertyName);
            if (pInfo != null)
            {
                var value = pInfo.GetValue(sender, null);
                if (value is IEnumerable<object>)
                {
                    // The clear and each add are dispatched one by one, so bound views see a Reset
                    // followed by one Add per item rather than a single replacement.
                    DispatcherExtension.InvokeIfRequired(() => DeviceList.Clear());
                    foreach (object item in value as IEnumerable<object>)
                    {
                        DispatcherExtension.InvokeIfRequired(() => DeviceList.Add(item));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
