/*
 * Replacement for the outside communication library's boot loader manager: lists the devices in
 * DFU mode and writes a firmware file to one of them, telling progress, success and failure
 * through its properties.
 */
namespace OblaLia.CommunicationClassLibrary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using DFU_Example;

    public class BootLoaderManager : INotifyPropertyChanged
    {
        private readonly IFirmwareUpdater firmwareUpdater;
        private bool loading;
        private bool loadError;
        private bool success;
        private IEnumerable<DFUDevice> dfuDevices = new List<DFUDevice>();

        public BootLoaderManager(IFirmwareUpdater firmwareUpdater, IFirmwareUpdateDevicesFinder devicesFinder)
        {
            this.firmwareUpdater = firmwareUpdater;
            FirmwareUpdateDevicesFinder = devicesFinder;
        }

        public IFirmwareUpdateDevicesFinder FirmwareUpdateDevicesFinder { get; private set; }

        /// <summary>
        /// The firmware file BootProgram writes.
        /// </summary>
        public string FileName { get; set; }

        public bool Loading
        {
            get { return loading; }
            private set { Set(ref loading, value, nameof(Loading)); }
        }

        public bool LoadError
        {
            get { return loadError; }
            private set { Set(ref loadError, value, nameof(LoadError)); }
        }

        public bool Success
        {
            get { return success; }
            private set { Set(ref success, value, nameof(Success)); }
        }

        /// <summary>
        /// The devices in DFU mode found by the last ScanDevices; never null.
        /// </summary>
        public IEnumerable<DFUDevice> DFUDevices
        {
            get { return dfuDevices; }
            private set
            {
                dfuDevices = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DFUDevices)));
            }
        }

        public void ScanDevices()
        {
            DFUDevices = FirmwareUpdateDevicesFinder.FindDFU_Devices(FirmwareUpdate.VendorId, FirmwareUpdate.ProductId).ToList();
        }

        /// <summary>
        /// Writes FileName to the DFU device at devicePath: Loading while it runs, then Success or
        /// LoadError, then the device list is read again.
        /// </summary>
        public void BootProgram(string devicePath)
        {
            LoadError = false;
            Success = false;
            Loading = true;
            bool written;
            try
            {
                written = firmwareUpdater.Update(devicePath, FileName);
            }
            catch (Exception)
            {
                written = false;
            }
            Success = written;
            LoadError = !written;
            Loading = false;
            ScanDevices();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set(ref bool field, bool value, string propertyName)
        {
            if (field == value)
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
