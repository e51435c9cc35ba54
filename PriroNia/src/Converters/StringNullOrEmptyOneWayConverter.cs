/*
 * Shows the bound string, or the converter parameter as fallback text when the value is null,
 * empty or not a string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class StringNullOrEmptyOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var s = value as string;

            if (!string.IsNullOrEmpty(s))
            {
                return s;
            }

            return parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Maps the fallback back to null. Because == on object compares references, only the
            // same parameter instance becomes null, not an equal string with the same text.
            return value == parameter ? null : value;
        }
    }
}
