/*
 * Picks the lowest RoomId from a bound list of Showroom items. It returns an empty string for a
 * null or empty list, or for a value of another type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvsaVia.OblaDor.Realm;
using Xamarin.Forms;

namespace PriroNia.Converters
{
    public class BrandShowroomOneWayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList<Showroom>)
            {
                var showroomList = value as IList<Showroom>;
                if (showroomList != null && showroomList.Count > 0)
                {
                    // OrderBy sorts a new list, so the bound list keeps its order. Only the first
                    // element of the sorted copy is read.
                    var sortedList = showroomList.OrderBy(x => x.RoomId).ToList();
                    if ((sortedList != null) && (sortedList.Count > 0))
                    {
                        return sortedList[0].RoomId;
                    }
                }
            }


            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
