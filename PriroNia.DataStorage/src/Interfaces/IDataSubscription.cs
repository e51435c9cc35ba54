using System;
using Realms;
using PriroNia.DataStorage.Events;

namespace PriroNia.DataStorage.Interfaces
{
    public delegate void DataSourceUpdateNotification<T>(DataUpdatedExEventArgs<T> e) where T : IRealmObject;

    /// <summary>
    /// IDataSubscription represents a particular data subscription.
    /// </summary>
    public interface IDataSubscription<T> : IDisposable where T : IRealmObject
    {
        /// <summary>
        /// Publishs the update to the subscriber.
        /// </summary>
        /// <returns>The update.</returns>
        /// <param name="e">Data update event.</param>
        void PublishUpdate(DataUpdatedExEventArgs<T> e);

    }
}
