/*
 * Turns any bound value into a boxed bool that is true only for null; the conversion is one-way,
 * and ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class IsObjectNullOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
