/*
 * Wraps a Realm query's change notifications. The constructor rejects a null query, callback or
 * logging service and registers a handler with the query. Each notification becomes a
 * DataUpdatedExEventArgs holding a list of the current results, the converted change set and the
 * caller's parameters, which is then passed to the callback. Disposing releases the Realm
 * notification token, which ends further callbacks. When a time profiler is supplied, each
 * notification is timed.
 */
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.RealmData.Extensions;
using Realms;
using System;
using System.Linq;

namespace PriroNia.DataStorage.RealmData.Models
{
    public class RealmDataSubscription<T> : IDataSubscription<T> where T : IRealmObject
    {
        /// <summary>
        /// Notification token returned by SubscribeForNotifications; disposing it unregisters the
        /// handler.
        /// </summary>
        private readonly IDisposable subscription;
        private readonly DataSourceUpdateNotification<T> callback;
        private readonly IExternalLoggingService externalLoggingService;
        private readonly object[] parameters;
        private readonly ITimeProfilerService timeProfilerService;

        public RealmDataSubscription(
            IQueryable<T> queryable,
            DataSourceUpdateNotification<T> callback,
            IExternalLoggingService externalLoggingService,
            object[] parameters = null,
            ITimeProfilerService timeProfilerService = null)
        {
            if (queryable == null)
            {
                throw new ArgumentNullException(nameof(queryable));
            }
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            if (externalLoggingService == null)
            {
                throw new ArgumentNullException(nameof(externalLoggingService));
            }
            this.subscription = queryable.SubscribeForNotifications(IQueryable_SubscriptionHandler);
            this.callback = callback;
            this.externalLoggingService = externalLoggingService;
            this.parameters = parameters;
            this.timeProfilerService = timeProfilerService;
        }

        /// <summary>
        /// ToList copies the live collection, so the callback gets a fixed list. Realm sends a
        /// first notification for the initial results with changes set to null, and the converted
        /// change set is then null too.
        /// </summary>
        private void IQueryable_SubscriptionHandler(IRealmCollection<T> updatedValues, ChangeSet changes)
        {
            var startEvent = timeProfilerService?.Start(GetType());
            PublishUpdate(
                new DataUpdatedExEventArgs<T>(
                    updatedValues.ToList(),
                    changes != null ? changes.Convert() : null,
                    parameters));
            timeProfilerService?.Stop(startEvent);
        }

        /// <summary>
        /// Public, so callers can also push their own arguments to the same callback without a
        /// Realm notification.
        /// </summary>
        public void PublishUpdate(DataUpdatedExEventArgs<T> e)
        {
            callback?.Invoke(e);
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
