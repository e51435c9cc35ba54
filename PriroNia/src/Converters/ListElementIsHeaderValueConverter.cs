using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// values[0] is the grouped plan list, values[1] a plan item: true when the item is the first of
    /// its group, so a header goes above it. Anything else gives false.
    /// </summary>
    public class ListElementIsHeaderValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var groups = values[0] as IEnumerable<IEnumerable<object>>;
            return groups != null && groups.Any(group => Equals(group.FirstOrDefault(), values[1]));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
