/*
 * Stand-in for the sniffer device, run in-process: the serial link connects to it when one of its
 * port names is opened. It reads and writes the wire format through the program's own frame
 * classes. While connected it sends a received frame (header 0x123, a 4-byte counter) every
 * TrafficPeriod ms, returns the CAN frames the PC sends as Out where its type does that (ATMX965),
 * obeys configuration frames (speed, time stamps, return of sent frames, silent), and on the
 * boot-loader frame drops the link and shows up in DFU mode with the same serial number until a
 * firmware image is flashed. Other frames go to OnOtherFrame. It is a stand-in, not firmware.
 */
namespace SnifferSimulation
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Calmelia.CanSnifferModel;

    public partial class SimulatedSniffer
    {
        /// <summary>Port name of the simulated ATMX965 (returns sent frames).</summary>
        public const string ATMX965PortName = "SIM-ATMX965";
        /// <summary>Port name of the simulated SOLROVEL965 (does not return sent frames).</summary>
        public const string SOLROVEL965PortName = "SIM-SOLROVEL965";

        private static readonly List<SimulatedSniffer> devices = new List<SimulatedSniffer>
        {
            new SimulatedSniffer(SnifferDeviceTypes.ATMX965, ATMX965PortName, "SIMATMX9650001"),
            new SimulatedSniffer(SnifferDeviceTypes.SOLROVEL965, SOLROVEL965PortName, "SIMSOLR9650001")
        };

        private readonly object deviceLock = new object();
        private readonly object receiveLock = new object();
        private readonly FrameParserHelper<FrameLLC> parser = new FrameParserHelper<FrameLLC>(new CanFrameFactory());
        private byte[] tail = new byte[0];
        private Connection connection;
        private uint counter;

        public SimulatedSniffer(SnifferDeviceTypes deviceType, string portName, string serialNumber)
        {
            DeviceType = deviceType;
            PortName = portName;
            SerialNumber = serialNumber;
            TrafficPeriod = 100;
        }

        /// <summary>
        /// The devices plugged in, in DFU mode or not.
        /// </summary>
        public static SimulatedSniffer[] Devices
        {
            get { lock (devices) return devices.ToArray(); }
        }

        /// <summary>
        /// Adds a device (for instance one a test keeps to itself under its own port name).
        /// </summary>
        public static void Plug(SimulatedSniffer device)
        {
            lock (devices)
                devices.Add(device);
        }

        public static void Unplug(SimulatedSniffer device)
        {
            device.DropLink();
            lock (devices)
                devices.Remove(device);
        }

        /// <summary>
        /// The device on this port name, null when none is (whether it is in DFU mode or not).
        /// </summary>
        public static SimulatedSniffer Find(string portName)
        {
            return Devices.FirstOrDefault(d => string.Equals(d.PortName, portName, StringComparison.OrdinalIgnoreCase));
        }

        public SnifferDeviceTypes DeviceType { get; private set; }

        public string PortName { get; private set; }

        public string SerialNumber { get; private set; }

        public int BaudRate => 4000000;

        /// <summary>
        /// Milliseconds between two frames of received traffic.
        /// </summary>
        public int TrafficPeriod { get; set; }

        public bool IsConnected => connection != null;

        /// <summary>
        /// Restarted as a DFU device: no serial port until an image is flashed.
        /// </summary>
        public bool InDfuMode { get; private set; }

        /// <summary>
        /// The DFU device path the firmware update finds it under while in DFU mode.
        /// </summary>
        public string DfuDevicePath => @"\\?\usb#vid_0483&pid_df11#" + SerialNumber;

        /// <summary>
        /// The last image flashed in DFU mode.
        /// </summary>
        public byte[] Firmware { get; private set; }

        // The configuration in force; each connection starts from these defaults.
        public CANSpeed CANSpeed { get; private set; }
        public bool TimeStamps { get; private set; }
        public bool ReturnsSentFrames { get; private set; }
        public bool Silent { get; private set; }

        /// <summary>
        /// Only ATMX965 devices can return the frames they send.
        /// </summary>
        public bool CanReturnSentFrames => DeviceType == SnifferDeviceTypes.ATMX965 || DeviceType == SnifferDeviceTypes.ATMX965Bt;

        /// <summary>
        /// Opens the device's port. toPc gets the bytes for the PC, always from one thread, in order;
        /// dropped is called when the device drops the link itself. False when the port is taken or
        /// the device is in DFU mode.
        /// </summary>
        internal bool Connect(Action<byte[]> toPc, Action dropped)
        {
            lock (deviceLock)
            {
                if (connection != null || InDfuMode)
                    return false;
                CANSpeed = CANSpeed.KBPS500;
                TimeStamps = false;
                ReturnsSentFrames = CanReturnSentFrames;
                Silent = false;
                tail = new byte[0];
                connection = new Connection(this, toPc, dropped);
                return true;
            }
        }

        internal void Disconnect()
        {
            Connection old;
            lock (deviceLock)
            {
                old = connection;
                connection = null;
            }
            old?.Close();
        }

        /// <summary>
        /// Bytes from the PC, in chunks of any size. One chunk is handled at a time, so the frame
        /// handlers (OnOtherFrame too) never run on two threads at once.
        /// </summary>
        internal void Receive(byte[] bytes)
        {
            lock (receiveLock)
            {
                List<FrameLLC> frames;
                lock (deviceLock)
                {
                    if (connection == null)
                        return;
                    byte[] all = tail.Concat(bytes).ToArray();
                    frames = parser.GetBytes(all, out int consumed);
                    tail = all.Skip(consumed).ToArray();
                }
                foreach (var frame in frames)
                {
                    if (!IsConnected)
                        return;
                    if (frame is FrameConfiguration configuration)
                        Configure(configuration);
                    else if (frame is FrameBootloader)
                        EnterDfuMode();
                    else if (frame is FrameCanData canData && canData.FrameSource == FrameSources.Out)
                        Transmit(canData);
                    else
                        OnOtherFrame(frame);
                }
            }
        }

        /// <summary>
        /// A frame from the PC that this file does not handle.
        /// </summary>
        partial void OnOtherFrame(FrameLLC frame);

        /// <summary>
        /// Queues a frame to the PC; dropped while not connected.
        /// </summary>
        internal void SendToPc(FrameLLC frame)
        {
            connection?.Queue(frame.DataToBeSent);
        }

        /// <summary>
        /// Writes an image in DFU mode; the device then restarts as a sniffer. False when it is not
        /// in DFU mode or the image is empty.
        /// </summary>
        public bool Flash(byte[] image)
        {
            lock (deviceLock)
            {
                if (!InDfuMode || image == null || image.Length == 0)
                    return false;
                Firmware = image;
                InDfuMode = false;
                return true;
            }
        }

        private void Configure(FrameConfiguration configuration)
        {
            CANSpeed = configuration.CANSpeed;
            TimeStamps = configuration.TimeStamp;
            ReturnsSentFrames = configuration.SentReturning && CanReturnSentFrames;
            Silent = configuration.SilentMode;
        }

        /// <summary>
        /// A CAN frame the PC asked to send: on the bus unless off the bus or silent, then returned
        /// as Out where the device does that.
        /// </summary>
        private void Transmit(FrameCanData frame)
        {
            if (CANSpeed == CANSpeed.None || Silent || !ReturnsSentFrames)
                return;
            SendToPc(new FrameCanData(frame.Header, frame.Data, FrameSources.Out, frame.Remote) { TimeStamp = Stamp() });
        }

        private void EnterDfuMode()
        {
            lock (deviceLock)
                InDfuMode = true;
            DropLink();
        }

        private void DropLink()
        {
            Connection old;
            lock (deviceLock)
            {
                old = connection;
                connection = null;
            }
            if (old == null)
                return;
            old.Close();
            old.Dropped();
        }

        private void SendTraffic(Connection from)
        {
            uint count;
            lock (deviceLock)
            {
                if (connection != from || CANSpeed == CANSpeed.None)
                    return;
                count = ++counter;
            }
            var data = BitConverter.GetBytes(count).Reverse().ToArray();
            SendToPc(new FrameCanData(new byte[] { 0x23, 0x01 }, data, FrameSources.In) { TimeStamp = Stamp() });
        }

        private uint? Stamp()
        {
            var current = connection;
            return TimeStamps && current != null ? (uint)current.Clock.ElapsedMilliseconds : (uint?)null;
        }

        /// <summary>
        /// One open link: a queue of bytes to the PC emptied by its own thread, and the traffic timer.
        /// </summary>
        private class Connection
        {
            private readonly BlockingCollection<byte[]> queue = new BlockingCollection<byte[]>();
            private readonly Action<byte[]> toPc;
            private readonly Action dropped;
            private readonly Timer trafficTimer;

            public Connection(SimulatedSniffer device, Action<byte[]> toPc, Action dropped)
            {
                this.toPc = toPc;
                this.dropped = dropped;
                Clock = Stopwatch.StartNew();
                new Thread(Deliver) { IsBackground = true, Name = "Simulated sniffer " + device.PortName }.Start();
                trafficTimer = new Timer(_ => device.SendTraffic(this), null, device.TrafficPeriod, device.TrafficPeriod);
            }

            public Stopwatch Clock { get; private set; }

            public void Queue(byte[] bytes)
            {
                try
                {
                    queue.Add(bytes);
                }
                catch (InvalidOperationException)
                {
                    // Closed meanwhile.
                }
            }

            public void Close()
            {
                trafficTimer.Dispose();
                queue.CompleteAdding();
            }

            public void Dropped()
            {
                dropped?.Invoke();
            }

            /// <summary>
            /// Hands on whatever is queued as one chunk, until the link closes.
            /// </summary>
            private void Deliver()
            {
                foreach (var first in queue.GetConsumingEnumerable())
                {
                    var chunk = new List<byte>(first);
                    while (queue.TryTake(out byte[] more))
                        chunk.AddRange(more);
                    if (queue.IsAddingCompleted)
                        return;
                    toPc(chunk.ToArray());
                }
            }
        }
    }
}
