/*
 * Enables market planning when the first value is true and the plan in the second value is either
 * absent or not yet visited.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class MarketPlanningEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null or non-bool first value throws instead of
            // counting as false.
            var isBuyerEnabled = (bool) values[0];
            var marketPlanModel = values[1] as DataStorage.Models.MarketPlanModel;
            return isBuyerEnabled && (marketPlanModel == null || !marketPlanModel.HasBeenVisited);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
