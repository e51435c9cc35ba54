/*
 * Extension methods that turn a DateTime's month into its full or abbreviated name using the
 * current culture. Under en-US, for example, month 3 gives "March" and "Mar".
 */
using System;
using System.Globalization;

namespace PriroNia.Extensions
{
    internal static class DateTimeExtensions
    {
        public static string ToMonthName(this DateTime dateTime)
        {
            string longMonthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dateTime.Month);

            return longMonthName;
        }

        public static string ToShortMonthName(this DateTime dateTime)
        {
            string shortMonthName = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(dateTime.Month);

            return shortMonthName;
        }
    }
}
