using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// Gives "True" when the value is there (not null, not an empty string, not false) and "False"
    /// otherwise. The result is a string because DataTriggers compare it with the XAML string
    /// "True"; a bool IsVisible binding converts it back.
    /// </summary>
    public class VisibilityOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isVisible = value != null
                && !(value is string s && string.IsNullOrEmpty(s))
                && !(value is bool b && !b);

            return isVisible.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
