/*
 * Groups a market, a brand and a showroom as one value without behaviour.
 */
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;

namespace PriroNia.DataStorage.Models
{
    public class MarketBrandShowroom
    {
        public Market Market { get; set; }
        public Brand Brand { get; set; }
        public Showroom Showroom { get; set; }
    }
}
