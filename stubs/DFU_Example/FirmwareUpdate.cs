/*
 * Stand-in for the DFU library (DFU_Example) and the USB devices it sees: the devices in DFU mode
 * are the simulated sniffers that restarted in it, and an update writes the chosen file to one.
 */
namespace DFU_Example
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using SnifferSimulation;

    /// <summary>
    /// A USB device in DFU mode.
    /// </summary>
    public class DFUDevice
    {
        public DFUDevice(string serialNumber, string devicePath)
        {
            SerialNumber = serialNumber;
            DevicePath = devicePath;
        }

        public string SerialNumber { get; private set; }

        public string DevicePath { get; private set; }
    }

    public interface IFirmwareUpdateDevicesFinder
    {
        IEnumerable<DFUDevice> FindDFU_Devices(ushort vendorId, ushort productId);
    }

    public interface IFirmwareUpdater
    {
        /// <summary>
        /// Writes the firmware file to the device; false on any failure.
        /// </summary>
        bool Update(string devicePath, string fileName);
    }

    public class FirmwareUpdate : IFirmwareUpdater, IFirmwareUpdateDevicesFinder
    {
        public const ushort VendorId = 0x0483;
        public const ushort ProductId = 0xDF11;

        public IEnumerable<DFUDevice> FindDFU_Devices(ushort vendorId, ushort productId)
        {
            if (vendorId != VendorId || productId != ProductId)
                return new List<DFUDevice>();
            return SimulatedSniffer.Devices.Where(d => d.InDfuMode).Select(d => new DFUDevice(d.SerialNumber, d.DfuDevicePath)).ToList();
        }

        public bool Update(string devicePath, string fileName)
        {
            var device = SimulatedSniffer.Devices.FirstOrDefault(d => d.InDfuMode && d.DfuDevicePath == devicePath);
            if (device == null || string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return false;
            return device.Flash(File.ReadAllBytes(fileName));
        }
    }
}
