/*
 * Compares bytes, written as digits (hex, or bits in binary), with a pattern of digits, a mark for
 * exactly one digit and a mark for any run of digits (none included). Case does not matter.
 */
namespace Calmelia.CanSnifferModel.Comparers
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public class PatternComparer : IBytesComparer
    {
        private readonly Regex regex;
        private readonly Func<byte[], string> toDigits;

        public PatternComparer(string pattern, string oneDigit, string anyDigits, Func<byte[], string> toDigits)
        {
            this.toDigits = toDigits;
            var expression = new StringBuilder("^");
            for (int i = 0; i < pattern.Length;)
            {
                if (pattern.Substring(i).StartsWith(oneDigit))
                {
                    expression.Append('.');
                    i += oneDigit.Length;
                }
                else if (pattern.Substring(i).StartsWith(anyDigits))
                {
                    expression.Append(".*");
                    i += anyDigits.Length;
                }
                else
                    expression.Append(Regex.Escape(pattern[i++].ToString()));
            }
            regex = new Regex(expression.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        public virtual bool Matches(byte[] bytes)
        {
            return bytes != null && regex.IsMatch(toDigits(bytes));
        }

        /// <summary>
        /// Whether every character is a digit of the radix (16 or 2) or one of the marks.
        /// </summary>
        public static bool IsPattern(string text, int radix, string oneDigit, string anyDigits)
        {
            string rest = text.Replace(oneDigit, string.Empty).Replace(anyDigits, string.Empty);
            return rest.All(c => radix == 2 ? c == '0' || c == '1' : Uri.IsHexDigit(c));
        }
    }

    /// <summary>
    /// A header pattern: matches only headers of its own length (2 bytes for 11 bits, 4 for 29).
    /// </summary>
    public class HeaderPatternComparer : PatternComparer
    {
        private readonly bool longHeader;

        public HeaderPatternComparer(string pattern, string oneDigit, string anyDigits, bool binary, bool longHeader)
            : base(pattern, oneDigit, anyDigits, bytes => HeaderDigits(bytes, binary, longHeader))
        {
            this.longHeader = longHeader;
        }

        public override bool Matches(byte[] bytes)
        {
            return bytes != null && (bytes.Length > 2) == longHeader && base.Matches(bytes);
        }

        /// <summary>
        /// The header's value (bytes LSB first) in all its digits: 3 hex or 11 bits, 8 hex or 29 bits.
        /// </summary>
        public static string HeaderDigits(byte[] header, bool binary, bool longHeader)
        {
            uint value = 0;
            for (int i = Math.Min(header.Length, 4) - 1; i >= 0; i--)
                value = (value << 8) | header[i];
            return binary
                ? Convert.ToString(value, 2).PadLeft(longHeader ? 29 : 11, '0')
                : value.ToString("X").PadLeft(longHeader ? 8 : 3, '0');
        }
    }

    /// <summary>
    /// Matches everything (an empty data pattern).
    /// </summary>
    public class AnyBytesComparer : IBytesComparer
    {
        public bool Matches(byte[] bytes)
        {
            return true;
        }
    }
}
