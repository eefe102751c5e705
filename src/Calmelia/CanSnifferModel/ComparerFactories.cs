/*
 * Comparer factories for header and data patterns (filters, formulas, parameters).
 *
 * Header pattern: digits of the header's value, most significant first, in hex; with the binary
 * mark as the last character (and nothing but bits and wildcards before it), or with binary set,
 * in bits. A leading long mark makes it a 29-bit header; so does a pattern that needs more than 11
 * bits or has more digits than two bytes hold (as in StringConversion.StringToByteArrayHeader).
 * A pattern without the any-run mark is right-aligned to the header's digits (3 hex or 11 bits;
 * 8 hex or 29 bits): leading zeros are added or dropped. "7E8", "07E8", "7%%", "l18DA%%F1",
 * "111111010%%b", "7?" all are patterns. A short pattern matches only 11-bit headers, a long one
 * only 29-bit ones.
 *
 * Data pattern: the data bytes' digits in order (2 hex or 8 bits a byte), spaces ignored; in bits
 * when binary is set. Empty matches any data.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Linq;
    using Calmelia.CanSnifferModel.Comparers;

    public class SophisticatedHeaderComparerFactory : IComparerFactory
    {
        private readonly string oneDigit;
        private readonly string anyDigits;
        private readonly char binaryMark;
        private readonly char longMark;

        public SophisticatedHeaderComparerFactory(string oneDigit, string anyDigits, char binaryMark, char longMark)
        {
            this.oneDigit = oneDigit;
            this.anyDigits = anyDigits;
            this.binaryMark = binaryMark;
            this.longMark = longMark;
        }

        public IBytesComparer Create(string pattern, bool binary = false)
        {
            string text = new string((pattern ?? string.Empty).Where(c => !char.IsWhiteSpace(c)).ToArray());
            bool longHeader = text.Length > 0 && char.ToLowerInvariant(text[0]) == char.ToLowerInvariant(longMark);
            if (longHeader)
                text = text.Substring(1);
            if (text.Length > 1 && text[text.Length - 1] == binaryMark
                && PatternComparer.IsPattern(text.Substring(0, text.Length - 1), 2, oneDigit, anyDigits))
            {
                binary = true;
                text = text.Substring(0, text.Length - 1);
            }
            int radix = binary ? 2 : 16;
            if (text.Length == 0 || !PatternComparer.IsPattern(text, radix, oneDigit, anyDigits))
                return null;

            string fixedDigits = text.Replace(anyDigits, string.Empty).Replace(oneDigit, "0").TrimStart('0');
            int positions = text.Replace(anyDigits, string.Empty).Replace(oneDigit, "0").Length;
            longHeader |= positions > (binary ? 16 : 4)
                || fixedDigits.Length > (binary ? 11 : 3)
                || (fixedDigits.Length > 0 && Convert.ToUInt64(fixedDigits, radix) > 0x7FF);

            if (!text.Contains(anyDigits))
            {
                int width = binary ? (longHeader ? 29 : 11) : (longHeader ? 8 : 3);
                while (positions > width && (text.StartsWith("0") || text.StartsWith(oneDigit)))
                {
                    text = text.Substring(text.StartsWith("0") ? 1 : oneDigit.Length);
                    positions--;
                }
                if (positions > width)
                    return null;
                text = new string('0', width - positions) + text;
            }
            return new HeaderPatternComparer(text, oneDigit, anyDigits, binary, longHeader);
        }
    }

    public class MartinDataComparerFactory : IComparerFactory
    {
        private readonly string oneDigit;
        private readonly string anyDigits;

        public MartinDataComparerFactory(string oneDigit, string anyDigits)
        {
            this.oneDigit = oneDigit;
            this.anyDigits = anyDigits;
        }

        public IBytesComparer Create(string pattern, bool binary = false)
        {
            string text = new string((pattern ?? string.Empty).Where(c => !char.IsWhiteSpace(c)).ToArray());
            if (text.Length == 0)
                return new AnyBytesComparer();
            if (!PatternComparer.IsPattern(text, binary ? 2 : 16, oneDigit, anyDigits))
                return null;
            return new PatternComparer(text, oneDigit, anyDigits, bytes => StringConversion.ByteArrayToString(bytes, binary ? 2 : 16));
        }
    }

    /// <summary>
    /// The same data comparer factory under the name other files use.
    /// </summary>
    public class AlnevanDataComparerFactory : MartinDataComparerFactory
    {
        public AlnevanDataComparerFactory(string oneDigit, string anyDigits) : base(oneDigit, anyDigits)
        {
        }
    }
}
