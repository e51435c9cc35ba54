using System;
using System.Linq;
using Realms;
using System.Threading.Tasks;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// A Realm-backed store. An instance is bound to one thread, as flagged by
    /// IsForBackgroundThread. Dispose it when done.
    /// </summary>
    public interface IDataSource : IDisposable
    {

        /// <summary>
        /// Updates the sync subscriptions.
        /// </summary>
        /// <returns>The sync subscriptions.</returns>
        /// <param name="userId">User identifier.</param>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="deviceId">Device identifier.</param>
        /// <param name="useOnlineSynchronizationWorkflow">Use online synchronization workflow.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<bool> UpdateSyncSubscriptionsAsync(string userId, int marketId, string deviceId, bool useOnlineSynchronizationWorkflow, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Get a queryable for the specified Realm Object type T.
        /// </summary>
        /// <exception cref="InvalidOperationException">If the Realm or Realm Object are not valid.</exception>
        /// <typeparam name="T">the type of the Realm object (must derive from RealmObject).</typeparam>
        /// <returns>The all.</returns>
        IQueryable<T> All<T>() where T : IRealmObject;

        /// <summary>
        /// Adds an item of type T to the database on disk.
        /// Calls Refresh() once the item has been added.
        /// </summary>
        /// <param name="obj">The realm object to add of derived type T..</param>
        /// <param name="update">A boolean that must be false if update isn't needed and true otherwise (optional).</param>
        /// <typeparam name="T">The type parameter.</typeparam>
        T Add<T>(T obj, bool update = false) where T : IRealmObject;

        /// <summary>
        /// Removes an item of type T from the database on disk.
        /// Calls Refresh() once the item has been deleted.
        /// </summary>
        /// <exception cref="Realms.Exceptions.InvalidObjectStateException">If the RealmObject has been deleted, allocated outside a realm or already within the current write transaction.</exception>
        /// <exception cref="InvalidOperationException">If the Realm is null or the Realm is already in a write transaction.</exception>
        /// <param name="obj">The realm object to delete of derived type T. </param>
        /// <param name="update">True if update immediately (optional) or false otherwise.</param>
        /// <typeparam name="T">The type parameter.</typeparam>
        void Remove<T>(T obj, bool update = false) where T : IRealmObject;

        /// <summary>
        /// Begins a Realm write transaction.
        /// </summary>
        /// <returns>The transaction.</returns>
        IDataSourceTransaction BeginWrite();

        /// <summary>
        /// Stop the data source (e.g. for pausing background operation).
        /// </summary>
        void Stop();

        /// <summary>
        /// Start the data source (i.e. resumption).
        /// </summary>
        void Start();

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:PriroNia.DataStorage.Interfaces.IDataSource"/> is for background thread.
        /// </summary>
        /// <value><c>true</c> if is for background thread; otherwise, <c>false</c>.</value>
        bool IsForBackgroundThread { get; set; }

        /// <summary>
        /// Gets the config.
        /// </summary>
        /// <returns>The config.</returns>
        RealmConfigurationBase GetConfig();
    }
}
