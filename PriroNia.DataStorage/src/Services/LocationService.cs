/*
 * Looks up a stored Location either by market id or by short channel name ignoring case, returning
 * null when nothing matches.
 */
using System;
using System.Linq;
using EvsaVia.OblaDor.Shared.Realm.Location;
using PriroNia.DataStorage.Interfaces;


namespace PriroNia.DataStorage.Services
{
    public class LocationService : BaseDataService, ILocationService
    {
        public LocationService(IDataService dataService,
            IDataSource dataSource,
            IDataSubscriptionProvider dataSubscriptionProvider,
            IServiceResolver serviceResolver)
            : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
        }

        public Location GetMarketLocation(int marketId)
        {
            Location result = null;
            // When several locations share the market id, the first one the data source yields is
            // returned.
            var dbValue = dataSource.All<Location>().Where(x => x.MarketId == marketId).FirstOrDefault();
            if (dbValue != null)
            {
                result = dbValue;
            }
            return result;
        }

        public Location GetLocationByShortChannelName(string shortChannelName)
        {
            Location result = null;

            // Null, empty or whitespace-only names return null without querying.
            if (string.IsNullOrWhiteSpace(shortChannelName))
            {
                return result;
            }

            // Both sides are lowercased, so a stored "ABC" matches an input of "abc".
            shortChannelName = shortChannelName.ToLower();

            // ToList loads every location into memory first, so this comparison runs in C#, not in
            // the data source's query.
            var dbValue = dataSource.All<Location>().ToList().Where(x =>
            {
                return x.ShortChannelName.ToLower() == shortChannelName;
            }).FirstOrDefault();

            if (dbValue != null)
            {
                result = dbValue;
            }

            return result;
        }
    }
}
