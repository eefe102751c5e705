/*
 * Chooses a display format string from two bound values: the first wins unless it is empty, in
 * which case the second is used.
 */
using System;
using System.Windows.Data;

namespace CanSnifferWPF
{
    public class DisplayFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string internalFormat = ""; // internal format 
            string parameterFormat = ""; // format from parameter
            // The cast or indexing fails if fewer than two values arrive or either is not a string
            // or null, and that failure yields an empty format.
            try
            {
                internalFormat = (string)values[0];
                parameterFormat = (string)values[1];
            }
            catch
            {
                return "";
            }
            // For example, ("", "F2") gives "F2" and ("0.00", "F2") gives "0.00". A null first
            // value is not empty, so null is returned.
            if (internalFormat == "")
            {
                return parameterFormat;
            }
            return internalFormat;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
