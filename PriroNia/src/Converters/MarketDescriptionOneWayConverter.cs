/*
 * Combines a market's short description and its date range into one line, "<description> -
 * <range>". It delegates to two converters created once in the constructor and reused on every
 * conversion. The first multi-binding value goes to MarketShortDescriptionOneWayConverter. The
 * remaining values, start date then end date, go to DateRangeOneWayConverter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using EvsaVia.OblaDor.Shared;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class MarketDescriptionOneWayConverter : IMultiValueConverter
    {
        private readonly MarketShortDescriptionOneWayConverter shortDescripitionConverter;
        private readonly DateRangeOneWayConverter dateRangeOneWayConverter;

        public MarketDescriptionOneWayConverter()
        {
            this.dateRangeOneWayConverter = new DateRangeOneWayConverter();
            this.shortDescripitionConverter = new MarketShortDescriptionOneWayConverter();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Take(1) and Skip(1) split the array so each inner converter finds its values from
            // index 0. The date converter reads indices 0 and 1 of the skipped part, which are
            // original indices 1 and 2.
            var singleDescriptionObjectArray = values.Take(1).ToArray();
            var dateRangeObjectArray = values.Skip(1).ToArray();
           
            // The " - " separator is written even when the short description converts to an empty
            // string.
            return $"{this.shortDescripitionConverter.Convert(singleDescriptionObjectArray, targetType, parameter, culture)} - " +
                        $"{this.dateRangeOneWayConverter.Convert(dateRangeObjectArray, targetType, parameter, culture)}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
