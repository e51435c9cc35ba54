/*
 * Returns true when the value is a MarketPlanModel whose DateLastVisited is set. It returns false
 * for null, for other types and for a plan with no visit date.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class MarketPlanVisitedOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var marketPlanModel = value as DataStorage.Models.MarketPlanModel;
            return marketPlanModel != null && marketPlanModel.DateLastVisited != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
