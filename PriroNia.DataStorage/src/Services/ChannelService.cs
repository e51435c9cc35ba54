/*
 * Looks up the channel for a market id, querying the data source afresh on each call with no
 * caching or subscription.
 */
using System.Linq;
using PriroNia.DataStorage.Interfaces;
using EvsaVia.OblaDor.Shared.Realm.Category;

namespace PriroNia.DataStorage.Services
{
    public class ChannelService : BaseDataService, IChannelService
    {
        public ChannelService(IDataService dataService, IDataSource dataSource, IDataSubscriptionProvider dataSubscriptionProvider, IServiceResolver serviceResolver) : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
        }

        public Channel GetMarketChannel(int marketId)
        {
            Channel channel = null;

            // If several channels share the market id, the first one returned wins. With none,
            // channel stays null and null is returned.
            Channel currentChannel = dataSource
                .All<Channel>()
                .Where(x => x.MarketId == marketId)
                .FirstOrDefault();
            if (currentChannel != null)
            {
                channel = currentChannel;
            }

            return channel;
        }
    }
}
