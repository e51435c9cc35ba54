/*
 * Builds BuyerMarket lists that pair markets with one buyer's registrations, both for markets
 * running now and for finished markets the buyer registered for. Each list comes from two queries,
 * markets by cycle dates and registrations by buyer id, which GetBuyerMarkets joins by event code.
 * The first build of each kind also subscribes to both of its queries. After that, any change
 * raises an event: active markets send a rebuilt list, while past markets send only the buyer id.
 * The four subscriptions stay in fields until Reset disposes and clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;

namespace PriroNia.DataStorage.Services
{
    public class BuyerMarketService : BaseDataService, IBuyerMarketService
    {
        public event DataListUpdatedEventHandler<BuyerMarket> ActiveBuyerMarketsUpdated;
        public event DataUpdatedEventHandler<string> BuyerPastMarketRegistrationsUpdated;

        /// <summary>
        /// Active-market subscriptions, created once by BuildBuyerMarkets and kept until Reset.
        /// </summary>
        private IDataSubscription<Market> activeMarketsSubscription;
        private IDataSubscription<UserRegistration> userRegistrationsSubscription;

        /// <summary>
        /// Past-market subscriptions, created once by GetPastMarketsWithRegistration and kept until
        /// Reset.
        /// </summary>
        private IDataSubscription<Market> pastMarketsSubscription;
        private IDataSubscription<UserRegistration> pastMarketuserRegistrationsSubscription;

        public BuyerMarketService(IDataService dataService, IDataSource dataSource, IDataSubscriptionProvider dataSubscriptionProvider, IServiceResolver serviceResolver)
            :base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
        }

        public IList<BuyerMarket> GetActiveMarkets(string buyerId)
        {
            return BuildBuyerMarkets(buyerId, TimeSpan.Zero);
        }

        /// <summary>
        /// True when at least one market whose cycle overlaps now, widened by the tolerance on both
        /// sides, has IsUserRegistered set.
        /// </summary>
        public bool ActiveMarketExists(string buyerId, TimeSpan tolerance)
        {
            return BuildBuyerMarkets(buyerId, tolerance).Any(m => m.IsUserRegistered);
        }

        public List<BuyerMarket> GetPastMarketsWithRegistration(string buyerId)
        {
            if (string.IsNullOrEmpty(buyerId))
            {
                return new List<BuyerMarket>();
            }

            // Finished markets are those whose cycle ended before the current UTC time. Only
            // registrations with Activity true are joined.
            IQueryable<Market> previousEventsQueryable = dataSource.All<Market>().Where(m => m.CycleToDate < DateTimeOffset.UtcNow);
            IQueryable<UserRegistration> registrationsQueryable = dataSource.All<UserRegistration>().Where(ur => ur.BuyerId == buyerId && ur.Activity == true);

            List<BuyerMarket> previousEvents = GetBuyerMarkets(previousEventsQueryable, registrationsQueryable);

            // Subscriptions are made only while the fields are null. Their callbacks therefore
            // keep the buyerId of the call that created them until Reset.
            if (pastMarketsSubscription == null)
            {
                pastMarketsSubscription = dataSubscriptionProvider.SubscribeForUpdates(previousEventsQueryable, (DataUpdatedExEventArgs<Market> args) =>
                {
                    NotifyPastMarketsWithRegistrationUpdated(buyerId);
                });
            }

            if (pastMarketuserRegistrationsSubscription == null && registrationsQueryable != null)
            {
                pastMarketuserRegistrationsSubscription = dataSubscriptionProvider.SubscribeForUpdates(registrationsQueryable, (DataUpdatedExEventArgs<UserRegistration> args) =>
                {
                    NotifyPastMarketsWithRegistrationUpdated(buyerId);
                });
            }

            // Unregistered markets are dropped, and the rest are sorted with the newest FromDate
            // first.
            return previousEvents
                .Where(m => m.IsUserRegistered)
                .OrderByDescending(x => x.Market.FromDate)
                .ToList();
        }

        private List<BuyerMarket> BuildBuyerMarkets(string buyerId, TimeSpan tolerance)
        {
            try
            {
                DateTimeOffset currentTime = DateTimeOffset.UtcNow;

                // there can be timing mismatch between device and server clock, so
                // sometimes it is necessary to introduce certain tolerance.
                DateTimeOffset aBitEarlierThanNow = currentTime.Subtract(tolerance);
                // With a 5 minute tolerance, a market whose cycle starts 3 minutes from now, or
                // ended 2 minutes ago, still counts as active.
                DateTimeOffset aBitAfterNow = currentTime.Add(tolerance);

                IQueryable<Market> activemarketsQueryable = dataSource.All<Market>()
                    .Where(m => m.CycleFromDate <= aBitAfterNow && m.CycleToDate >= aBitEarlierThanNow)
                    .OrderBy(m => m.FromDate);

                IQueryable<UserRegistration> registrationsQueryable = null;

                registrationsQueryable = dataSource.All<UserRegistration>().Where(ur => ur.BuyerId == buyerId);

                List<BuyerMarket> buyerMarkets = GetBuyerMarkets(activemarketsQueryable, registrationsQueryable);

                if (activeMarketsSubscription == null)
                {
                    activeMarketsSubscription = dataSubscriptionProvider.SubscribeForUpdates(activemarketsQueryable, (DataUpdatedExEventArgs<Market> args) =>
                    {
                        NotifyActiveBuyerMarketsUpdated(buyerId);
                    });
                }

                if (userRegistrationsSubscription == null && registrationsQueryable != null)
                {
                    userRegistrationsSubscription = dataSubscriptionProvider.SubscribeForUpdates(registrationsQueryable, (DataUpdatedExEventArgs<UserRegistration> args) =>
                    {
                        NotifyActiveBuyerMarketsUpdated(buyerId);
                    });
                }

                return buyerMarkets;
            }
            catch (Exception)
            {
                // Any exception in the queries, the join or subscribing gives an empty list.
                // Subscriptions made before the failure stay in their fields.
                return new List<BuyerMarket>();
            }
        }

        private void NotifyPastMarketsWithRegistrationUpdated(string buyerId)
        {
            // Listeners get only the buyer id and must query the past markets again themselves.
            if (BuyerPastMarketRegistrationsUpdated != null)
            {
                BuyerPastMarketRegistrationsUpdated(this, new DataUpdatedEventArgs<string>(buyerId));
            }
        }

        private void NotifyActiveBuyerMarketsUpdated(string buyerId)
        {
            // The active list is rebuilt, with zero tolerance, only when someone listens. The
            // subscription fields are already set, so no new subscriptions are made here.
            if (ActiveBuyerMarketsUpdated != null)
            {
                List<BuyerMarket> updatedMarkets = BuildBuyerMarkets(buyerId, TimeSpan.Zero);
                ActiveBuyerMarketsUpdated(this, new DataListUpdatedEventArgs<BuyerMarket>(updatedMarkets));
            }
        }

        private List<BuyerMarket> GetBuyerMarkets(IEnumerable<Market> activemarketsQueryable, IEnumerable<UserRegistration> userRegistrationsQueryable)
        {
            List<BuyerMarket> buyerMarkets = new List<BuyerMarket>();

            // Each market gets one entry. The registrations are enumerated again for every market,
            // and the first one with the same EventCode is attached; markets without a match keep
            // no registration.
            foreach (Market market in activemarketsQueryable)
            {
                BuyerMarket buyerMarket = new BuyerMarket(market);
                buyerMarkets.Add(buyerMarket);

                if (userRegistrationsQueryable != null)
                {
                    foreach (UserRegistration registered in userRegistrationsQueryable)
                    {
                        if (registered.EventCode == market.EventCode)
                        {
                            buyerMarket.UserRegistration = registered;
                            break;
                        }
                    }
                }
            }

            return buyerMarkets;
        }

        public void Reset()
        {
            // Nulling the fields after Dispose lets the next reads create fresh subscriptions for
            // the buyer given then.
            activeMarketsSubscription?.Dispose();
            userRegistrationsSubscription?.Dispose();
            pastMarketsSubscription?.Dispose();
            pastMarketuserRegistrationsSubscription?.Dispose();

            activeMarketsSubscription = null;
            userRegistrationsSubscription = null;
            pastMarketsSubscription = null;
            pastMarketuserRegistrationsSubscription = null;
        }
    }
}
