/*
 * Makes a market's short description end with the word Market. Blank or whitespace text yields an
 * empty string. Text already ending in "market", in any letter case, is returned unchanged, and
 * any other text gets " Market" appended.
 */
using System;
using System.Globalization;
using EvsaVia.OblaDor.Shared;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class MarketShortDescriptionOneWayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var shortDescription = (string)values[0];

            if (string.IsNullOrWhiteSpace(shortDescription))
            {
                return "";
            }

            // The check runs on the lowercased text, so "Spring MARKET" and "Supermarket" stay as
            // they are, while "Spring" becomes "Spring Market".
            if (shortDescription.ToLower().EndsWith("market"))
            {
                return shortDescription;
            }

            return $"{shortDescription} Market";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
