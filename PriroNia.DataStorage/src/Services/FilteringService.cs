/*
 * Reads one filter group at a time from a market's ExhibitorFilters row and keeps a live
 * subscription per market so listeners learn of later filter changes. Every getter goes through
 * GetFilters, which subscribes on the first request for a market and stores that subscription by
 * market id. FiltersForMarketUpdated forwards callbacks that carry a change set, and Reset
 * disposes all stored subscriptions.
 */
using System.Linq;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Events;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Category;
using PriroNia.DataStorage.Models;

namespace PriroNia.DataStorage.Services
{
    public class FilteringService : BaseDataService, IFilteringService
    {
        public event DataUpdatedExEventHandler<ExhibitorFilters> FiltersForMarketUpdated;

        /// <summary>
        /// One subscription per market id, filled by GetFilters.
        /// </summary>
        private readonly DisposableDictionary<int> activeFilterSubscriptionsByMarketId;

        public FilteringService(IDataService dataService, IDataSource dataSource, IDataSubscriptionProvider dataSubscriptionProvider, IServiceResolver serviceResolver) : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
            activeFilterSubscriptionsByMarketId = new DisposableDictionary<int>();
        }

        public FilterInfo GetStyles(int marketId)
        {
            IQueryable<ExhibitorFilters> filtersQueryable = GetFilters(marketId);

            var info = new FilterInfo();
            // If the market has no filters row, FirstOrDefault gives null and the ?. operator
            // returns null instead of throwing.
            var styles = filtersQueryable.FirstOrDefault()?.Styles;

            return styles;
        }

        public FilterInfo GetProductAttributes(int marketId)
        {
            IQueryable<ExhibitorFilters> filtersQueryable = GetFilters(marketId);

            var info = new FilterInfo();
            var productAttr = filtersQueryable.FirstOrDefault()?.SpecialProductServiceOfferings;
            return productAttr;
        }

        public FilterInfo GetPricePoint(int marketId)
        {
            IQueryable<ExhibitorFilters> filtersQueryable = GetFilters(marketId);

            var info = new FilterInfo();
            var pricePoints = filtersQueryable.FirstOrDefault()?.PricePoints;

            return pricePoints;
        }

        public FilterInfo GetShowroomDetails(int marketId)
        {
            IQueryable<ExhibitorFilters> filtersQueryable = GetFilters(marketId);

            var info = new FilterInfo();
            var showroomDetails = filtersQueryable.FirstOrDefault()?.ExhibitorBuyingPreferences;

            return showroomDetails;
        }

        private void UpdateFiltersForMarket(DataUpdatedExEventArgs<ExhibitorFilters> e)
        {
            // Callbacks without a change set are not forwarded.
            if (e.Changes != null)
            {
                FiltersForMarketUpdated?.Invoke(this, e);
            }
        }

        private IQueryable<ExhibitorFilters> GetFilters(int marketId)
        {
            IQueryable<ExhibitorFilters> filtersQueryable = dataSource.All<ExhibitorFilters>().Where(x => x.MarketId == marketId);
            object[] parameters = { marketId };

            // Only the first request for a market subscribes, so later getters for that market
            // reuse the same subscription. The market id travels as the callback parameter.
            if (!activeFilterSubscriptionsByMarketId.ContainsKey(marketId))
            {
                var subscription = dataSubscriptionProvider.SubscribeForUpdates(filtersQueryable,
                    callback: (DataUpdatedExEventArgs<ExhibitorFilters> e) =>
                    {
                        UpdateFiltersForMarket(e);
                    }, parameters);

                activeFilterSubscriptionsByMarketId.Add(marketId, subscription);
            }

            // The query is returned unevaluated. Each getter runs it with FirstOrDefault and takes
            // the first row if several match.
            return filtersQueryable;
        }

        public void Reset()
        {
            // Once the subscriptions are removed, the next getter call for a market subscribes
            // again.
            activeFilterSubscriptionsByMarketId.DisposeAndRemoveAll();
        }
    }
}
