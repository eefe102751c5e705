/*
 * Replacement for the outside communication library's device scanning. WMIATMXDeviceScanner stands
 * in for the WMI query of the sniffers' serial ports: it lists the simulated sniffers that are not
 * in DFU mode. The program also names the scanner DevicesScanner (imported from
 * MPProject.CommunicationClassLibrary); the alias joins that name.
 */
global using DevicesScanner = OblaLia.CommunicationClassLibrary.PortFinder.WMIATMXDeviceScanner;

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

namespace OblaLia.CommunicationClassLibrary.PortFinder
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Calmelia.CanSnifferModel;
    using SnifferSimulation;

    /// <summary>
    /// A scan at a time: IsScanning while it runs, then a new COMs list of new device objects.
    /// </summary>
    public class WMIATMXDeviceScanner : IATMXDeviceScannner
    {
        private readonly object scanLock = new object();
        private IEnumerable<CalmeliaSnifferDeviceSpec> coms = new List<CalmeliaSnifferDeviceSpec>();
        private bool isScanning;

        /// <param name="timeout">Time allowed to the WMI query, in ms; the stand-in needs none.</param>
        public WMIATMXDeviceScanner(int timeout)
        {
        }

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
                    COMs = SimulatedSniffer.Devices.Where(d => !d.InDfuMode).Select(d => (CalmeliaSnifferDeviceSpec)new ATMX960DeviceSpec
                    {
                        COMName = d.PortName,
                        BaudRate = d.BaudRate,
                        DeviceType = d.DeviceType,
                        SerialNumber = d.SerialNumber
                    }).ToList();
                }
                finally
                {
                    IsScanning = false;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
