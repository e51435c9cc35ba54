/*
 * Formats a past market's start and end dates from exactly two multi-binding values. It falls back
 * to the placeholder "xxxxx - xxxxx" when the array is null, has any other length, or lacks either
 * date.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class PastMarketDateOneWayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return "xxxxx - xxxxx";
            }

            if (values.Length != 2)
            {
                return "xxxxx - xxxxx";
            }

            var startDate = (DateTimeOffset?)values[0];
            var endDate = (DateTimeOffset?)values[1];

            if (!startDate.HasValue || !endDate.HasValue)
            {
                return "xxxxx - xxxxx";
            }

            // Only the month number is compared, and no year is shown. When the months match, the
            // output is the compact "MMM dd-dd" form with no spaces. Otherwise both sides show
            // month and day around " - ". The DateTime property drops the offset before
            // formatting.
            if (startDate.Value.Month == endDate.Value.Month)
            {
                return $"{startDate.Value.DateTime.ToString("MMM dd")}-{endDate.Value.DateTime.ToString("dd")}";
            }

            return $"{startDate.Value.DateTime.ToString("MMM dd")} - " +
                   $"{endDate.Value.DateTime.ToString("MMM dd")}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
