/*
 * Replacement for the outside communication library's serial link: a System.IO.Ports.SerialPort
 * for a real port name, and the in-process simulated sniffer for one of its own port names.
 */
namespace OblaLia.CommunicationClassLibrary
{
    using System;
    using System.IO.Ports;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using SnifferSimulation;

    public class CommonSerialPortCommunication : BasicCommunication
    {
        private readonly int defaultBaudRate;
        private readonly object linkLock = new object();
        private SerialPort serialPort;
        private SimulatedSniffer sniffer;

        /// <param name="defaultBaudRate">Used when EstablishCommunication gets no baud rate.</param>
        public CommonSerialPortCommunication(int defaultBaudRate)
        {
            this.defaultBaudRate = defaultBaudRate;
        }

        public override bool EstablishCommunication(params object[] parameters)
        {
            EndCommunication();
            string portName = parameters != null && parameters.Length > 0 ? parameters[0] as string : null;
            int baudRate = parameters != null && parameters.Length > 1 && parameters[1] != null ? Convert.ToInt32(parameters[1]) : defaultBaudRate;
            if (string.IsNullOrEmpty(portName))
                return false;
            lock (linkLock)
            {
                var simulated = SimulatedSniffer.Find(portName);
                if (simulated != null)
                {
                    if (!simulated.Connect(bytes => BytesReceivedDeliverer.Deliver(this, bytes), () => LinkLost(simulated)))
                        return false;
                    sniffer = simulated;
                }
                else
                {
                    try
                    {
                        serialPort = OpenSerialPort(portName, baudRate);
                    }
                    catch (Exception)
                    {
                        // The port does not exist, is taken, or serial ports are not available here.
                        return false;
                    }
                }
            }
            IsConnected = true;
            return true;
        }

        /// <summary>
        /// PreviewDisconnected first, then the port closes, then IsConnected turns false. The events
        /// are raised outside the link's lock, so their handlers may send or wait for other threads.
        /// </summary>
        public override void EndCommunication()
        {
            if (!IsConnected)
                return;
            OnPreviewDisconnected();
            lock (linkLock)
            {
                if (sniffer != null)
                    sniffer.Disconnect();
                if (serialPort != null)
                    CloseSerialPort(serialPort);
                sniffer = null;
                serialPort = null;
            }
            IsConnected = false;
        }

        public override bool Send(byte[] data, uint length)
        {
            var bytes = new byte[Math.Min(length, (uint)data.Length)];
            Array.Copy(data, bytes, bytes.Length);
            SimulatedSniffer simulated;
            lock (linkLock)
            {
                simulated = sniffer;
                if (simulated == null)
                {
                    if (serialPort == null)
                        return false;
                    try
                    {
                        WriteSerialPort(serialPort, bytes);
                        return true;
                    }
                    catch (Exception)
                    {
                        object port = serialPort;
                        ThreadPool.QueueUserWorkItem(_ => LinkLost(port));
                        return false;
                    }
                }
            }
            // Outside the lock: the simulated device may drop the link while it reads.
            simulated.Receive(bytes);
            return true;
        }

        /// <summary>
        /// The device went away (unplugged, or restarted in DFU mode): the link closes as if ended,
        /// unless it already belongs to another device.
        /// </summary>
        private void LinkLost(object link)
        {
            lock (linkLock)
            {
                if (link == null || (link != sniffer && link != serialPort))
                    return;
            }
            EndCommunication();
        }

        // SerialPort stays in methods of its own: where the runtime lacks it, only these fail.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SerialPort OpenSerialPort(string portName, int baudRate)
        {
            var port = new SerialPort(portName, baudRate);
            try
            {
                port.Open();
            }
            catch
            {
                port.Dispose();
                throw;
            }
            port.DataReceived += (sender, e) =>
            {
                try
                {
                    var buffer = new byte[port.BytesToRead];
                    int read = port.Read(buffer, 0, buffer.Length);
                    if (read < buffer.Length)
                        Array.Resize(ref buffer, read);
                    if (read > 0)
                        BytesReceivedDeliverer.Deliver(this, buffer);
                }
                catch (Exception)
                {
                    // Closing from the port's own event thread can hang: close from another one.
                    ThreadPool.QueueUserWorkItem(_ => LinkLost(port));
                }
            };
            return port;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteSerialPort(SerialPort port, byte[] bytes)
        {
            port.Write(bytes, 0, bytes.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CloseSerialPort(SerialPort port)
        {
            try
            {
                port.Close();
            }
            catch (Exception)
            {
                // Already gone with the device.
            }
        }
    }
}
