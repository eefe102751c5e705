/*
 * Picks one of two range values for a binding, returned as a float: the third value when the first
 * is true, otherwise the second.
 */
using System;
using System.Windows.Data;

namespace CanSnifferWPF
{
    public class RangeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool asCurrentRange;
            double innerRange;
            double secondRange;

            // The first value must be a boxed bool and the third an exact boxed double. Any
            // failure, including a boxed int, resets both, so the inner range is used.
            try
            {
                asCurrentRange = (bool)values[0];
                secondRange = (double)values[2];
            }
            catch
            {
                secondRange = 0;
                asCurrentRange = false;
            }
            // The inner range must be readable even when the other range is chosen, or the result
            // is 0. For example, (true, 10.0, 25.0) gives 25f, (false, 10.0, 25.0) gives 10f, and
            // (true, null, 25.0) gives 0f.
            try
            {
                innerRange = (double)values[1];
            }
            catch
            {
                return 0f;
            }
            if (!asCurrentRange)
            {
                return (float)innerRange;
            }
            else
            {
                return (float)secondRange;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
