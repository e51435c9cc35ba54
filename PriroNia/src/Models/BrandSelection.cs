/*
 * Groups a brand with the buyer market it was chosen in, plus an optional visited-brand record and
 * a market plan status helper. The parameterless constructor leaves brand and market null; only
 * the two-argument constructor sets them.
 */
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Helpers;
using PriroNia.DataStorage.Models;

namespace PriroNia.Models
{
    public class BrandSelection
    {
        public BrandSelection(Brand brand, BuyerMarket buyerMarket)
        {
            Brand = brand;
            BuyerMarket = buyerMarket;
        }

        public BrandSelection()
        {
            Brand = null;
            BuyerMarket = null;
        }
        public Brand Brand { get; set; }
        public VisitedBrand VisitedBrand { get; set; }
        public BuyerMarket BuyerMarket { get; set; }

        public MarketPlanStatusHelper MarketPlanStatusHelper { get; set; }

    }
}
