/*
 * Picks a glyph for a brand's standing on a market plan from three multi-binding values: a
 * MarketPlanModel, an optional ObjectId and a registration flag. MarketPlanStatusHelper decides
 * the BrandMarketPlanStatus. NotOnPlan gets one glyph and every other status gets another.
 */
using System;
using System.Globalization;
using PriroNia.DataStorage.Helpers;
using Xamarin.Forms;
using MongoDB.Bson;

namespace PriroNia.Converters
{
    public class MarketPlanGlyphOneWayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a null array is guarded, so the array must still hold at least three entries.
            if (values == null)
            {
                return string.Empty;
            }
            var marketPlanModel = (DataStorage.Models.MarketPlanModel)values[0];
            // A null entry at index 1 or 2 falls back to no id or false instead of being unboxed.
            ObjectId? marketPlanId = null;
            var isRegisteredToMarketPlanId = false;

            if (values[1] != null)
            {
                marketPlanId = (ObjectId)values[1];
            }
            
            if (values[2] != null)
            {
                isRegisteredToMarketPlanId = (bool)values[2];
            }

            var brandStatus = MarketPlanStatusHelper.GetMarketPlanStatusForBrand(marketPlanModel, marketPlanId, isRegisteredToMarketPlanId);

            switch (brandStatus)
            {
                case DataStorage.Models.BrandMarketPlanStatus.NotOnPlan:
                    return "\uE9AB";
                default:
                    return "\uE9B7";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
