using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// values[0] is the grouped plan list, values[1] a plan item: the item's place in the whole
    /// scheduled plan, counted from 1 across the groups; empty when the item is not in the list.
    /// </summary>
    public class ScheduledMarketPlanItemTotalOrderValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var items = (values[0] as IEnumerable<IEnumerable<object>>)?.SelectMany(group => group).ToList();
            var index = items?.IndexOf(values[1]) ?? -1;
            return index < 0 ? string.Empty : (index + 1).ToString(culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
