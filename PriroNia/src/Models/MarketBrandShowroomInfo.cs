/*
 * Groups a buyer market with a brand and showroom information, all settable.
 */
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Models;

namespace PriroNia.Models
{
    public class MarketBrandShowroomInfo
    {
        public BuyerMarket BuyerMarket { get; set; }
        public Brand Brand { get; set; }
        public ShowroomInfo ShowroomInfo { get; set; }
    }
}
