using System.Collections.Concurrent;
using System.Diagnostics;
using System.Xml;
using Calmelia.CanSnifferModel;
using DFU_Example;
using OblaLia.CommunicationClassLibrary;
using OblaLia.CommunicationClassLibrary.PortFinder;
using SnifferSimulation;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // The serial link, the scan, the settings sent to the device and the boot loader, against the
    // simulated sniffers.
    public class CommTests
    {
        private const int Timeout = 3000;

        private static bool WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > Timeout)
                    return false;
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>
        /// A link as BasicModel wires it: bytes to the parser, frames collected; sender previews kept.
        /// </summary>
        private sealed class Link : IDisposable
        {
            public readonly CommonSerialPortCommunication Communication = new CommonSerialPortCommunication(4000000);
            public readonly FrameLLCSender Sender;
            public readonly ConcurrentQueue<FrameCanData> Received = new ConcurrentQueue<FrameCanData>();
            public readonly List<FrameLLC> Previewed = new List<FrameLLC>();
            public int Disconnections;

            public Link()
            {
                var parser = new FrameParser<FrameLLC>(new CanFrameFactory());
                Communication.BytesReceivedDeliverer.BytesTransfered += parser.GetBytes;
                parser.FramesReceived += (s, e) => { foreach (var f in e.Frames.OfType<FrameCanData>()) Received.Enqueue(f); };
                Sender = new FrameLLCSender(Communication);
                Sender.PreviewFramesSent += (s, e) => Previewed.AddRange(e.Frames);
                Communication.PreviewDisconnected += (s, e) => Disconnections++;
            }

            public FrameCanData[] Frames(FrameSources source) => Received.Where(f => f.FrameSource == source).ToArray();

            public void Dispose() => Communication.EndCommunication();
        }

        [Fact]
        public void ScanListsTheSimulatedSniffersBeforeItReturns()
        {
            var scanner = new WMIATMXDeviceScanner(700);
            var raised = new List<string>();
            scanner.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            scanner.Scan();

            Assert.Equal(new[] { "IsScanning", "COMs", "IsScanning" }, raised);
            Assert.False(scanner.IsScanning);
            var atmx = Assert.IsType<ATMX960DeviceSpec>(scanner.COMs.Single(d => d.COMName == SimulatedSniffer.ATMX965PortName));
            Assert.Equal(SnifferDeviceTypes.ATMX965, atmx.DeviceType);
            Assert.Equal(SimulatedSniffer.Find(SimulatedSniffer.ATMX965PortName).SerialNumber, atmx.SerialNumber);
            Assert.Equal(SnifferDeviceTypes.SOLROVEL965, scanner.COMs.Single(d => d.COMName == SimulatedSniffer.SOLROVEL965PortName).DeviceType);
        }

        [Theory]
        [InlineData(SimulatedSniffer.ATMX965PortName, true)]
        [InlineData(SimulatedSniffer.SOLROVEL965PortName, false)]
        public void SentFrameComesBackOnlyFromTheEchoingDeviceAndTrafficArrives(string port, bool echoes)
        {
            using var link = new Link();
            Assert.True(link.Communication.EstablishCommunication(port, 4000000));
            Assert.True(link.Sender.CanSend);

            var frame = new FrameCanData(new byte[] { 0xDF, 0x07 }, new byte[] { 1, 2, 3 });
            Assert.True(link.Sender.Send(frame));
            Assert.Same(frame, Assert.Single(link.Previewed));

            // Frames reach the PC in order, so two received frames after the send mean any echo is in.
            Assert.True(WaitFor(() => link.Frames(FrameSources.In).Length >= 2));
            var echo = link.Frames(FrameSources.Out);
            if (echoes)
            {
                Assert.Equal(frame.DataToBeSent, Assert.Single(echo).DataToBeSent);
            }
            else
            {
                Assert.Empty(echo);
            }
            var counts = link.Frames(FrameSources.In).Select(f => BitConverter.ToUInt32(f.Data.Reverse().ToArray(), 0)).ToArray();
            Assert.True(counts[1] > counts[0]);

            link.Communication.EndCommunication();
            Assert.False(link.Communication.IsConnected);
            Assert.Equal(1, link.Disconnections);
            Assert.False(link.Sender.Send(frame));
        }

        [Fact]
        public void PortThatCannotOpenGivesFalseAndSendingStaysHarmless()
        {
            using var link = new Link();
            Assert.False(link.Communication.EstablishCommunication("COM250", 115200));
            Assert.False(link.Communication.IsConnected);
            Assert.False(link.Communication.Send(new byte[] { 1 }, 1));

            // A simulated port already open elsewhere cannot be opened twice.
            using var first = new Link();
            Assert.True(first.Communication.EstablishCommunication(SimulatedSniffer.SOLROVEL965PortName));
            Assert.False(link.Communication.EstablishCommunication(SimulatedSniffer.SOLROVEL965PortName));
        }

        [Fact]
        public void ConfigurationReachesTheDeviceAndSilentBlocksSending()
        {
            using var link = new Link();
            var canSendChanges = 0;
            link.Sender.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(IFrameLLCSender.CanSend)) canSendChanges++; };
            Assert.True(link.Communication.EstablishCommunication(SimulatedSniffer.ATMX965PortName, 4000000));
            var device = SimulatedSniffer.Find(SimulatedSniffer.ATMX965PortName);

            var configuration = new FrameConfiguration(CANSpeed.KBPS250, true, false, false, false);
            link.Communication.Send(configuration.DataToBeSent, (uint)configuration.DataToBeSent.Length);
            Assert.Equal(CANSpeed.KBPS250, device.CANSpeed);
            Assert.True(WaitFor(() => link.Frames(FrameSources.In).Any(f => f.TimeStamp.HasValue)));

            // Echo switched off by the same frame.
            link.Sender.Send(new FrameCanData(new byte[] { 0x11, 0x01 }, new byte[] { 9 }));
            int seen = link.Frames(FrameSources.In).Length;
            Assert.True(WaitFor(() => link.Frames(FrameSources.In).Length > seen + 1));
            Assert.Empty(link.Frames(FrameSources.Out));

            link.Sender.Silent = true;
            Assert.False(link.Sender.CanSend);
            Assert.False(link.Sender.Send(new FrameCanData()));
            Assert.Single(link.Previewed);
            Assert.Equal(2, canSendChanges);
        }

        [Fact]
        public void BootLoaderFindsTheDeviceInDfuModeAndFlashesOnlyARealFile()
        {
            var device = new SimulatedSniffer(SnifferDeviceTypes.ATMX965, "SIM-BOOT", "SIMBOOT0001");
            SimulatedSniffer.Plug(device);
            var folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var firmwareUpdate = new FirmwareUpdate();
                var manager = new BootLoaderManager(firmwareUpdate, firmwareUpdate);
                using var link = new Link();
                Assert.True(link.Communication.EstablishCommunication("SIM-BOOT", 4000000));

                var bootloader = new FrameBootloader().DataToBeSent;
                link.Communication.Send(bootloader, (uint)bootloader.Length);
                Assert.False(link.Communication.IsConnected);
                Assert.Equal(1, link.Disconnections);
                link.Communication.EndCommunication();
                var scanner = new WMIATMXDeviceScanner(700);
                scanner.Scan();
                Assert.DoesNotContain(scanner.COMs, d => d.COMName == "SIM-BOOT");

                var dfu = manager.FirmwareUpdateDevicesFinder.FindDFU_Devices(0x0483, 0xDF11).Single(d => d.SerialNumber == "SIMBOOT0001");
                manager.ScanDevices();
                Assert.Contains(manager.DFUDevices, d => d.DevicePath == dfu.DevicePath);

                var empty = Path.Combine(folder, "empty.adfu");
                File.WriteAllBytes(empty, new byte[0]);
                foreach (var bad in new[] { empty, Path.Combine(folder, "missing.dfu") })
                {
                    manager.FileName = bad;
                    manager.BootProgram(dfu.DevicePath);
                    Assert.True(manager.LoadError);
                    Assert.False(manager.Success || manager.Loading);
                }

                var image = Path.Combine(folder, "image.adfu");
                File.WriteAllBytes(image, new byte[] { 1, 2, 3, 4 });
                manager.FileName = image;
                manager.BootProgram(dfu.DevicePath);
                Assert.True(manager.Success);
                Assert.False(manager.LoadError || manager.Loading);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, device.Firmware);
                Assert.DoesNotContain(manager.DFUDevices, d => d.SerialNumber == "SIMBOOT0001");
                Assert.True(link.Communication.EstablishCommunication("SIM-BOOT", 4000000));
            }
            finally
            {
                SimulatedSniffer.Unplug(device);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UserTextPerDeviceSurvivesRescanAndRestart()
        {
            var saver = new UserDevicesDescriptionXMLSaver("devices");
            var scanner = new WMIATMXDeviceScanner(700);
            new UserDescriptionLinker(scanner, saver.UserDeviceDescription);
            scanner.Scan();
            scanner.COMs.Single(d => d.COMName == SimulatedSniffer.ATMX965PortName).UserDescription = "bench unit";
            scanner.Scan();
            Assert.Equal("bench unit", scanner.COMs.Single(d => d.COMName == SimulatedSniffer.ATMX965PortName).UserDescription);
            Assert.Null(scanner.COMs.Single(d => d.COMName == SimulatedSniffer.SOLROVEL965PortName).UserDescription);

            // devices.xml as the XML saver writes it: each section under the "config" root.
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "devices.xml");
            using (var writer = XmlWriter.Create(file))
            {
                writer.WriteStartElement("config");
                saver.WriteXml(writer);
                writer.WriteEndElement();
            }
            var document = new XmlDocument();
            document.Load(file);

            var restarted = new UserDevicesDescriptionXMLSaver("devices");
            restarted.ReadXml(document["config"]);
            var newScanner = new WMIATMXDeviceScanner(700);
            new UserDescriptionLinker(newScanner, restarted.UserDeviceDescription);
            newScanner.Scan();
            Assert.Equal("bench unit", newScanner.COMs.Single(d => d.COMName == SimulatedSniffer.ATMX965PortName).UserDescription);
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void MultimediaTimerTicksAboutEveryMillisecondUntilDisposed()
        {
            var ticks = new ConcurrentQueue<long>();
            var timer = new MMTimerManager();
            timer.Elapsed += (s, e) => ticks.Enqueue(e.Time);
            Thread.Sleep(200);
            timer.Dispose();
            Thread.Sleep(20);
            int count = ticks.Count;
            Thread.Sleep(50);

            Assert.InRange(count, 50, 250);
            Assert.Equal(count, ticks.Count);
            Assert.True(ticks.SequenceEqual(ticks.OrderBy(t => t)));
        }
    }
}
