/*
 * Builds the empty-results message for a brand search. The search text is lowercased and put in
 * quotes, or the message is plain "no matches" when the text is null or empty.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class BrandsNoMatchesOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a direct cast, so a non-string value throws InvalidCastException instead of
            // falling through.
            var searchText = (string) value;

            if (!string.IsNullOrEmpty(searchText))
            {
                return $"no matches for \"{searchText.ToLower():N}\"";
            }

            return "no matches";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
