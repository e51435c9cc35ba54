using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    /// <summary>
    /// Maps values[0] (IsVelvizaMarket) and values[1] (VelvizaUri) to the shop button's visibility:
    /// shown for a brand on the market that has a shop address.
    /// </summary>
    public class ShopButtonIsVisibleOneWayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isVelvizaMarket = values[0] is bool b && b;
            var velvizaUri = values[1] as string;

            return isVelvizaMarket && !string.IsNullOrEmpty(velvizaUri);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
