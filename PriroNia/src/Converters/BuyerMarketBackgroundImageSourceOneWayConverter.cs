/*
 * Chooses a background image URL for a BuyerMarket. It uses the market's unregistered image when
 * the user is not registered and its registered image otherwise. Any other value gives an empty
 * string.
 */
using System;
using System.Globalization;
using PriroNia.DataStorage.Models;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class BuyerMarketBackgroundImageSourceOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var buyerMarket = value as BuyerMarket;

            if (buyerMarket != null)
            {
                // The registration flag is read from the BuyerMarket, while both URLs come from
                // its Market.
                if (!buyerMarket.IsUserRegistered)
                {
                    return buyerMarket.Market.UnRegisteredBackgroundImageUrl;
                }

                return buyerMarket.Market.RegisteredBackgroundImageUrl;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
