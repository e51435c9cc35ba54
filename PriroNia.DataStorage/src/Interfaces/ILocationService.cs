/*
 * Resolves a Location either from a market identifier or from a short channel name.
 */
using EvsaVia.OblaDor.Shared.Realm.Location;

namespace PriroNia.DataStorage.Interfaces
{
    public interface ILocationService
    {
        Location GetMarketLocation(int marketId);

        Location GetLocationByShortChannelName(string shortChannelName);
    }
}
