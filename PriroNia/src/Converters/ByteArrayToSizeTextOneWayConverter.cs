/*
 * Shows the length of a byte array as whole kilobytes followed by "k", or an empty string for any
 * other value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class ByteArrayToSizeTextOneWayConverter : IValueConverter
    {
        private const int BytesInAKilobyte = 1024;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value is byte[] downloadContent)
            {
                // Integer division truncates: 1500 bytes gives "1k", and anything under 1024 bytes
                // gives "0k".
                return $"{downloadContent.Length / BytesInAKilobyte}k";
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
