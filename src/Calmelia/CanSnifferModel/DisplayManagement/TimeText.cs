/*
 * Times (double ms) as text at a display precision: h:mm:ss with as many decimals of a second as
 * the precision has, e.g. 0:00:01.234 at OneMs. Parse reads that form back, and also plain seconds.
 */
namespace Calmelia.CanSnifferModel.DisplayManagement
{
    using System;
    using System.Globalization;

    public static class TimeText
    {
        public static string Format(double milliseconds, TimePrecisions precision)
        {
            int decimals = (int)precision;
            decimal seconds = Math.Round((decimal)milliseconds / 1000m, decimals, MidpointRounding.AwayFromZero);
            string sign = seconds < 0 ? "-" : string.Empty;
            seconds = Math.Abs(seconds);
            long wholeSeconds = (long)Math.Floor(seconds);
            string fraction = decimals > 0
                ? "." + ((seconds - wholeSeconds) * (decimal)Math.Pow(10, decimals)).ToString("0", CultureInfo.InvariantCulture).PadLeft(decimals, '0')
                : string.Empty;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:00}:{3:00}{4}",
                sign, wholeSeconds / 3600, wholeSeconds / 60 % 60, wholeSeconds % 60, fraction);
        }

        /// <summary>
        /// Reads [[h:]m:]s[.fraction] with the given separator into ms.
        /// </summary>
        public static bool TryParse(string text, char separator, out double milliseconds)
        {
            milliseconds = 0;
            text = (text ?? string.Empty).Trim();
            bool negative = text.StartsWith("-");
            string[] parts = text.TrimStart('-').Split(separator);
            if (parts.Length > 3)
                return false;
            double seconds = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                if (!double.TryParse(parts[i], last ? NumberStyles.AllowDecimalPoint : NumberStyles.None, CultureInfo.InvariantCulture, out double part))
                    return false;
                seconds = seconds * 60 + part;
            }
            milliseconds = (negative ? -seconds : seconds) * 1000;
            return true;
        }
    }
}
