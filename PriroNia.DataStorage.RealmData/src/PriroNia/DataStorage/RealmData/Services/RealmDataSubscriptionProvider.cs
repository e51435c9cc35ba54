/*
 * Factory that creates a RealmDataSubscription for a query. It supplies the logging and profiling
 * services it was built with, so callers pass only the query, callback and optional parameters.
 */
using EvsaVia.OblaDor.Shared.Realm.Category;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.RealmData.Models;
using Realms;
using System.Linq;

namespace PriroNia.DataStorage.RealmData.Services
{
    public class RealmDataSubscriptionProvider : IDataSubscriptionProvider
    {
        private readonly IExternalLoggingService externalLoggingService;
        private readonly ITimeProfilerService timeProfilerService;

        public RealmDataSubscriptionProvider(
            IExternalLoggingService externalLoggingService,
            ITimeProfilerService timeProfilerService)
        {
            this.externalLoggingService = externalLoggingService;
            this.timeProfilerService = timeProfilerService;
        }

        /// <summary>
        /// The returned subscription registers with Realm as soon as it is constructed, and the
        /// caller must dispose it to stop notifications. A null query or callback throws from its
        /// constructor.
        /// </summary>
        public IDataSubscription<T> SubscribeForUpdates<T>(IQueryable<T> results, DataSourceUpdateNotification<T> callback, object[] parameters = null)  where T : IRealmObject
        {
            return new RealmDataSubscription<T>(results, callback, externalLoggingService, parameters, timeProfilerService);
        }
    }
}
