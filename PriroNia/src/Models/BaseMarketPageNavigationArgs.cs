/*
 * Navigation data that carries a buyer market and a brand to a page; Flags defaults to an empty
 * array, not null.
 */
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;

namespace PriroNia.Models
{
    public class BaseMarketPageNavigationArgs : IMarketNavigationArgs
    {
        public BuyerMarket BuyerMarket { get; set; }
        public Brand Brand { get; set; }
        public string[] Flags { get; set; } = new string[] { };
    }
}
