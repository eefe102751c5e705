/*
 * Replacement for the outside communication library's timing helpers: a timer that ticks about
 * every millisecond (portable: its own thread and a stopwatch, in place of the Windows multimedia
 * timer), the Windows timer resolution call, and the USB device notification registration. The
 * Windows calls are made on Windows only and do nothing elsewhere.
 */
namespace OblaLia.CommunicationClassLibrary
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Calmelia.CanSnifferModel;

    /// <summary>
    /// Raises Elapsed about every millisecond on its own thread, with the milliseconds since the
    /// timer was made. The thread starts with the first handler and ends on Dispose.
    /// </summary>
    public class MMTimerManager : ITimeManagable, IDisposable
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly object handlersLock = new object();
        private EventHandler<TimeEventArgs> elapsed;
        private Thread thread;
        private volatile bool disposed;

        public event EventHandler<TimeEventArgs> Elapsed
        {
            add
            {
                lock (handlersLock)
                {
                    elapsed += value;
                    if (thread == null && !disposed)
                    {
                        // Windows sleeps in steps of about 15 ms unless asked for 1 ms.
                        MPProject.CommunicationClassLibrary.WinApi.TimeBeginPeriod(1);
                        thread = new Thread(Run) { IsBackground = true, Name = "MMTimerManager", Priority = ThreadPriority.AboveNormal };
                        thread.Start();
                    }
                }
            }
            remove
            {
                lock (handlersLock)
                    elapsed -= value;
            }
        }

        public void Dispose()
        {
            disposed = true;
        }

        private void Run()
        {
            long last = clock.ElapsedMilliseconds;
            while (!disposed)
            {
                Thread.Sleep(1);
                long now = clock.ElapsedMilliseconds;
                if (now == last)
                    continue;
                last = now;
                elapsed?.Invoke(this, new TimeEventArgs(now));
            }
        }
    }
}

namespace MPProject.CommunicationClassLibrary
{
    using System;
    using System.Runtime.InteropServices;

    public static class WinApi
    {
        /// <summary>
        /// Asks Windows for a timer resolution of period ms; 0 on success. Elsewhere returns 0.
        /// </summary>
        public static uint TimeBeginPeriod(uint period)
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT ? timeBeginPeriod(period) : 0;
        }

        [DllImport("winmm.dll")]
        private static extern uint timeBeginPeriod(uint period);
    }

    /// <summary>
    /// Makes Windows send WM_DEVICECHANGE to a window when a USB device arrives or goes.
    /// </summary>
    public static class UsbNotification
    {
        private const int DbtDevtypDeviceinterface = 5;
        private static readonly Guid GuidDevinterfaceUsbDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        /// <summary>
        /// Registers the window; returns the notification handle (IntPtr.Zero off Windows).
        /// </summary>
        public static IntPtr RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return IntPtr.Zero;
            var filter = new DevBroadcastDeviceinterface
            {
                DeviceType = DbtDevtypDeviceinterface,
                ClassGuid = GuidDevinterfaceUsbDevice
            };
            filter.Size = Marshal.SizeOf(filter);
            IntPtr buffer = Marshal.AllocHGlobal(filter.Size);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                return RegisterDeviceNotification(windowHandle, buffer, 0);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceinterface
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public Guid ClassGuid;
            public short Name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);
    }
}
