/*
 * The link settings the user chooses for the sniffer: the CAN bus speed, time stamps on received
 * frames, silent mode (the device only listens) and whether the device returns the frames it sent.
 * Each change is sent to a connected device as a FrameConfiguration; the whole object is saved as
 * the "CommunicationSettings" section of the configuration file.
 */
namespace Calmelia.CanSnifferModel
{
    using System.ComponentModel;

    public class CommunicationSettings : INotifyPropertyChanged
    {
        private CANSpeed canSpeed = CANSpeed.KBPS500;
        private bool timeStamp;
        private bool silentMode;
        private bool sentReturning;

        public CANSpeed CANSpeed
        {
            get { return canSpeed; }
            set { Set(ref canSpeed, value, nameof(CANSpeed)); }
        }

        public bool TimeStamp
        {
            get { return timeStamp; }
            set { Set(ref timeStamp, value, nameof(TimeStamp)); }
        }

        /// <summary>
        /// Sets TimeStamp without raising PropertyChanged, so no configuration frame is sent and the
        /// configuration is not marked changed. Set-only, so it is not saved.
        /// </summary>
        public bool TimeStampWithoutNotify
        {
            set { timeStamp = value; }
        }

        public bool SilentMode
        {
            get { return silentMode; }
            set { Set(ref silentMode, value, nameof(SilentMode)); }
        }

        /// <summary>
        /// True when the device returns every frame it sent (as Out), so the program does not store
        /// its own copy.
        /// </summary>
        public bool SentReturning
        {
            get { return sentReturning; }
            set { Set(ref sentReturning, value, nameof(SentReturning)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// CAN bus speeds; None leaves the device off the bus. Sent as one byte (the member's value).
    /// </summary>
    public enum CANSpeed
    {
        [Description("-")]
        None,
        [Description("5 kbps")]
        KBPS_5,
        [Description("10 kbps")]
        KBPS_10,
        [Description("20 kbps")]
        KBPS_20,
        [Description("33.3 kbps")]
        KBPS33_3,
        [Description("50 kbps")]
        KBPS50,
        [Description("62.5 kbps")]
        KBPS_62_5,
        [Description("83.3 kbps")]
        KBPS83_3,
        [Description("100 kbps")]
        KBPS100,
        [Description("125 kbps")]
        KBPS125,
        [Description("200 kbps")]
        KBPS200,
        [Description("250 kbps")]
        KBPS250,
        [Description("500 kbps")]
        KBPS500,
        [Description("1000 kbps")]
        KBPS1000
    }
}
