/*
 * Serves brand and exhibitor lookups for a market and keeps live subscriptions so that callers
 * learn about later brand changes. Reads return snapshot lists. The first read for a market, or
 * for a market and exhibitor pair, also registers an update subscription and stores it in a keyed
 * dictionary, so repeated reads do not subscribe twice. Subscription callbacks pass changes on to
 * two events, and Reset disposes all stored subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using PriroNia.DataStorage.Interfaces;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Events;
using EvsaVia.OblaDor.Realm;
using PriroNia.DataStorage.Models;
using Realms;

namespace PriroNia.DataStorage.Services
{
    public class BrandService : BaseDataService, IBrandService
    {
        public event DataUpdatedExEventHandler<Brand> BrandsForMarketUpdated;
        public event DataUpdatedExEventHandler<Brand> BrandsForMarketAndExhibitorUpdated;

        /// <summary>
        /// Subscriptions keyed by market id, filled by GetBrands.
        /// </summary>
        private readonly DisposableDictionary<int> activeBrandSubscriptionsByMarketId;
        /// <summary>
        /// Subscriptions keyed by the marketId_exhibitor string from GetMarketExhibitorKey, filled
        /// by GetBrandsForMarketAndExhibitor.
        /// </summary>
        private readonly DisposableDictionary<string> activeBrandSubscriptionsByMarketIdAndExhibitor;


        public BrandService(IDataService dataService, IDataSource dataSource, IDataSubscriptionProvider dataSubscriptionProvider, IServiceResolver serviceResolver) : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
            activeBrandSubscriptionsByMarketId = new DisposableDictionary<int>();
            activeBrandSubscriptionsByMarketIdAndExhibitor = new DisposableDictionary<string>();
        }

        public IList<Brand> GetBrands(int marketId)
        {
            IQueryable<Brand> brands = dataSource.All<Brand>().Where(b => b.MarketId == marketId).OrderBy(b => b.Name);
            object[] parameters = { marketId };

            // Only the first call for a market subscribes, passing the market id as the parameter.
            // Its callback raises BrandsForMarketUpdated.
            if (!activeBrandSubscriptionsByMarketId.ContainsKey(marketId))
            {
                var subscription = dataSubscriptionProvider.SubscribeForUpdates(brands, callback: (DataUpdatedExEventArgs<Brand> e) =>
                {
                    UpdateBrandsForMarket(e);
                }, parameters);

                activeBrandSubscriptionsByMarketId.Add(marketId, subscription);
            }

            // ToList copies the current results, so the returned list does not follow later
            // changes; the events report those.
            return brands.ToList();
        }

        public Brand GetExibitorBrand(int marketId, string exhibitorCoreBrandId)
        {
            // Null when no exhibitor matches both the market and the core brand id, and the caller
            // then gets null.
            var es = dataSource.All<ExhibitorInfo>().FirstOrDefault(x => x.MarketId == marketId && x.ExhibitorCoreBrandId == exhibitorCoreBrandId);
            return es?.MainBrand;
        }

        public IList<Brand> GetBrandsForMarketAndExhibitor(int marketId, string exhibitorCoreBrandId)
        {
            var filteredBrands = new List<Brand>();
            string key = GetMarketExhibitorKey(marketId, exhibitorCoreBrandId);
            IQueryable<Brand> brandsByMarketQueryable = dataSource.All<Brand>().Where(x => x.MarketId == marketId);
            object[] parameters = { marketId, exhibitorCoreBrandId };

            // The exhibitor match runs in memory over every brand of the market and skips brands
            // with no ShownBy.
            foreach (Brand b in brandsByMarketQueryable)
            {
                if ((b.ShownBy != null) && (b.ShownBy.ExhibitorCoreBrandId == exhibitorCoreBrandId))
                {
                    filteredBrands.Add(b);
                }
            }

            // The subscription watches all brands of the market, not only this exhibitor's; the
            // callback narrows the changed items later.
            if (!activeBrandSubscriptionsByMarketIdAndExhibitor.ContainsKey(key))
            {
                var subscription = dataSubscriptionProvider.SubscribeForUpdates(brandsByMarketQueryable, callback: (DataUpdatedExEventArgs<Brand> e) =>
                {
                    UpdateBrandsForMarketAndExhibitor(exhibitorCoreBrandId, e, parameters);
                }, parameters);

                activeBrandSubscriptionsByMarketIdAndExhibitor.Add(key, subscription);
            }

            return filteredBrands;
        }

        public ExhibitorInfo GetExhibitorInfoByFloorMapId(string floorMapId, int marketId)
        {
            QueryArgument[] parameters = { marketId, floorMapId };

            // $0 and $1 are bound to marketId and floorMapId in that order. The first matching
            // exhibitor is returned, or null if none matches.
            return dataSource.All<ExhibitorInfo>().Filter("marketId == $0 AND showrooms.floorMapId == $1", parameters).FirstOrDefault();
        }

        private void UpdateBrandsForMarket(DataUpdatedExEventArgs<Brand> e)
        {
            // Notifications without a change set are dropped.
            if (e.Changes != null)
            {
                BrandsForMarketUpdated?.Invoke(this, e);
            }
        }

        private void UpdateBrandsForMarketAndExhibitor(string exhibitorCoreBrandId, DataUpdatedExEventArgs<Brand> e, object[] parameters)
        {
            if (e.Changes != null)
            {
                var updatedBrandsForMarket = new List<Brand>();
                // Only updated brands shown by this exhibitor are forwarded, together with the
                // original change set and the market and exhibitor parameters. The event can
                // therefore fire with an empty list.
                foreach (Brand brand in e.UpdatedItems)
                {
                    if ((brand.ShownBy != null) && (brand.ShownBy.ExhibitorCoreBrandId == exhibitorCoreBrandId))
                    {
                        updatedBrandsForMarket.Add(brand);
                    }
                }

                BrandsForMarketAndExhibitorUpdated?.Invoke(this, new DataUpdatedExEventArgs<Brand>(updatedBrandsForMarket, e.Changes, parameters));
            }
        }

        /// <summary>
        /// For market 12 and exhibitor id abc, the key is 12_abc.
        /// </summary>
        private string GetMarketExhibitorKey(int marketId, string exhibitorCoreBrandId) => $"{marketId}_{exhibitorCoreBrandId}";

        public void Reset()
        {
            // With the dictionaries emptied, the ContainsKey checks let the next reads subscribe
            // again.
            activeBrandSubscriptionsByMarketId.DisposeAndRemoveAll();
            activeBrandSubscriptionsByMarketIdAndExhibitor.DisposeAndRemoveAll();
        }
    }
}
