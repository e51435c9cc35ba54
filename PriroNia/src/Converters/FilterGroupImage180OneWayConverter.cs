using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// Rotation for a filter group's caret: a collapsed group is kept empty by its page model, so
    /// a group with items is expanded and its caret is turned 180 degrees.
    /// </summary>
    public class FilterGroupImage180OneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ICollection group && group.Count != 0)
            {
                return 180d;
            }

            return 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
