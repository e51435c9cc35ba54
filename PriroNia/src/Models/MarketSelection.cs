/*
 * Pairs a chosen buyer market with a flag for search mode.
 */
namespace PriroNia.Models
{
    using DataStorage.Models;

    public class MarketSelection
    {
        public BuyerMarket SelectedMarket { get; set; }
        public bool InSearchMode { get; set; }
    }
}
