using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// Hands a WebView's Navigating event on to a command as the URL being navigated to.
    /// </summary>
    public class WebNavigatingEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as WebNavigatingEventArgs)?.Url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
