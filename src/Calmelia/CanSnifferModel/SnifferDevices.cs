/*
 * The sniffer devices the scanner finds: their kind, the port to open, and the user's own text
 * about each (kept in devices.xml), plus the notice of devices plugged in or removed.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// ATMX965 devices return the frames they send and run sending scripts themselves; SOLROVEL965
    /// devices do neither. Bt: the same device over Bluetooth.
    /// </summary>
    public enum SnifferDeviceTypes
    {
        ATMX965,
        ATMX965Bt,
        SOLROVEL965,
        SOLROVEL965Bt
    }

    /// <summary>
    /// A sniffer on a serial port, as the scanner found it.
    /// </summary>
    public class CalmeliaSnifferDeviceSpec : INotifyPropertyChanged
    {
        private string comName;
        private int baudRate;
        private SnifferDeviceTypes deviceType;
        private string userDescription;

        public string COMName
        {
            get { return comName; }
            set { Set(ref comName, value, nameof(COMName)); }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set { Set(ref baudRate, value, nameof(BaudRate)); }
        }

        public SnifferDeviceTypes DeviceType
        {
            get { return deviceType; }
            set { Set(ref deviceType, value, nameof(DeviceType)); }
        }

        /// <summary>
        /// The user's own text about the device.
        /// </summary>
        public string UserDescription
        {
            get { return userDescription; }
            set { Set(ref userDescription, value, nameof(UserDescription)); }
        }

        /// <summary>
        /// What identifies the device across scans and restarts: the port name here.
        /// </summary>
        public virtual string Key => COMName;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A sniffer on a USB port: its serial number is the one it shows in DFU mode too.
    /// </summary>
    public class ATMX960DeviceSpec : CalmeliaSnifferDeviceSpec
    {
        private string serialNumber = string.Empty;

        public string SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value ?? string.Empty, nameof(SerialNumber)); }
        }

        public override string Key => SerialNumber.Length > 0 ? SerialNumber : COMName;
    }

    /// <summary>
    /// Tells that a device was plugged in or removed.
    /// </summary>
    public interface IDeviceChangedInformable
    {
        event EventHandler DeviceChanged;
    }
}
