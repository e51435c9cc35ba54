/*
 * Bundles a buyer market with an optional showroom, a map action and a flag for using a simulated
 * location.
 */
using EvsaVia.OblaDor.Realm;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;

namespace PriroNia.Models
{
    public class MapRequest : IMarketNavigationArgs
    {
        public BuyerMarket BuyerMarket { get; set; }
        public Showroom Showroom { get; set; }
        public MapRequestAction Action { get; set; }
        public bool UseSimulatedLocation { get ; set ; }

        /// <summary>
        /// Only the market is required. By default there is no showroom, the action is ShowLocation
        /// and location simulation is off.
        /// </summary>
        public MapRequest(BuyerMarket market, Showroom showroom = null, MapRequestAction action = MapRequestAction.ShowLocation, bool simulateLocation = false)
        {
            Action = action;
            BuyerMarket = market;
            Showroom = showroom;
            UseSimulatedLocation = simulateLocation;
        }
    }
}
