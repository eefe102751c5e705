/*
 * Turns an enum value into display text: the Description of the attribute on its member, or the
 * member name when the member has no attributes. Conversion back is not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace CanSnifferWPF
{
    public class EnumConverter : IValueConverter
    {
        /// <summary>
        /// The field is found by the name from ToString, and only its first custom attribute is
        /// read. If that attribute is not a DescriptionAttribute, reading Description throws. A
        /// value matching no single member, such as an undefined number or combined flags, finds no
        /// field and also throws.
        /// </summary>
        public string GetDescription(Enum enumObj)
        {
            System.Reflection.FieldInfo fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
            object[] attribArray = fieldInfo.GetCustomAttributes(false);
            if (attribArray.Length == 0)
            {
                return enumObj.ToString();
            }
            else
            {
                DescriptionAttribute attrib = attribArray[0] as DescriptionAttribute;
                return attrib.Description;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-enum value throws InvalidCastException here; null passes this cast and throws
            // inside GetDescription.
            Enum myEnum = (Enum)value;
            return GetDescription(myEnum);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
