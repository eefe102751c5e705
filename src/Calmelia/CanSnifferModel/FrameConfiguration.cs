/*
 * The frames that set the sniffer up. The configuration payload is
 *   CAN speed (the CANSpeed value), flags (bit 0: time stamps, bit 1: return sent frames,
 *   bit 2: silent, bit 3: the additional flag)
 * and the boot-loader frame, with an empty payload, makes the device restart in DFU mode.
 */
namespace Calmelia.CanSnifferModel
{
    using System;

    [Serializable]
    public class FrameConfiguration : FrameLLC
    {
        public FrameConfiguration(CANSpeed canSpeed, bool timeStamp, bool sentReturning, bool silentMode, bool additionalFlag = false)
        {
            CANSpeed = canSpeed;
            TimeStamp = timeStamp;
            SentReturning = sentReturning;
            SilentMode = silentMode;
            AdditionalFlag = additionalFlag;
        }

        public CANSpeed CANSpeed { get; private set; }

        public bool TimeStamp { get; private set; }

        public bool SentReturning { get; private set; }

        public bool SilentMode { get; private set; }

        /// <summary>
        /// The fifth flag; every caller passes false.
        /// </summary>
        public bool AdditionalFlag { get; private set; }

        public override byte FrameType => FrameTypes.Configuration;

        public override byte[] Payload => new byte[]
        {
            (byte)CANSpeed,
            (byte)((TimeStamp ? 1 : 0) | (SentReturning ? 2 : 0) | (SilentMode ? 4 : 0) | (AdditionalFlag ? 8 : 0))
        };

        /// <summary>
        /// Reads a payload written by Payload; null when it is broken.
        /// </summary>
        public static FrameConfiguration FromPayload(byte[] payload)
        {
            if (payload.Length != 2 || !Enum.IsDefined(typeof(CANSpeed), (int)payload[0]))
                return null;
            byte flags = payload[1];
            return new FrameConfiguration((CANSpeed)payload[0], (flags & 1) != 0, (flags & 2) != 0, (flags & 4) != 0, (flags & 8) != 0);
        }
    }

    [Serializable]
    public class FrameBootloader : FrameLLC
    {
        public override byte FrameType => FrameTypes.Bootloader;

        public override byte[] Payload => new byte[0];
    }
}
