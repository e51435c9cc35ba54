/*
 * Turns a bound BusyMode into a bool that is true only for LoadingThumbnail.
 */
using System;
using System.Globalization;
using PriroNia.Models;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class IsBusyModeThatRequiresActivityIndicatorOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-BusyMode value keeps this NotBusy default and so yields false.
            var currentMode = BusyMode.NotBusy;
            if (value != null && value is BusyMode)
            {
                currentMode = (BusyMode)value;
            }

            return currentMode == BusyMode.LoadingThumbnail ? true : false;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
