/*
 * Converts a bound value to a float for one-way display, turning null, or anything System.Convert
 * cannot make into a single, into NaN.
 */
using System;
using System.Windows.Data;

namespace CanSnifferWPF
{
    public class CurrentValueConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float tmp = float.NaN;
            if (value == null)
            {
                return float.NaN;
            }
            else
            {
                // Convert.ToSingle(object) parses strings with the current thread's culture rather
                // than the culture argument. For example, "2.5" gives 2.5f under a period-decimal
                // culture, while "abc" throws and ends as NaN.
                try
                {
                    tmp = System.Convert.ToSingle(value);
                }
                catch
                {
                    return float.NaN;
                }
                return tmp;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
