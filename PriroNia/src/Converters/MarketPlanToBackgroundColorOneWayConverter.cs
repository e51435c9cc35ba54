using System;
using System.Globalization;
using DataStorageModels = PriroNia.DataStorage.Models;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// A brand tile's footer takes the on-plan colour when the brand has a market plan.
    /// </summary>
    public class MarketPlanToBackgroundColorOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DataStorageModels.MarketPlanModel)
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
