/*
 * Lets the user load a firmware file onto a device. The device can already be in DFU mode, or it
 * can be an ATMX965 sniffer that is first switched into that mode over its serial link. The
 * constructor and OnDevicesChanged build AvailableDevices from BootLoaderManager's DFU devices
 * plus the ATMX965 entries in the device storage, and rebuild it whenever either source raises a
 * change. LoadProgram checks a registry key, then starts a thread that picks a file, asks for
 * confirmation, finds the device path and passes it to BootLoaderManager.BootProgram.
 * BootLoaderManager reports progress as property changes, which OnDevicesChanged turns into
 * StateInfo and Failure. Dispose detaches both handlers.
 */
using Calmelia.CanSnifferModel;
using DFU_Example;
using Microsoft.Win32;
using OblaLia.CommunicationClassLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;

namespace CanSnifferWPF
{
    public class BootLoaderViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// Serial link used to send the mode-switch frame to an ATMX965. It is reopened with the
        /// device's COM name and baud rate when that device is not the connected one, and it is
        /// always closed after the frame is sent.
        /// </summary>
        private ICommunication communicationModule;
        /// <summary>
        /// Source of stored devices. Only ATMX960DeviceSpec entries whose DeviceType is ATMX965
        /// reach AvailableDevices.
        /// </summary>
        private AvailableDevicesStorage atmxDeviceStorage;
        private MyCommand loadProgram;
        private BootLoaderManager bootLoaderManager;
        /// <summary>
        /// List bound by the view, ordered with DFU devices first and ATMX965 entries after. After
        /// construction it is only cleared and refilled, never replaced.
        /// </summary>
        private ObservableCollection<Object> availableDevices;
        private string stateInfo;
        private bool failure;
        /// <summary>
        /// Makes Dispose detach the handlers at most once.
        /// </summary>
        private bool alreadyDisposed = false;

        /// <summary>
        /// Page offered to the user when the registry key below is missing.
        /// </summary>
        private static readonly string VCReditributableWebSite = "https://www.microsoft.com/en-us/download/details.aspx?id=40784";
        /// <summary>
        /// Subkey of LocalMachine whose presence LoadProgramExecute takes to mean the runtime is
        /// installed. If it is absent, loading does not start.
        /// </summary>
        private static readonly string VCRedistributableRegistryKey = "SOFTWARE\\Classes\\Installer\\Dependencies\\{f65db027-aff3-4070-886a-0d87064aabb1}";
        
        #endregion Fields

        #region Properties
        public MyCommand LoadProgram
        {
            get { return loadProgram; }
            private set { loadProgram = value; }
        }

        public BootLoaderManager BootLoaderManager
        {
            get { return bootLoaderManager; }
            private set { bootLoaderManager = value; }
        }

        public ObservableCollection<Object> AvailableDevices
        {
            get { return this.availableDevices; }
            private set { this.availableDevices = value; }
        }

        public String StateInfo
        {
            get { return stateInfo; }
            private set
            {
                stateInfo = value;
                NotifyPropertyChange("StateInfo");
            }
        }

        /// <summary>
        /// Reset to false at the start of each confirmed load. Set to true on a load error, or when
        /// no device path can be found.
        /// </summary>
        public bool Failure
        {
            get { return failure; }
            private set
            {
                failure = value;
                NotifyPropertyChange("Failure");
            }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Both sources are subscribed before the list is filled, so any later change in either one
        /// triggers a rebuild.
        /// </summary>
        public BootLoaderViewModel(BootLoaderManager bootLoaderManager, AvailableDevicesStorage availableDeviceStorage, ICommunication communicationModule)
        {
            this.communicationModule = communicationModule;
            this.AvailableDevices = new ObservableCollection<Object>();
            this.BootLoaderManager = bootLoaderManager;
            // One handler serves both PropertyChanged and CollectionChanged. Method-group
            // conversion accepts its EventArgs parameter for either delegate, and the handler
            // tells the two cases apart by the runtime type of the argument.
            this.BootLoaderManager.PropertyChanged += OnDevicesChanged;
            this.atmxDeviceStorage = availableDeviceStorage;
            this.atmxDeviceStorage.DeviceList.CollectionChanged += OnDevicesChanged;
            LoadProgram = new MyCommand(LoadProgramExecute, CanLoadProgramExecute);
            this.AvailableDevices.Clear();
            var storedDevices = atmxDeviceStorage.DeviceList.ToList();
            // DFUDevices may be null. In that case only storage entries are listed.
            var dfu = BootLoaderManager.DFUDevices != null ? BootLoaderManager.DFUDevices.ToList() : null;
            if (dfu != null)
            {
                foreach (var x in dfu)
                    this.AvailableDevices.Add(x);
            }
            if (storedDevices != null)
            {
                // A stored list holding one ATMX965 spec and one spec of another type adds only
                // the ATMX965 entry.
                foreach (var x in storedDevices.Where(x => x is ATMX960DeviceSpec && ((ATMX960DeviceSpec)x).DeviceType == SnifferDeviceTypes.ATMX965))
                    this.AvailableDevices.Add(x);
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Any BootLoaderManager property change re-queries LoadProgram's CanExecute, because
        /// Loading may have changed. Each status message is set only when its flag has become true,
        /// not when the flag is cleared.
        /// </summary>
        private void OnDevicesChanged(object sender, EventArgs e)
        {
            if (e is PropertyChangedEventArgs)
            {
                PropertyChangedEventArgs propertyChanged = (PropertyChangedEventArgs)e;
                LoadProgram.FireCanExecutedChanged();
                if (propertyChanged.PropertyName == "Loading") //Ho fatto un confronto di stringhe perchè non mi veniva riconosciuto come evento
                {
                    if (BootLoaderManager.Loading)
                        StateInfo = Properties.Resources.BootLoaderInProgress;
                }
                if (propertyChanged.PropertyName == "LoadError")
                {
                    if (BootLoaderManager.LoadError)
                    {
                        this.Failure = true;
                        StateInfo = CanSnifferWPF.Properties.Resources.BootLoaderLoadError;
                    }
                }
                if (propertyChanged.PropertyName == "Success")
                {
                    if (BootLoaderManager.Success)
                        StateInfo = CanSnifferWPF.Properties.Resources.BootLoaderSuccess;
                }
            }
            // A DFUDevices change or any storage collection change rebuilds the whole list from
            // both sources instead of applying the change itself, so the order stays DFU devices
            // first, then ATMX965 entries.
            if ((e is PropertyChangedEventArgs && ((PropertyChangedEventArgs)e).PropertyName == "DFUDevices") || e is NotifyCollectionChangedEventArgs)
            {
                Action act = () =>
                {
                    this.AvailableDevices.Clear();
                    List<Object> storedDevices = atmxDeviceStorage.DeviceList.ToList();
                    List<DFUDevice> dfuDevices = BootLoaderManager.DFUDevices != null ? BootLoaderManager.DFUDevices.ToList() : null;
                    // Only for a DFUDevices change, stored specs whose serial number matches a DFU
                    // device's serial number (ignoring case) are dropped, so a unit that rebooted
                    // into DFU mode appears once, as its DFU entry. For example, stored "ab12" and
                    // DFU "AB12" leaves only the DFU entry. A storage collection change skips this
                    // step.
                    if (e is PropertyChangedEventArgs && ((PropertyChangedEventArgs)e).PropertyName == "DFUDevices")
                    {
                        List<Object> devicesInDfuMode = storedDevices.Where(x => x is ATMX960DeviceSpec && dfuDevices != null && dfuDevices.Any(y => ((ATMX960DeviceSpec)x).SerialNumber.ToUpper() == y.SerialNumber.ToUpper())).ToList();
                        foreach (Object x in devicesInDfuMode)
                        {
                            storedDevices.Remove(x);
                        }
                    }
                    if (dfuDevices != null)
                    {
                        foreach (var x in dfuDevices)
                            this.AvailableDevices.Add(x);
                    }
                    if (storedDevices != null)
                    {
                        foreach (var x in storedDevices.Where(x => x is ATMX960DeviceSpec && ((ATMX960DeviceSpec)x).DeviceType == SnifferDeviceTypes.ATMX965))
                        {
                            this.AvailableDevices.Add(x);
                        }
                    }
                };
                act.InvokeIfRequired();
            }
        }

        /// <summary>
        /// The command parameter is the selected device. The command is enabled only while no load
        /// runs, and only for a DFUDevice or an ATMX965 spec.
        /// </summary>
        private Boolean CanLoadProgramExecute(Object obj)
        {
            return !BootLoaderManager.Loading && (obj is DFUDevice || (obj is ATMX960DeviceSpec && ((ATMX960DeviceSpec)obj).DeviceType == SnifferDeviceTypes.ATMX965));
        }

        /// <summary>
        /// If reading the registry throws SecurityException, the check is skipped and loading goes
        /// ahead. If the key is missing and access was allowed, the user may open the download
        /// page, and the method returns without loading whatever the answer.
        /// </summary>
        private void LoadProgramExecute(Object obj)
        {
            RegistryKey registryKey = null;
            bool permissionGranted = true;
            try
            {
                registryKey = Registry.LocalMachine.OpenSubKey(VCRedistributableRegistryKey);
            }
            catch (System.Security.SecurityException)
            {
                permissionGranted = false;
            }
            if (registryKey == null && permissionGranted)
            {
                if (MessageBox.Show(CanSnifferWPF.Properties.Resources.VCRedistibutible + "  " + VCReditributableWebSite + "?", "Visual C++ 2013 Redistributable (x86)", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    Process.Start(VCReditributableWebSite);
                return;
            }
            // The key serves only as a presence test, so it is released right away. The
            // null-conditional covers the case where access was denied.
            registryKey?.Dispose();
            // Checked again so that calling Execute directly during a load does not start a second
            // load thread.
            if (!BootLoaderManager.Loading)
            {
                // The dialog, the confirmation and the polling below run on their own thread, so
                // they do not block the caller's thread.
                Thread thread = new Thread(new ParameterizedThreadStart(LoadProgramInThread));
                // The file dialog the thread opens needs a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start(obj);
            }
        }

        /// <summary>
        /// Nothing happens if the user cancels the file dialog or answers No. The device path comes
        /// either straight from a DFUDevice, or from polling after an ATMX965 has been told to
        /// switch mode.
        /// </summary>
        private void LoadProgramInThread(Object obj)
        {
            string path = null;
            DFUDevice dfuDevice;
            string fileName;
            ATMX960DeviceSpec deviceModel;
            if (ChooseFile(out fileName))
            {
                if (MessageBox.Show(Properties.Resources.BootLoaderReassuranceQuestion, Properties.Resources.BootLoaderReassuranceQuestionTitle, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    this.Failure = false;
                    StateInfo = Properties.Resources.BootLoaderConnecting;
                    if (obj is DFUDevice)
                    {
                        dfuDevice = (DFUDevice)obj;
                        path = dfuDevice.DevicePath;
                    }
                    if (obj is ATMX960DeviceSpec)
                    {
                        deviceModel = (ATMX960DeviceSpec)obj;
                        // Reference comparison: the link is reopened only when the selected spec
                        // is not the object stored as ConnectedDevice.
                        if (obj != atmxDeviceStorage.ConnectedDevice)
                        {
                            communicationModule.EndCommunication();
                            communicationModule.EstablishCommunication(new Object[] { deviceModel.COMName, deviceModel.BaudRate });
                        }
                        // The serial number is captured here so the device can be found again
                        // among DFU devices after it re-enumerates.
                        string serialNumber = deviceModel.SerialNumber;
                        //send switch in DFU mode command
                        FrameBootloader frameBootloader = new FrameBootloader();
                        byte[] dataToTransmit = frameBootloader.DataToBeSent;
                        communicationModule.Send(dataToTransmit, (uint)dataToTransmit.Length);
                        communicationModule.EndCommunication();
                        /* Il dispositivo impiega un po' di tempo per passare dalla modlaità nascosta (ifr o cdc) 
                         * alla modalità appribile (Hid ffarloader)*/
                        for (int i = 0; i < 10; i++)
                        {
                            Thread.Sleep(200);
                            var devices = BootLoaderManager.FirmwareUpdateDevicesFinder.FindDFU_Devices(0x0483, 0xDF11);
                            dfuDevice = devices.FirstOrDefault(x => x.SerialNumber.ToUpper() == serialNumber.ToUpper());
                            if (dfuDevice != null)
                            {
                                path = dfuDevice.DevicePath;
                                break;
                            }
                        }
                    }
                    // A null path is reported as a connection failure rather than passed on to
                    // BootProgram.
                    if (path != null)
                    {
                        BootLoaderManager.FileName = fileName;
                        BootLoaderManager.BootProgram(path);
                    }
                    else
                    {
                        Failure = true;
                        StateInfo = Properties.Resources.BootLoaderConnectionFailure;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true with the chosen path only when the dialog returns true. A cancelled or
        /// closed dialog gives false and a null name. The filter lists .adfu first, which is also
        /// the default extension, then .dfu, then all files.
        /// </summary>
        private Boolean ChooseFile(out string fileName)
        {
            fileName = null;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = ".adfu";
            dlg.Filter = CanSnifferWPF.Properties.Resources.DFUCalmeliaFiles + "|*.adfu|" + CanSnifferWPF.Properties.Resources.DFUFiles + "|*.dfu|" + CanSnifferWPF.Properties.Resources.AllFiles + "|*.*";
            dlg.Title = CanSnifferWPF.Properties.Resources.LoadConfigTitle;
            bool? result = dlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                fileName = dlg.FileName;
                return true;
            }
            return false;
        }
        #endregion Methods

        #region NotifyPropertyChange Implementation
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the <see cref="BootLoaderViewModel.PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void NotifyPropertyChange(string propertyName)
        {
            // The null check lets the property setters run when nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion NotifyPropertyChange Implementation

        #region IDiposable implementation
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Detaching the handlers stops BootLoaderManager and the storage from keeping this view
        /// model reachable and calling it after disposal. A call with disposing false only marks
        /// the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;
            if (disposing)
            {
                this.BootLoaderManager.PropertyChanged -= OnDevicesChanged;
                this.atmxDeviceStorage.DeviceList.CollectionChanged -= OnDevicesChanged;
            }
            alreadyDisposed = true;
        }

        #endregion IDisposable implementation
    }
}
