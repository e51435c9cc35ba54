/*
 * Chooses a brand tile footer background. A VisitedBrand whose HasBeenVisited is true gets the
 * BrandTileFooterOnPlanBackground application resource, and every other value gets Color.White.
 */
using System;
using System.Globalization;
using DataStorageModels = PriroNia.DataStorage.Models;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class VisitedBrandToBackgroundColorOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visitedBrand = value as DataStorageModels.VisitedBrand;
            if (visitedBrand != null && visitedBrand.HasBeenVisited)
            {
                // The resource is looked up by key on each conversion, so it must exist in
                // Application.Current.Resources, or the indexer throws.
                return Application.Current.Resources["BrandTileFooterOnPlanBackground"];
            }
            else if (visitedBrand != null && value as DataStorageModels.MarketPlanModel != null)
            {
                return Application.Current.Resources["BrandTileFooterOnPlanBackground"];
            }

            return Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
