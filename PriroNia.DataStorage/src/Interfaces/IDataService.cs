using System.Threading;
using System.Threading.Tasks;
using PriroNia.DataStorage.Events;
using PriroNia.Common.Helpers;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// A DataService is a higher level handler for various data sources, and at
    /// a minimum, a main user data source and a background data source. The main user
    /// data source should only ever be used from the main UI thread.
    /// </summary>
    public interface IDataService
    {
        /// <summary>
        /// Gets the background data source.
        /// </summary>
        /// <returns>The background data source.</returns>
        IDataSource GetBackgroundDataSource();

        /// <summary>
        /// Occurs when background service created.
        /// </summary>
        event BackgroundServiceCreatedEventHandler BackgroundServiceCreated;

        /// <summary>
        /// Initialize the service with potentially expensive tasks (e.g. creating subscriptions).
        /// </summary>
        /// <returns>The initialize.</returns>
        Task Initialize();

        /// <summary>
        /// Pause the service, so it will stop responding to changes.
        /// </summary>
        void Pause();

        /// <summary>
        /// Resume the service, so it will start responding to changes.
        /// </summary>
        void Resume();

        /// <summary>
        /// Login the specified identityServerToken, userId and cancellationToken.
        /// </summary>
        /// <returns>The login.</returns>
        /// <param name="identityServerToken">Identity server token.</param>
        /// <param name="userId">User identifier.</param>
        /// <param name="useOnlineAuthWorkflow">Using the online authentication workflow.</param>
        /// <param name="autoLoggedIn">Attempt auto login with existing data on device.</param>
        /// <param name="cancellationToken">Cancellation token, e.g. for the download of the full user data.</param>
        Task LoginAsync(string identityServerToken,
                        string userId,
                        bool useOnlineAuthWorkflow,
                        bool autoLoggedIn,
                        CancellationToken? cancellationToken);

        /// <summary>
        /// Closes the user data source & resets service
        /// </summary>
        /// <returns>a Task</returns>
        Task LogoutAsync();

        /// <summary>
        /// Determines if the user currently is logged in
        /// </summary>
        /// <returns><c>true</c>, if the user is currently logged in, <c>false</c> otherwise.</returns>
        bool IsLoggedIn();

        /// <summary>
        /// Determines whether this User is signed in as a Guest.
        /// </summary>
        /// <returns><c>true</c> if user is signed in as Guest; otherwise, <c>false</c>.</returns>
        bool IsUserSignedInAsGuest();

        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <returns>The user id.</returns>
        string GetUserId();

        /// <summary>
        /// Gets the buyer market service.
        /// </summary>
        /// <returns>The buyer market service.</returns>
        IBuyerMarketService GetBuyerMarketService();

        /// <summary>
        /// Gets the marketplan service.
        /// </summary>
        /// <returns>The marketplan service.</returns>
        IMarketPlanService GetMarketPlanService();

        /// <summary>
        /// Gets the brand service.
        /// </summary>
        /// <returns>The brand service.</returns>
        IBrandService GetBrandService();

        /// <summary>
        /// Gets the showroom service
        /// </summary>
        /// <param name="forBackgroundThread">If set to <c>true</c> for background thread.</param>
        /// <returns>The showroom service.</returns>
        IShowroomService GetShowroomService(bool forBackgroundThread = false);

        /// <summary>
        /// Gets the location service.
        /// </summary>
        /// <returns>The location service.</returns>
        ILocationService GetLocationService();

        /// <summary>
        /// Gets the filtering service.
        /// </summary>
        /// <returns>The filtering service.</returns>
        IFilteringService GetFilteringService();

        /// <summary>
        /// Gets the channel service.
        /// </summary>
        /// <returns>The channel service.</returns>
        IChannelService GetChannelService();

        /// <summary>
        /// Gets the visited brand service.
        /// </summary>
        /// <returns>The visited brand service.</returns>
        IVisitedBrandService GetVisitedBrandService();

        /// <summary>
        /// Gets the app configuration service.
        /// </summary>
        /// <returns>The app configuration service.</returns>
        IAppConfigurationService GetAppConfigurationService();

        /// <summary>
        /// Simulates the client reset.
        /// </summary>
        void SimulateClientReset();

        /// <summary>
        /// Refreshes the markets.
        /// </summary>
        /// <returns>The markets.</returns>
        Task RefreshMarketsAsync();

        /// <summary>
        /// Checks the market synchroization state.
        /// </summary>
        /// <returns><c>true</c>, if market is synchronized, <c>false</c> otherwise.</returns>
        /// <param name="marketId">Market identifier.</param>
        bool IsMarketDataSynchronizedOnMainThread(int marketId);

        /// <summary>
        /// Synchronizes the market data asynchronously on the main thread.
        /// </summary>
        /// <returns>The market data on main thread async.</returns>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="useOnlineSynchronizationWorkflow">Use online synchronization workflow.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task SynchronizeMarketDataOnMainThreadAsync(int marketId, bool useOnlineSynchronizationWorkflow, CancellationToken cancellationToken);

		/// <summary>
		/// Async event for a client reset. The bool payload's meaning is defined by whoever raises
		/// it, and handlers are awaited.
		/// </summary>
		event AsyncEventHandler<bool> ClientResetInitiatedAsync;
	}
}
