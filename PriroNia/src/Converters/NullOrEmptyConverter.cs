using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// True when the string has text, so an element bound to it through this converter shows only
    /// when there is something to show.
    /// </summary>
    public class NullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
