/*
 * Base of every frame on the link between the PC and the sniffer. On the wire a frame is
 *   0xA5, frame type, payload length (0-255), payload, checksum
 * where the checksum is the XOR of the type, the length and every payload byte. The same layout
 * serves both directions, so every frame the program stores can be parsed back from DataToBeSent.
 */
namespace Calmelia.CanSnifferModel
{
    using System;

    [Serializable]
    public abstract class FrameLLC
    {
        public const byte StartByte = 0xA5;

        /// <summary>
        /// One of the codes in FrameTypes.
        /// </summary>
        public abstract byte FrameType { get; }

        public abstract byte[] Payload { get; }

        public virtual byte[] DataToBeSent
        {
            get
            {
                byte[] payload = Payload ?? new byte[0];
                var bytes = new byte[payload.Length + 4];
                bytes[0] = StartByte;
                bytes[1] = FrameType;
                bytes[2] = (byte)payload.Length;
                Array.Copy(payload, 0, bytes, 3, payload.Length);
                bytes[bytes.Length - 1] = Checksum(bytes, 1, payload.Length + 2);
                return bytes;
            }
        }

        public static byte Checksum(byte[] bytes, int start, int count)
        {
            byte sum = 0;
            for (int i = start; i < start + count; i++)
                sum ^= bytes[i];
            return sum;
        }
    }

    /// <summary>
    /// The frame type codes of the wire format.
    /// </summary>
    public static class FrameTypes
    {
        /// <summary>A CAN frame received from the bus.</summary>
        public const byte CanDataIn = 0x01;
        /// <summary>A CAN frame to send, or the device's echo of a sent one.</summary>
        public const byte CanDataOut = 0x02;
        public const byte Configuration = 0x10;
        public const byte Bootloader = 0x20;
        /// <summary>The PC stores a sender or responder in a device script slot.</summary>
        public const byte ScriptSlot = 0x30;
        /// <summary>The PC asks the device for its script slots of one kind.</summary>
        public const byte ScriptSlotRequest = 0x31;
        /// <summary>The device reports one of its script slots.</summary>
        public const byte ScriptSlotAnswer = 0x32;
    }
}
