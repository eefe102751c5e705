/*
 * Replacement for the outside communication library's device scanning. WMIATMXDeviceScanner stands
 * in for the WMI query of the sniffers' serial ports: it lists the simulated sniffers that are not
 * in DFU mode.
 */
namespace OblaLia.CommunicationClassLibrary
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Calmelia.CanSnifferModel;

    public interface IATMXDeviceScannner : INotifyPropertyChanged
    {
        /// <summary>
        /// The devices found by the last scan; never null.
        /// </summary>
        IEnumerable<CalmeliaSnifferDeviceSpec> COMs { get; }

        bool IsScanning { get; }

        /// <summary>
        /// Scans and raises PropertyChanged("COMs") before it returns.
        /// </summary>
        void Scan();
    }
}

namespace MPProject.CommunicationClassLibrary
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Calmelia.CanSnifferModel;
    using OblaLia.CommunicationClassLibrary;

    /// <summary>
    /// A scan at a time: IsScanning while it runs, then a new COMs list of new device objects.
    /// </summary>
    public abstract class DevicesScanner : IATMXDeviceScannner
    {
        private readonly object scanLock = new object();
        private IEnumerable<CalmeliaSnifferDeviceSpec> coms = new List<CalmeliaSnifferDeviceSpec>();
        private bool isScanning;

        public IEnumerable<CalmeliaSnifferDeviceSpec> COMs
        {
            get { return coms; }
            private set
            {
                coms = value;
                NotifyPropertyChange(nameof(COMs));
            }
        }

        public bool IsScanning
        {
            get { return isScanning; }
            private set
            {
                isScanning = value;
                NotifyPropertyChange(nameof(IsScanning));
            }
        }

        public void Scan()
        {
            lock (scanLock)
            {
                IsScanning = true;
                try
                {
                    COMs = FindDevices().ToList();
                }
                finally
                {
                    IsScanning = false;
                }
            }
        }

        protected abstract IEnumerable<CalmeliaSnifferDeviceSpec> FindDevices();

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace OblaLia.CommunicationClassLibrary.PortFinder
{
    using System.Collections.Generic;
    using System.Linq;
    using Calmelia.CanSnifferModel;
    using MPProject.CommunicationClassLibrary;
    using SnifferSimulation;

    public class WMIATMXDeviceScanner : DevicesScanner
    {
        /// <param name="timeout">Time allowed to the WMI query, in ms; the stand-in needs none.</param>
        public WMIATMXDeviceScanner(int timeout)
        {
            Timeout = timeout;
        }

        public int Timeout { get; private set; }

        protected override IEnumerable<CalmeliaSnifferDeviceSpec> FindDevices()
        {
            return SimulatedSniffer.Devices.Where(d => !d.InDfuMode).Select(d => new ATMX960DeviceSpec
            {
                COMName = d.PortName,
                BaudRate = d.BaudRate,
                DeviceType = d.DeviceType,
                SerialNumber = d.SerialNumber
            });
        }
    }
}
