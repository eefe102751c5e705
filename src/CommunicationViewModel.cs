/*
 * Connects a serial sniffer device, scans for devices and keeps the link's frame configuration in
 * step with user settings, exposing connect, scan and reconnect commands for binding. The
 * constructor subscribes to change notifications from the communication object, the scanner, the
 * settings and the device storage, and Dispose removes those same four subscriptions. Connecting
 * goes through EstablishCommunication, which records the device in the storage, opens the port and
 * sends a FrameConfiguration built from the settings. While connected, later settings changes
 * resend that configuration. The connecting flag and the selected-device field are shared between
 * the command methods and the storage change handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary;
using OblaLia.XMLLibrary;

namespace CanSnifferWPF
{
    public class CommunicationViewModel : IDisposable, INotifyPropertyChanged
    {        
        public CommunicationViewModel(ICommunication communication, 
            IATMXDeviceScannner scanner,
            AvailableDevicesStorage availableDeviceStorage,
            CommunicationSettings communicationSettings,
            params ISnifferScriptable[] snifferScriptables)
        {
            this.communication = communication;
            this.scanner = scanner;            
            this.communicationSettings = communicationSettings;
            this.snifferScriptables = snifferScriptables;
            this.communicationSettings.PropertyChanged += OnCommunicationSettingsChanged;
            this.availableDeviceStorage = availableDeviceStorage;
            // SelectedDevice starts as the storage's connected device, but only when the storage
            // already lists devices. An entry that is not a CalmeliaSnifferDeviceSpec yields null
            // through the as cast.
            if(this.availableDeviceStorage != null && this.availableDeviceStorage.DeviceList.Any())
            {
                SelectedDevice = this.availableDeviceStorage.ConnectedDevice as CalmeliaSnifferDeviceSpec;
            }
            this.availableDeviceStorage.PropertyChanged += OnConnectedDeviceChange;
            
            // The speed list is fixed: None first, then thirteen rates in ascending order, giving
            // fourteen choices.
            List<CANSpeed> canSpeeds = new List<CANSpeed>();
            canSpeeds.Add(CANSpeed.None);
            canSpeeds.Add(CANSpeed.KBPS_5);
            canSpeeds.Add(CANSpeed.KBPS_10);
            canSpeeds.Add(CANSpeed.KBPS_20);
            canSpeeds.Add(CANSpeed.KBPS33_3);
            canSpeeds.Add(CANSpeed.KBPS50);
            canSpeeds.Add(CANSpeed.KBPS_62_5);
            canSpeeds.Add(CANSpeed.KBPS83_3);
            canSpeeds.Add(CANSpeed.KBPS100);
            canSpeeds.Add(CANSpeed.KBPS125);
            canSpeeds.Add(CANSpeed.KBPS200);
            canSpeeds.Add(CANSpeed.KBPS250);
            canSpeeds.Add(CANSpeed.KBPS500);
            canSpeeds.Add(CANSpeed.KBPS1000);
            AvailableCANSpeeds = canSpeeds;
            // Connect and reconnect share CanConnectExecute, so both are enabled under the same
            // conditions.
            connectCommand = new MyCommand(ConnectExecute, CanConnectExecute);
            scanCommand = new MyCommand(ScanExecute, CanScanExecute); 
            reconnectCommand = new MyCommand(ReconnectExecute, CanConnectExecute);

            // Any property change on the communication object or the scanner re-evaluates the
            // three commands' availability through OnRefresh.
            this.communication.PropertyChanged += OnRefresh;
            this.scanner.PropertyChanged += OnRefresh;
        }

        public MyCommand ConnectCommand
        {
            get { return connectCommand; }
        }

        public MyCommand ScanCommand
        {
            get { return scanCommand; }
        }

        public MyCommand ReconnectCommand
        {
            get { return reconnectCommand; }
        }

        public ICommunication Communication
        {
            get { return communication; }
        }

        public AvailableDevicesStorage DevicesStorage
        {
            get { return availableDeviceStorage; }
        }

        public IATMXDeviceScannner DevicesScanner
        {
            get { return scanner; }
        }
        
        public CommunicationSettings CommunicationSettings
        {
            get { return communicationSettings; }
        }

        public CalmeliaSnifferDeviceSpec SelectedDevice
        {
            get {return deviceSpec; }
            set
            {
                deviceSpec = value;
                NotifyPropertyChange("SelectedDevice");
            }
        }

        public IEnumerable<CANSpeed> AvailableCANSpeeds { get; private set; }

        /// <summary>
        /// Acts as a toggle. When connected, it ends the session and clears the storage's connected
        /// device. Otherwise it connects to SelectedDevice, falling back to the first scanned port,
        /// which also becomes the selection. If nothing is selected and the scan found nothing, the
        /// call does nothing. The parameter is not read.
        /// </summary>
        private void ConnectExecute(object device)
        {
            // While connecting is true, OnConnectedDeviceChange ignores storage notifications.
            // This keeps the ConnectedDevice assignments made here and in EstablishCommunication
            // from overwriting SelectedDevice, for example clearing it on disconnect.
            connecting = true;
            if (Communication.IsConnected)
            {
                Communication.EndCommunication();
                availableDeviceStorage.ConnectedDevice = null;
            }
            else
            {
                CalmeliaSnifferDeviceSpec chosenDevice = deviceSpec;
                if (chosenDevice == null)
                {
                    if (scanner.COMs.Any())
                    {
                        SelectedDevice = scanner.COMs.First();
                        chosenDevice = deviceSpec;
                    }
                }
                if (chosenDevice != null)
                {
                    EstablishCommunication(chosenDevice);
                }
            }

            connecting = false;
        }

        /// <summary>
        /// Unlike ConnectExecute, this ends any open session and then reconnects to the current
        /// selection, restarting the link in one step. With no selection it only disconnects.
        /// </summary>
        private void ReconnectExecute()
        {
            connecting = true;
            if (Communication.IsConnected)
            {
                Communication.EndCommunication();
                availableDeviceStorage.ConnectedDevice = null;
            }
            if(deviceSpec != null)
            {
                EstablishCommunication(deviceSpec);
            }
            connecting = false;
        }
        /// <summary>
        /// ConnectedDevice is set before the port is opened; if opening fails, it is reset to null
        /// and an error box is shown. On success, SentReturning, each scriptable's Script flag and
        /// the frame configuration's third argument are true only for the ATMX965 and ATMX965Bt
        /// device types. The configuration bytes are then sent with their length.
        /// </summary>
        protected virtual void EstablishCommunication(CalmeliaSnifferDeviceSpec deviceSpec)
        {
            availableDeviceStorage.ConnectedDevice = deviceSpec;
            if (communication.EstablishCommunication(deviceSpec.COMName, deviceSpec.BaudRate))
            {
                communicationSettings.SentReturning = deviceSpec.DeviceType == SnifferDeviceTypes.ATMX965Bt || deviceSpec.DeviceType == SnifferDeviceTypes.ATMX965;
                if (snifferScriptables != null)
                    foreach (ISnifferScriptable script in snifferScriptables)
                        script.Script = deviceSpec.DeviceType == SnifferDeviceTypes.ATMX965Bt || deviceSpec.DeviceType == SnifferDeviceTypes.ATMX965;
                FrameConfiguration frameConfiguration = new FrameConfiguration(
                    communicationSettings.CANSpeed,
                    communicationSettings.TimeStamp,
                    deviceSpec.DeviceType == SnifferDeviceTypes.ATMX965Bt || deviceSpec.DeviceType == SnifferDeviceTypes.ATMX965,
                    communicationSettings.SilentMode,
                    false
                );
                Communication.Send(frameConfiguration.DataToBeSent, (uint)frameConfiguration.DataToBeSent.Length);
            }
            else
            {
                availableDeviceStorage.ConnectedDevice = null;
                ShowPortError();
            }
        }

        private static void ShowPortError()
        {
            MessageBox.Show(Properties.Resources.COMPortErrorMessageBox, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Enabled whenever connected, since the command then disconnects. Otherwise enabled only
        /// when no scan is running and the scanner has found at least one port. Example: not
        /// connected and a finished scan with COMs empty gives false.
        /// </summary>
        private bool CanConnectExecute()
        {
            return (Communication.IsConnected ||
                (!scanner.IsScanning && scanner.COMs != null && scanner.COMs.Any()));
            
        }

        /// <summary>
        /// Scans on a new thread so the caller is not blocked; the wait cursor is set before
        /// scanner.Scan and cleared after it. The first listed device becomes SelectedDevice, and
        /// that assignment and its PropertyChanged happen on the scan thread.
        /// </summary>
        private void ScanExecute()
        {
            scanThread = new Thread(() =>
            {
                DispatcherExtension.InvokeIfApplicationRuns(() => Mouse.OverrideCursor = Cursors.Wait);
                scanner.Scan();
                if (availableDeviceStorage.DeviceList.Any()) SelectedDevice = availableDeviceStorage.DeviceList[0] as CalmeliaSnifferDeviceSpec;
                DispatcherExtension.InvokeIfApplicationRuns(() => Mouse.OverrideCursor = null);
            });
            scanThread.Start();
        }

        private bool CanScanExecute()
        {
            return !scanner.IsScanning && !communication.IsConnected;
        }

        private void OnRefresh(object sender, PropertyChangedEventArgs e)
        {
            connectCommand.FireCanExecutedChanged();
            scanCommand.FireCanExecutedChanged();
            reconnectCommand.FireCanExecutedChanged();
        }

        /// <summary>
        /// Any settings change while connected resends a full frame configuration. Here the third
        /// argument comes from the stored SentReturning flag rather than the device type. Nothing
        /// is sent while disconnected, so the settings take effect at the next
        /// EstablishCommunication.
        /// </summary>
        private void OnCommunicationSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (communication.IsConnected)
            {
                FrameConfiguration frameConfiguration = new FrameConfiguration(
                    communicationSettings.CANSpeed,
                    communicationSettings.TimeStamp,
                    communicationSettings.SentReturning,
                    communicationSettings.SilentMode,
                    false
                    );
                Communication.Send(frameConfiguration.DataToBeSent, (uint)frameConfiguration.DataToBeSent.Length);
            } 
        }

        /// <summary>
        /// Keeps the selection in step with the storage's connected device when that device is
        /// changed outside this class's connect logic.
        /// </summary>
        void OnConnectedDeviceChange(object sender, PropertyChangedEventArgs e)
        {
            if (!connecting) SelectedDevice = availableDeviceStorage.ConnectedDevice as CalmeliaSnifferDeviceSpec;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A second call returns early; the four unsubscriptions mirror the constructor's
        /// subscriptions.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (alreadyDisposed)
                return;
            if (disposing)
            {
                communicationSettings.PropertyChanged -= OnCommunicationSettingsChanged;
                communication.PropertyChanged -= OnRefresh;
                scanner.PropertyChanged -= OnRefresh;
                availableDeviceStorage.PropertyChanged -= OnConnectedDeviceChange;
            }
            alreadyDisposed = true;
        }
        #endregion 

        ICommunication communication;
        IATMXDeviceScannner scanner;
        MyCommand connectCommand;
        MyCommand scanCommand;
        MyCommand reconnectCommand;
        /// <summary>
        /// Holds the most recently started scan thread; each ScanExecute replaces it.
        /// </summary>
        Thread scanThread;
        bool alreadyDisposed;
        AvailableDevicesStorage availableDeviceStorage;
        ISnifferScriptable[] snifferScriptables;
        bool connecting = false;
        CalmeliaSnifferDeviceSpec deviceSpec;

        CommunicationSettings communicationSettings;
    }
}
