using System;
using System.Linq;
using Realms;
using PriroNia.DataStorage.Events;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// The Subscription provider is used to create subscriptions on a specific realm object type. It is intended
    /// to only be called from a Data Source object.
    /// </summary>
    public interface IDataSubscriptionProvider
    {
        /// <summary>
        /// Subscribes for updates and returns the subscription object (an IDisposable instance).
        /// </summary>
        /// <param name="results">Result, e.g. having been created by a call to All<T>() on a Data Source.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="parameters">Parameters.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        IDataSubscription<T> SubscribeForUpdates<T>(IQueryable<T> results,
                                                    DataSourceUpdateNotification<T> callback,
                                                    params object[] parameters) where T : IRealmObject;
    }
}
