/*
 * Header and data as text, one convention for senders, filters and parameters: data is written in
 * byte order, a header as a number (most significant digit first) while FrameCanData holds its bytes
 * LSB first. A header text that starts with the long-header mark ('l'), or needs more than 11 bits,
 * is a 29-bit header of 4 bytes; any other is an 11-bit header of 2 bytes.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public static class StringConversion
    {
        public static string ByteArrayToString(byte[] bytes, int radix)
        {
            return ByteArrayToString(bytes, string.Empty, radix);
        }

        /// <summary>
        /// Each byte as two hex digits (radix 16) or eight bits (radix 2), joined by the separator.
        /// </summary>
        public static string ByteArrayToString(byte[] bytes, string separator, int radix)
        {
            int width = radix == 2 ? 8 : 2;
            return string.Join(separator, bytes.Select(b => Convert.ToString(b, radix).ToUpperInvariant().PadLeft(width, '0')));
        }

        /// <summary>
        /// Hex text to bytes in text order; spaces and other separators are skipped.
        /// </summary>
        public static byte[] StringToByteArray(this string text)
        {
            return text.StringToByteArray(16, false);
        }

        /// <summary>
        /// Digits of the radix (16 or 2) to bytes, grouped from the right, so a short first group is
        /// padded with zeros; reverse gives the bytes last first.
        /// </summary>
        public static byte[] StringToByteArray(this string text, int radix, bool reverse)
        {
            int width = radix == 2 ? 8 : 2;
            string digits = new string((text ?? string.Empty).Where(c => Uri.IsHexDigit(c) && (radix != 2 || c == '0' || c == '1')).ToArray());
            if (digits.Length == 0)
                return new byte[0];
            digits = digits.PadLeft((digits.Length + width - 1) / width * width, '0');
            var bytes = new List<byte>();
            for (int i = 0; i < digits.Length; i += width)
                bytes.Add(Convert.ToByte(digits.Substring(i, width), radix));
            if (reverse)
                bytes.Reverse();
            return bytes.ToArray();
        }

        /// <summary>
        /// Header text to header bytes, LSB first: 4 bytes where the text starts with longHeaderMark or
        /// the value needs more than 11 bits, else 2.
        /// </summary>
        public static byte[] StringToByteArrayHeader(this string text, char longHeaderMark)
        {
            text = (text ?? string.Empty).Trim();
            bool longHeader = text.Length > 0 && char.ToLowerInvariant(text[0]) == char.ToLowerInvariant(longHeaderMark);
            if (longHeader)
                text = text.Substring(1);
            byte[] bytes = text.StringToByteArray(16, true);
            uint value = 0;
            for (int i = Math.Min(bytes.Length, 4) - 1; i >= 0; i--)
                value = (value << 8) | bytes[i];
            longHeader |= value > 0x7FF || bytes.Length > 2;
            return BitConverter.GetBytes(value).Take(longHeader ? 4 : 2).ToArray();
        }
    }
}
