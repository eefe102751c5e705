/*
 * Builds and wires the whole receive-and-send pipeline in its constructor, then only reacts to
 * events. Bytes from the serial link go to a parser. Parsed frames and outgoing frames merge in a
 * synchronizer, pass a filter and a pre-storage manager, and are stored. Each stored batch is then
 * decorated with timing and ID fields and counted by direction and by rate. Clearing the storage
 * resets every module in ClearableList. Device-change notices trigger a delayed rescan, which is
 * postponed until disconnection while a link is open, and settings changes rewire the echo of sent
 * frames and recompute the silent flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using OblaLia.XMLLibrary;
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary.FramesTransfer;
using OblaLia.CommunicationClassLibrary;
using OblaLia.CommunicationClassLibrary.CommunicationStatistics;
using OblaLia.CommunicationClassLibrary.PortFinder;



namespace CanSnifferWPF
{
    public class BasicModel : IReloadable
    {
        public CommunicationSettings CommunicationSettings { get; private set; }
        public FrameParser<FrameLLC> ReceivedFrameParser { get; private set; }
        public Storage<FrameLLC> FramesStorage { get; private set; }
        public IFrameLLCSender FrameLLCSender { get; private set; }
        public AvailableDevicesStorage DeviceStorage { get; private set; }
        public BasicCommunication Communication { get; private set; }
        public IATMXDeviceScannner DevicesScanner { get; private set; }        
        public ConfigurationChangeTracker ConfigurationChangeTracker { get; private set; }
        public XMLSaver XmlSaver { get; private set; }
        public XMLSaver UserDescriptionXMlSaver { get; private set; }
        public BytesCounter ReceivedBytesCounter { get; private set; }
        public BytesCounter SentBytesCounter { get; private set; }
        public FramesCounter<FrameLLC> ReceivedFramesCounter { get; private set; }
        public FramesCounter<FrameLLC> SentFramesCounter { get; private set; }
        public TimeFramesCounter ReceivedFPSCounter { get; private set; }
        public TimeFramesCounter FilteredFPSCounter { get; private set; }
        public TimeFramesCounter SentFPSCounter { get; private set; }
        public BootLoaderManager BootLoaderManager { get; private set; }
        public List<IClearable> ClearableList { get; private set; }

        /// <summary>
        /// Loaded from devices.xml during construction and handed to the linker together with the
        /// scanner.
        /// </summary>
        UserDevicesDescription userDeviceDescriptions;
        UserDescriptionLinker userDescriptionLinker;
        OnlyCanDataFrameFilter onlyCanDataFrameFilter;
        /// <summary>
        /// Merges parsed incoming frames with the frames the sender previews before sending, so the
        /// filter and storage see both directions in one stream.
        /// </summary>
        FrameSynchronizer<FrameLLC> framesSynchronizer;
        StorageRamSafer<FrameLLC> storageRamSafer;
        
        public BasicModel(XMLSaver xmlSaver, ConfigurationChangeTracker configurationChangeTracker, IDeviceChangedInformable deviceChangedInformable)
        {
            XmlSaver = xmlSaver;
            // Saves and reads of the main configuration keep the change tracker in step: a save is
            // forwarded to it, and a read clears its unsaved flag.
            XmlSaver.FileSaved += OnFileSaved;
            XmlSaver.FileRead += OnFileRead;

            ConfigurationChangeTracker = configurationChangeTracker;

            ClearableList = new List<IClearable>();

            Communication = new OblaLia.CommunicationClassLibrary.CommonSerialPortCommunication(4000000);
            FrameLLCSender = new FrameLLCSender(Communication);

            // The same firmware update object fills both constructor parameters of the boot loader
            // manager.
            var firmwareUpdate = new DFU_Example.FirmwareUpdate();
            BootLoaderManager = new BootLoaderManager(firmwareUpdate, firmwareUpdate);

            ReceivedBytesCounter = new BytesCounter(1000);

            DevicesScanner = new WMIATMXDeviceScanner(700);
            UserDescriptionXMlSaver = new XMLSaver("devices.xml", "config");
            var userDeviceDescriptionXmlSaver = new UserDevicesDescriptionXMLSaver("devices");
            // The description saver is added before Read so that reading devices.xml fills it, and
            // the descriptions are taken from it only after the read.
            UserDescriptionXMlSaver.Add(userDeviceDescriptionXmlSaver);
            UserDescriptionXMlSaver.Read();
            userDeviceDescriptions = userDeviceDescriptionXmlSaver.UserDeviceDescription;

            userDescriptionLinker = new UserDescriptionLinker(DevicesScanner, userDeviceDescriptions);

            CommunicationSettings = new CommunicationSettings();
            CommunicationSettings.PropertyChanged += this.CommunicationSettingsChanged;
            
            // Recomputes the silent flag whenever any Communication property changes. Silent
            // applies only when SilentMode is set and the connected device is an SOLROVEL965 or
            // SOLROVEL965Bt; any other device, or no device, clears it.
            Communication.PropertyChanged += (sender, e) =>
                {
                    var curDevice = DeviceStorage.ConnectedDevice as CalmeliaSnifferDeviceSpec;
                    (FrameLLCSender as FrameLLCSender).Silent =
                        CommunicationSettings.SilentMode &&
                        curDevice != null &&
                        (
                            curDevice.DeviceType == SnifferDeviceTypes.SOLROVEL965 ||
                            curDevice.DeviceType == SnifferDeviceTypes.SOLROVEL965Bt
                        );
                };
            

            ReceivedFrameParser = new FrameParser<FrameLLC>(new CanFrameFactory());
            // Entry point of the receive path: every delivered byte chunk goes to the parser,
            // whose FramesReceived output feeds the synchronizer.
            Communication.BytesReceivedDeliverer.BytesTransfered += ReceivedFrameParser.GetBytes;

            onlyCanDataFrameFilter = new OnlyCanDataFrameFilter();
            framesSynchronizer = new FrameSynchronizer<FrameLLC>();
            ReceivedFrameParser.FramesReceived += framesSynchronizer.GetFrames;
            // Sent frames join the same stream. CommunicationSettingsChanged removes or restores
            // this subscription according to SentReturning.
            FrameLLCSender.PreviewFramesSent += framesSynchronizer.GetFrames;
            framesSynchronizer.FramesReceived += onlyCanDataFrameFilter.GetFrames;

            FramesStorage = new StorageWithObservableCollection<FrameLLC>(100000);
            storageRamSafer = new StorageRamSafer<FrameLLC>(FramesStorage, 1d, 500000000);
            // A decorating manager with no modules added sits between the filter and storage and
            // passes its frames on to FramesStorage.
            preFrameDecoratorManager = new FrameCanDataDecoratingManagement();
            onlyCanDataFrameFilter.FramesReceived += preFrameDecoratorManager.GetFrames;
            preFrameDecoratorManager.FramesReceived += FramesStorage.GetFrames;

            // The modules are chained by the string keys they are built with: each module's first
            // key is one already named by an earlier module (T, then DTSH), so they are added in
            // that order.
            frameDecoratorManager = new FrameCanDataDecoratingManagement();
            var frameTimeDecorator = new FrameTimeDecoratingModule("T");
            frameDecoratorManager.AddDecoratingModules(frameTimeDecorator);
            ClearableList.Add(frameTimeDecorator);

            var differenceTimeDecorator = new DifferenceTimeDecoratingModule("T", "DT");
            ClearableList.Add(differenceTimeDecorator);
            frameDecoratorManager.AddDecoratingModules(differenceTimeDecorator);

            var differenceTimeFromPreviousFrameWithTheSameHeaderDecorator = new DifferenceTimeFromPreviousFrameWithTheSameHeaderAndHeaderNumberDecoratorModule("T", 
                "DTSH", "FN");
            frameDecoratorManager.AddDecoratingModules(differenceTimeFromPreviousFrameWithTheSameHeaderDecorator);
            ClearableList.Add(differenceTimeFromPreviousFrameWithTheSameHeaderDecorator);

            var maxAndMinDifferenceTimePosibleToReach =
                new MaxAdnMinDifferenceTimeWithTheSameHeaderDecoratorModule(
                "DTSH", "MaxDTSH", "MinDTSH");
            
            frameDecoratorManager.AddDecoratingModules(maxAndMinDifferenceTimePosibleToReach);
            ClearableList.Add(maxAndMinDifferenceTimePosibleToReach);
            
            var frameIDDecoratingModule = new FrameIDDecoratingModule("ID");
            frameDecoratorManager.AddDecoratingModules(frameIDDecoratingModule);
            ClearableList.Add(frameIDDecoratingModule);
            
            // Subscribed before the counters, so with default event ordering each batch is
            // decorated before the counters and FPS counters receive it.
            FramesStorage.NewFramesReceived += frameDecoratorManager.GetFrames;
            
            // One counter per direction listens to the same stored batches, each built with its
            // own FrameSources value, and each forwards to its own TimeFramesCounter keyed on T.
            ReceivedFramesCounter = new SourceFramesCounter(FrameSources.In, 500);
            FramesStorage.NewFramesReceived += ReceivedFramesCounter.GetFrames;
            SentFramesCounter = new SourceFramesCounter(FrameSources.Out, 500);
            FramesStorage.NewFramesReceived += SentFramesCounter.GetFrames;

            ReceivedFPSCounter = new TimeFramesCounter("T");
            (ReceivedFramesCounter as IFrameDeliverable<FrameLLC>).FramesReceived += ReceivedFPSCounter.GetFrames;
            ClearableList.Add(ReceivedFPSCounter);

            SentFPSCounter = new TimeFramesCounter("T");
            (SentFramesCounter as IFrameDeliverable<FrameLLC>).FramesReceived += SentFPSCounter.GetFrames;
            ClearableList.Add(SentFPSCounter);

            ClearableList.Add(ReceivedFramesCounter);
            ClearableList.Add(SentFramesCounter);

            // Clearing storage resets every module registered in ClearableList, so time
            // differences, IDs and rates restart together with the empty storage.
            FramesStorage.Cleared += (sender, e) =>
                {
                    foreach (var item in ClearableList)
                    {
                        item.Clear();
                    }
                };

            DeviceStorage = new AvailableDevicesStorage(DevicesScanner);


            // The requester is reset on PreviewDisconnected, so no sending-script state carries
            // over past a disconnect.
            snifferSendingScriptRequester = new SnifferSendingScriptRequester(FrameLLCSender, ConstValues.MaxValidSenders, 2000);
            Communication.PreviewDisconnected += (sender, e) => snifferSendingScriptRequester.Reset();

            Communication.PropertyChanged += OnConnectionChanged;
            
            // A null informer is accepted; device changes then never trigger rescans.
            if(deviceChangedInformable != null)
            {
                deviceChangedInformable.DeviceChanged += OnDeviceChanged;
            }
        }

        private void OnFileSaved(object sender, PropertyChangedEventArgs e)
        {
            ConfigurationChangeTracker.OnConfigurationSaved(sender, e);
        }
        private void OnFileRead(object sender, PropertyChangedEventArgs e)
        {
            ConfigurationChangeTracker.UnsavedChanges = false;
        }
        bool scanDemanded = false;
        /// <summary>
        /// Completes a scan that OnDeviceChanged deferred. Only an IsConnected change to false with
        /// a pending demand starts the scan, and the demand is then cleared, so one device change
        /// causes one rescan.
        /// </summary>
        private void OnConnectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected" && scanDemanded)
            {

                if (!Communication.IsConnected)
                {
                    // A new thread keeps the 3-second wait before DevicesScanner.Scan from
                    // blocking the thread that raised the event.
                    Thread th = new Thread(() =>
                        {
                            Thread.Sleep(3000);
                            DevicesScanner.Scan();
                        }
                        );
                    th.Start();
                    scanDemanded = false;
                }
            }
        }
        /// <summary>
        /// The boot loader rescans at once. When disconnected, the device scanner rescans after 3 s
        /// on a new thread; otherwise scanDemanded defers the scan to OnConnectionChanged. Example:
        /// a device is plugged in while connected, scanDemanded becomes true, and the scan runs 3 s
        /// after IsConnected turns false.
        /// </summary>
        private void OnDeviceChanged(object sender, EventArgs e)
        {
            BootLoaderManager.ScanDevices();

            if (Communication.IsConnected)
                scanDemanded = true;
            else
            {
                Thread th = new Thread(() =>
                {
                    Thread.Sleep(3000);
                    DevicesScanner.Scan();
                }
                    );
                th.Start();
                scanDemanded = false;
            }
        }

        /// <summary>
        /// Detaches the dashboard view model from the dashboard saver, if XmlSaver holds one, and
        /// empties the parameter and composite ID singletons.
        /// </summary>
        public void Clear()
        {
            var dashTreeSaverOrDefault = XmlSaver.XMLSavers.FirstOrDefault(x => x is DashboardXmlSaver) as DashboardXmlSaver;
            if (dashTreeSaverOrDefault != null)
            {
                dashTreeSaverOrDefault.DashboardViewModel = null;
            }
            ParameterIdManager.Instance.Clear();
            CompositeIdManager.Instance.Clear();
        }
        private SnifferSendingScriptRequester snifferSendingScriptRequester;

        public void Reload()
        {
        }

        private void CommunicationSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SentReturning rewires the sender; the silent flag below is recomputed on every
            // settings change.
            if (e.PropertyName == "SentReturning")
            {
                var settings = sender as CommunicationSettings;
                if (settings.SentReturning)
                {
                    // While SentReturning is true, previewed sent frames stop reaching the
                    // synchronizer and therefore the filter and storage.
                    FrameLLCSender.PreviewFramesSent -= framesSynchronizer.GetFrames;
                }
                else
                {
                    // Removing before adding keeps exactly one subscription, so repeated false
                    // values never make a sent frame arrive twice.
                    FrameLLCSender.PreviewFramesSent -= framesSynchronizer.GetFrames;
                    FrameLLCSender.PreviewFramesSent += framesSynchronizer.GetFrames;
                }
            }
            // Uses the same rule as the Communication handler in the constructor: silent only with
            // SilentMode and a connected SOLROVEL965 or SOLROVEL965Bt.
            var curDevice = DeviceStorage.ConnectedDevice as CalmeliaSnifferDeviceSpec;
            (FrameLLCSender as FrameLLCSender).Silent =
                CommunicationSettings.SilentMode &&
                curDevice != null &&
                (
                    curDevice.DeviceType == SnifferDeviceTypes.SOLROVEL965 ||
                    curDevice.DeviceType == SnifferDeviceTypes.SOLROVEL965Bt
                );
        }
        /// <summary>
        /// frameDecoratorManager decorates batches after they are stored, while
        /// preFrameDecoratorManager handles frames before storage.
        /// </summary>
        FrameCanDataDecoratingManagement frameDecoratorManager;
        FrameCanDataDecoratingManagement preFrameDecoratorManager;
    }
}
