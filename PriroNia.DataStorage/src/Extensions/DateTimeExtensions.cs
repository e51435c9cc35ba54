using System.Globalization;

namespace PriroNia.DataStorage.Extensions
{
    /// <summary>
    /// Month-name helpers that follow the current culture.
    /// </summary>
    static class DateTimeExtensions
    {
        /// <summary>
        /// Get full name of the month returned by the current thread's culture
        /// </summary>
        public static string ToMonthName(this System.DateTime dateTime)
        {
            // The result depends on CurrentCulture, so month 3 prints in the user's language.
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dateTime.Month);
        }

        /// <summary>
        /// Get abbreviated name of the month returned by the current thread's culture
        /// </summary>
        public static string ToShortMonthName(this System.DateTime dateTime)
        {
            // Abbreviated month names also follow the current culture.
            return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(dateTime.Month);
        }
    }
}
