/*
 * Formats a start and an end DateTimeOffset, taken from the first two multi-binding values, as
 * compact range text. GetDateRangeText decides once whether the months and years differ.
 * GetDateRangeTextElement then builds each side of the "-" from those flags, so month and year are
 * written only where needed. The culture argument is not used for formatting.
 */
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class DateRangeOneWayConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var startDate = (DateTimeOffset?) values[0];
            var endDate = (DateTimeOffset?) values[1];
            return GetDateRangeText(startDate, endDate);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string GetDateRangeText(DateTimeOffset? start, DateTimeOffset? end)
        {
            // If either date is missing, both flags become true, so the side that is present is
            // printed in its fullest form.
            var differentMonths = !start.HasValue || !end.HasValue || start.Value.Month != end.Value.Month;
            var differentYears = !start.HasValue || !end.HasValue || start.Value.Year != end.Value.Year;

            return GetDateRangeTextElement(start, end, true, differentMonths, differentYears) + "-" +
                   GetDateRangeTextElement(start, end, false, differentMonths, differentYears);
        }

        private string GetDateRangeTextElement(DateTimeOffset? start, DateTimeOffset? end, bool beginning, bool differentMonths,
            bool differentYears)
        {
            var sb = new StringBuilder();
            // The start side is "MMM dd", plus " yyyy" only when the years differ. Example: same
            // month and year gives "MMM dd-dd yyyy", and different months in one year give "MMM
            // dd-MMM dd yyyy".
            if (beginning)
            {
                if (start.HasValue)
                {
                    sb.Append(start.Value.ToString("MMM dd"));
                    if (differentYears)
                    {
                        sb.AppendFormat(start.Value.ToString(" yyyy"));
                    }
                }
            }
            else
            {
                // The end side always carries the year, and it carries the month only when the
                // months differ. A missing end leaves this side empty, so the text ends with "-".
                if (end.HasValue)
                {
                    if (differentMonths)
                    {
                        sb.AppendFormat(end.Value.ToString("MMM "));
                    }

                    sb.AppendFormat(end.Value.ToString("dd yyyy"));
                }

            }

            return sb.ToString();
        }
    }
}
