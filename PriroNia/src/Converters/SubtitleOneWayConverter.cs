/*
 * Builds a subtitle "<category> • <date range>". The first multi-binding value is the category
 * string. The remaining values go to a DateRangeOneWayConverter created once in the constructor.
 */
using System;
using System.Globalization;
using System.Linq;
using EvsaVia.OblaDor.Shared;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class SubtitleOneWayConverter : IMultiValueConverter
    {
        private DateRangeOneWayConverter _dateRangeOneWayConverter;

        public SubtitleOneWayConverter()
        {
            _dateRangeOneWayConverter = new DateRangeOneWayConverter();
        }
         
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var category = (string)values[0];

            // Skip(1) hands the start and end dates to the date converter at indices 0 and 1. A
            // null category leaves nothing before the bullet.
            return $"{category} • {this._dateRangeOneWayConverter.Convert(values.Skip(1).ToArray(), targetType, parameter, culture)}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
