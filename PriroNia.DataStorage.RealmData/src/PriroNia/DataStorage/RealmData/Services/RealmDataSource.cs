/*
 * Wraps one Realm instance behind IDataSource. Adds, removes, queries and write transactions go
 * straight to that Realm, while the rest of the class watches its sync session and manages named
 * query subscriptions. The constructor hooks the session's PropertyChanged event. The handler logs
 * an event only when the connection or session state differs from the last values it kept in two
 * nullable fields. UpdateSyncSubscriptionsAsync adds missing market and buyer subscriptions in a
 * single subscription update, then, in the online workflow, waits for them to synchronize. Both
 * the state handler and the subscription update are timed through the profiler.
 */
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using EvsaVia.OblaDor.Shared.Realm.Category;
using EvsaVia.OblaDor.Shared.Realm.Location;
using PriroNia.Common.Extensions;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.RealmData.Exceptions;
using PriroNia.DataStorage.RealmData.Models;
using Realms;
using Realms.Schema;
using Realms.Sync;
using Realms.Sync.ErrorHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PriroNia.DataStorage.RealmData.Services
{
    /// <summary>
    /// Records which thread a data source instance is meant for; it is supplied at construction.
    /// </summary>
    internal enum RealmDataSourceThread { Main, Background }

    internal class RealmDataSource : IDataSource
    {
        private readonly Realm realm;
        private readonly RealmDataSourceThread realmDataSourceThread;
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IUserPreferences userPreferences;
        private readonly ITimeProfilerService timeProfilerService;
        /// <summary>
        /// Last connection and session state seen by the session handler. Both are null until the
        /// first event, so the first event is always logged.
        /// </summary>
        private ConnectionState? realmConnectionState;
        private SessionState? realmSessionState;

        /// <summary>
        /// Subscription name templates, filled through string.Format; for example, marketId 42
        /// gives brands-for-market-42. Find matches on these exact names, so a changed template
        /// leaves subscriptions under the old name in place and adds new ones.
        /// </summary>
        private const string BRANDS_SUBSCRIPTION_NAME = "brands-for-market-{0}";
        private const string CHANNELS_SUBSCRIPTION_NAME = "channels-for-market-{0}";
        private const string EXHIBITORINFOS_SUBSCRIPTION_NAME = "exhibitorinfos-for-market-{0}";
        private const string LOCATIONS_SUBSCRIPTION_NAME = "locations-for-market-{0}";
        private const string MARKETPLANS_SUBSCRIPTION_NAME = "marketplans-for-buyer-{0}-and-market-{1}";
        /// <summary>
        /// Photo naming without a device id. The update removes any subscription still stored under
        /// it before it ensures the device-specific one.
        /// </summary>
        private const string SHOWROOMPHOTOS_SUBSCRIPTION_NAME_OLD = "showroomphotos-for-buyer-{0}-and-market-{1}";
        private const string SHOWROOMPHOTOS_SUBSCRIPTION_NAME = "showroomphotos-for-buyer-{0}-and-market-{1}-and-device-{2}";
        private const string SHOWROOMVISITS_SUBSCRIPTION_NAME = "showroomvisits-for-buyer-{0}-and-market-{1}";
        private const string SHOWROOMSCANS_SUBSCRIPTION_NAME = "showroomscans-for-buyer-{0}-and-market-{1}";
        private const string SHOWROOMNOTES_SUBSCRIPTION_NAME = "showroomnotes-for-buyer-{0}-and-market-{1}";

        public RealmDataSource(
            Realm realm,
            RealmDataSourceThread realmDataSourceThread,
            IExternalLoggingService externalLoggingService,
            IUserPreferences userPreferences,
            ITimeProfilerService timeProfilerService)
        {
            this.realm = realm;
            this.realmDataSourceThread = realmDataSourceThread;
            this.externalLoggingService = externalLoggingService;
            this.userPreferences = userPreferences;
            this.timeProfilerService = timeProfilerService;
            // Session state changes arrive through this event and are not polled; see
            // SyncSession_PropertyChanged.
            realm.SyncSession.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SyncSession_PropertyChanged);
        }

        public RealmConfigurationBase GetConfig()
        {
            return realm.Config;
        }

        /// <summary>
        /// Casts sender to Session, so it expects to be raised by the sync session. Any failure,
        /// including that cast or the logging call, is recorded as a handled exception and not
        /// rethrown into the event source. The profiler stop in finally always runs and receives
        /// the logged dictionary, or null when nothing was logged.
        /// </summary>
        private void SyncSession_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var startEvent = timeProfilerService.Start(typeof(RealmDataSource));
            Dictionary<string, string> eventDic = null;
            try
            {
                bool tracePropertyChange = false;
                var session = (Session)sender;
                // Example: when the connection goes from Connecting to Connected and State is
                // unchanged, only this check sets the flag, and one event is recorded with both
                // current values.
                if (!realmConnectionState.HasValue || session.ConnectionState != realmConnectionState.Value)
                {
                    realmConnectionState = session.ConnectionState;
                    tracePropertyChange = true;
                }
                if (!realmSessionState.HasValue || session.State != realmSessionState.Value)
                {
                    realmSessionState = session.State;
                    tracePropertyChange = true;
                }
                if (tracePropertyChange)
                {
                    eventDic = new Dictionary<string, string>
                    {
                        { "ConnectionState", session.ConnectionState.ToString() },
                        { "State", session.State.ToString() },
                        { "DeviceId", userPreferences.DeviceId }
                    };
                    externalLoggingService.RecordCustomEvent(Common.Constants.ExternalLoggingConstants.RealmSessionPropertyChanged, eventDic);
                }
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);
            }
            finally
            {
                timeProfilerService.Stop(startEvent, eventDic?.ToDebugString());
            }
        }

        /// <summary>
        /// Returns true only when the online workflow is requested and at least one subscription
        /// was added or removed, after the subscription set has synchronized. Otherwise it returns
        /// false without waiting, even when subscriptions changed. Exceptions, including
        /// cancellation during the wait, propagate, while the finally block still logs the result
        /// and the changed names.
        /// </summary>
        public async Task<bool> UpdateSyncSubscriptionsAsync(
            string userId,
            int marketId,
            string deviceId,
            bool useOnlineSynchronizationWorkflow,
            CancellationToken cancellationToken)
        {
            var startEvent = timeProfilerService.Start(typeof(RealmDataSource));
            bool result = false;
            List<string> changedSubscriptionNames = new List<string>();
            try
            {
                // All adds and removes happen inside one Subscriptions.Update callback, so they
                // are applied together as one subscription set change. Realm requires subscription
                // Add and Remove calls to run inside Update.
                realm.Subscriptions.Update(() =>
                {
                    string subscriptionName = string.Format(BRANDS_SUBSCRIPTION_NAME, marketId);
                    if (EnsureMarketSubscriptionExists(realm.All<Brand>().Where(b => b.MarketId == marketId), subscriptionName))
                        changedSubscriptionNames.Add(subscriptionName);
                    subscriptionName = string.Format(CHANNELS_SUBSCRIPTION_NAME, marketId);
                    if (EnsureMarketSubscriptionExists(realm.All<Channel>().Where(c => c.MarketId == marketId), subscriptionName))
                        changedSubscriptionNames.Add(subscriptionName);
                    subscriptionName = string.Format(EXHIBITORINFOS_SUBSCRIPTION_NAME, marketId);
                    if (EnsureMarketSubscriptionExists(realm.All<ExhibitorInfo>().Where(ei => ei.MarketId == marketId), subscriptionName))
                        changedSubscriptionNames.Add(subscriptionName);
                    subscriptionName = string.Format(LOCATIONS_SUBSCRIPTION_NAME, marketId);
                    if (EnsureMarketSubscriptionExists(realm.All<Location>().Where(l => l.MarketId == marketId), subscriptionName))
                        changedSubscriptionNames.Add(subscriptionName);
                    // Buyer-specific subscriptions are only managed when a user id is known. With
                    // a null userId, only the four market-wide ones are ensured and the old photo
                    // name is left alone.
                    if (userId != null)
                    {
                        subscriptionName = string.Format(MARKETPLANS_SUBSCRIPTION_NAME, userId, marketId);
                        if (EnsureMarketSubscriptionExists(realm.All<MarketPlan>().Where(mp => mp.BuyerId == userId && mp.MarketId == marketId), subscriptionName))
                            changedSubscriptionNames.Add(subscriptionName);
                        // A successful removal counts as a change, so cleanup alone triggers the
                        // wait below when the online workflow is on.
                        subscriptionName = string.Format(SHOWROOMPHOTOS_SUBSCRIPTION_NAME_OLD, userId, marketId);
                        if (EnsureMarketSubscriptionDoesNotExist(subscriptionName))
                            changedSubscriptionNames.Add(subscriptionName);
                        subscriptionName = string.Format(SHOWROOMPHOTOS_SUBSCRIPTION_NAME, userId, marketId, deviceId);
                        if (EnsureMarketSubscriptionExists(realm.All<ShowroomPhoto>().Where(sp => sp.BuyerId == userId && sp.MarketId == marketId && sp.DeviceId == deviceId), subscriptionName))
                            changedSubscriptionNames.Add(subscriptionName);
                        subscriptionName = string.Format(SHOWROOMVISITS_SUBSCRIPTION_NAME, userId, marketId);
                        if (EnsureMarketSubscriptionExists(realm.All<ShowroomVisit>().Where(sv => sv.BuyerId == userId && sv.MarketId == marketId), subscriptionName))
                            changedSubscriptionNames.Add(subscriptionName);
                        subscriptionName = string.Format(SHOWROOMSCANS_SUBSCRIPTION_NAME, userId, marketId);
                        if (EnsureMarketSubscriptionExists(realm.All<ShowroomScan>().Where(ss => ss.BuyerId == userId && ss.MarketId == marketId), subscriptionName))
                            changedSubscriptionNames.Add(subscriptionName);
                        subscriptionName = string.Format(SHOWROOMNOTES_SUBSCRIPTION_NAME, userId, marketId);
                        if (EnsureMarketSubscriptionExists(realm.All<ShowroomNote>().Where(sn => sn.BuyerId == userId && sn.MarketId == marketId), subscriptionName))
                            changedSubscriptionNames.Add(subscriptionName);
                    }
                });
                if (useOnlineSynchronizationWorkflow && changedSubscriptionNames.Count > 0)
                {
                    await realm.Subscriptions.WaitForSynchronizationAsync(cancellationToken);
                    result = true;
                }
            }
            finally
            {
                // Runs on both success and failure; if the wait threw, result is still false here.
                timeProfilerService.Stop(startEvent, $"{result} because the following {changedSubscriptionNames.Count} subscriptions where added or removed: {string.Join(", ", changedSubscriptionNames)}");
            }
            return result;
        }

        /// <summary>
        /// Adds the subscription and returns true only when nothing is stored under that name. An
        /// existing one is left as is even if its query differs, because the lookup is by name
        /// alone, so UpdateExisting never gets to replace it.
        /// </summary>
        private bool EnsureMarketSubscriptionExists<T>(IQueryable<T> query, string subscriptionName) where T : IRealmObject
        {
            if (realm.Subscriptions.Find(subscriptionName) == null)
            {
                realm.Subscriptions.Add(query, new SubscriptionOptions { Name = subscriptionName, UpdateExisting = true });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when a subscription was found and Remove reports it removed; a missing
        /// name returns false.
        /// </summary>
        private bool EnsureMarketSubscriptionDoesNotExist(string subscriptionName)
        {
            var subscription = realm.Subscriptions.Find(subscriptionName);
            return subscription != null ? realm.Subscriptions.Remove(subscription) : false;
        }

        private void RemoveMarketSubscription(string subscriptionName)
        {
            realm.Subscriptions.Remove(subscriptionName);
        }

        public T Add<T>(T obj, bool update = false) where T : IRealmObject
        {
            return realm.Add(obj, update);
        }

        public void Remove<T>(T obj, bool update = false) where T : IRealmObject
        {
            realm.Remove(obj);
        }

        public IQueryable<T> All<T>() where T : IRealmObject
        {
            return realm.All<T>();
        }

        /// <summary>
        /// The caller owns the returned transaction. Disposing a Realm transaction without Commit
        /// rolls its writes back.
        /// </summary>
        public IDataSourceTransaction BeginWrite()
        {
            return new RealmTransaction(realm.BeginWrite());
        }

        /// <summary>
        /// Disposes the Realm itself, so this source and results queried from it cannot be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            realm.Dispose();
        }

        /// <summary>
        /// Start and Stop resume and pause this Realm's sync session; the resulting state changes
        /// reach SyncSession_PropertyChanged.
        /// </summary>
        public void Start()
        {
            realm.SyncSession.Start();
        }

        public void Stop()
        {
            realm.SyncSession.Stop();
        }

        public bool IsForBackgroundThread { get; set; }
    }
}
