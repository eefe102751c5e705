using System;
using System.Windows.Data;

namespace CanSnifferWPF
{
    public class DisplayFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str1 = ""; // internal format 
            string str2 = ""; // format from parameter
            try
            {
                str1 = (string)values[0];
                str2 = (string)values[1];
            }
            catch
            {
                return "";
            }
            if (str1 == "")
            {
                return str2;
            }
            return str1;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
