/*
 * Navigation arguments naming the buyer market and the page type navigated from.
 */
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;

namespace PriroNia.Models
{
    public class MarketPlanNavigation : IMarketNavigationArgs
    {
        public NavigationPageType NavigatedFrom { get; set; }
        public BuyerMarket BuyerMarket { get; set; }
    }
}
