/*
 * Small value converters the views share (App.xaml holds one instance of each): enum values to
 * radio buttons and visibility, an enum's value list for combo boxes, frame bytes to hex text, a
 * byte to and from its hex text, a page count to page numbers, a negatable bool to visibility,
 * a bool to its negation and a frame time to text at the display precision.
 * Enum members are named by a string ConverterParameter, so the views need not name enum types.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Calmelia.CanSnifferModel;
using Calmelia.CanSnifferModel.DisplayManagement;

namespace CanSnifferWPF
{
    /// <summary>
    /// True when the value's member name equals the parameter; back, true gives that member.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value && parameter != null && targetType.IsEnum)
                return Enum.Parse(targetType, parameter.ToString());
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Visible when the value's member name equals the parameter, otherwise Collapsed.
    /// </summary>
    public class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && value.ToString() == parameter.ToString() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// All members of the value's enum type, for the items of a combo box bound to that value.
    /// </summary>
    public class EnumValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum ? Enum.GetValues(value.GetType()) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Frame bytes as hex text: data bytes separated by spaces; with the parameter "Header" the
    /// header, stored least significant byte first, as one number written most significant first.
    /// </summary>
    public class FrameBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bytes = value as byte[];
            if (bytes == null)
                return string.Empty;
            if ("Header".Equals(parameter))
                return StringConversion.ByteArrayToString(bytes.Reverse().ToArray(), 16);
            return StringConversion.ByteArrayToString(bytes, " ", 16);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// One byte as two hex digits; text that is not a hex byte is refused (the box shows an error).
    /// </summary>
    public class HexByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is byte ? ((byte)value).ToString("X2") : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte result;
            if (byte.TryParse((value as string ?? string.Empty).Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                return result;
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// The index of the newest page to the numbers 1..index+1, one per stored page, so a list's
    /// position equals the page index.
    /// </summary>
    public class PageNumbersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int && (int)value >= 0 ? Enumerable.Range(1, (int)value + 1).ToArray() : new int[0];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True to Visible and false to Collapsed; the parameter "Not" reverses it. A non-bool value
    /// counts as false, so a missing object hides the element.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = value is bool && (bool)value;
            if ("Not".Equals(parameter))
                visible = !visible;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A bool to its negation, both ways, for the second of two radio buttons on one flag.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }

    /// <summary>
    /// A frame time (double ms, first value) as text at the display precision (second value), as
    /// the terminal copies it; empty for a frame without that time.
    /// </summary>
    public class TimeTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2 || !(values[0] is double) || !(values[1] is TimePrecisions))
                return string.Empty;
            return TimeText.Format((double)values[0], (TimePrecisions)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
