/*
 * Picks the view model for a bound Parameter. Transmit parameters get a TransmitParameterViewModel
 * and every other type a ReceiveParameterViewModel, created fresh on each conversion.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace CanSnifferWPF
{
    /// <summary>
    /// Konwerter uzywany w widoku do przelaczania sie pomiedzy parametrami transmisyjnymi a odbiorczymi.
    /// </summary>
    public class ParameterToParameterViewModelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter val = value as Parameter;
            if(val != null)
            {
                if (val.Type == ParameterTypes.Transmit)
                    return new TransmitParameterViewModel(val);
                else
                    return new ReceiveParameterViewModel(val);
            }
            // Values that are not a Parameter, null included, convert to null.
            return null;
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
