/*
 * Looks up the Channel associated with a market by its integer identifier.
 */
using EvsaVia.OblaDor.Shared.Realm.Category;

namespace PriroNia.DataStorage.Interfaces
{
    public interface IChannelService
    {
        Channel GetMarketChannel(int marketId);
    }
}
