/*
 * Reads app configuration rows from the data source, either the whole list or the row for one key
 * such as the seller link. Every read queries the source fresh, with nothing cached or subscribed.
 * A missing data source gives an empty list or null instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using PriroNia.DataStorage.Interfaces;
using EvsaVia.OblaDor.Shared.Realm;

namespace PriroNia.DataStorage.Services
{
    public class AppConfigurationService : BaseDataService, IAppConfigurationService
    {
        /// <summary>
        /// Key string compared with AppConfiguration.Key to find the seller link row.
        /// </summary>
        public const string SellerLink = "SellerLink";

        public AppConfigurationService(IDataService dataService, IDataSource dataSource, IDataSubscriptionProvider dataSubscriptionProvider, IServiceResolver serviceResolver) : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
        }

        public IList<AppConfiguration> GetConfigurations()
        {
            if (dataSource == null)
            {
                return new List<AppConfiguration>();
            }

            IQueryable<AppConfiguration> all = dataSource.All<AppConfiguration>();

            return all.ToList();
        }

        public string GetSellerLink() => ValueForKey(SellerLink)?.Value;

        private AppConfiguration ValueForKey(string key)
        {
            if (dataSource == null)
            {
                return null;
            }

            // If several rows share the key, the first one the query returns is used.
            return dataSource.All<AppConfiguration>().Where(x => x.Key == key).FirstOrDefault();
        }
    }
}
