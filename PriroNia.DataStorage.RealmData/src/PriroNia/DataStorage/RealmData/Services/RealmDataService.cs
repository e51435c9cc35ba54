using PriroNia.Common.Exceptions;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Services;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Exceptions;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Services;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Category;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using EvsaVia.OblaDor.Shared.Realm.Location;
using Realms;
using Realms.Logging;
using Realms.Sync;
using Realms.Sync.ErrorHandling;
using Realms.Sync.Exceptions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using PriroNia.Common.Models;
using PriroNia.Common.Constants;
using AppConfiguration = EvsaVia.OblaDor.Shared.Realm.AppConfiguration;
using Location = EvsaVia.OblaDor.Shared.Realm.Location.Location;

namespace PriroNia.DataStorage.RealmData.Services
{
    /// <summary>
    /// Realm implementation of the IDataService which wraps the entire Realm subsystem.
    /// </summary>
    public class RealmDataService : BaseService, IDataService
    {
        private readonly IAppSettings appSettings;
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IDialogService dialogService;
        private readonly IDataSubscriptionProvider dataSubscriptionProvider;
        private readonly ITimeProfilerService timeProfilerService;
        private readonly IUserPreferences userPreferences;
        private readonly IInternetOutageHelper internetOutageHelper;
        private readonly IAppServices appService;
        private readonly IServiceResolver serviceResolver;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly ISecureStorage secureStorage;
        private IBuyerMarketService buyerMarketService;
        private IMarketPlanService marketPlanService;
        private IBrandService brandService;
        private IShowroomService showroomService;
        private ILocationService locationService;
        private IChannelService channelService;
        private IFilteringService filteringService;
        private IVisitedBrandService visitedBrandService;
        private IAppConfigurationService appConfigurationService;
        private const string PUBLIC_REALM_PARTITION_NAME = "Everyone";
        private const string ANONYMOUS_REALM_USER_ID = "Anonymous";
        /// <summary>
        /// This applies to every HTTP request of the app, including login and function calls, after
        /// which the request fails with a timeout.
        /// </summary>
        private const double MONGODB_HTTP_REQUEST_TIMEOUT_MILLISECONDS = 5000;
        private string realmUserId;
        private bool isUserLoggedIn;
        private readonly Realms.Sync.App realmApplication;
        private IDataSource dataSourceForMainThread;
        public event BackgroundServiceCreatedEventHandler BackgroundServiceCreated;
        public event AsyncEventHandler<bool> ClientResetInitiatedAsync;
        private readonly Type[] schemaObjectTypes = new[] { typeof(Market), typeof(ConcurrentMarket), typeof(ConcurrentMarketPeriod),
                typeof(DisplayAttribute), typeof(Channel), typeof(CategoryLevel1), typeof(CategoryLevel2), typeof(CategoryLevel3),
                typeof(Location), typeof(Building), typeof(Floor),
                typeof(Brand), typeof(ExhibitorInfo), typeof(CompanyInformation),
                typeof(Showroom), typeof(ContactInfo),
                typeof(ExhibitorFilters), typeof(FilterInfo),
                typeof(MarketPlan), typeof(ShowroomPhoto), typeof(ShowroomScan), typeof(ShowroomVisit), typeof(ShowroomNote),typeof(AppConfiguration),
                typeof(UserRegistration), typeof(ShowSpecialInfo), typeof(MarketPlanSchedule)
            };
        private const int REALM_EXCEPTION_BAD_CLIENT_FILE_IDENTIFIER_HRESULT = -2146233088;

        public RealmDataService(IAppSettings appSettings, IExternalLoggingService externalLoggingService,
            IDialogService dialogService, IAppServices appService, IServiceResolver serviceResolver,
            IPhotoAlbumService photoAlbumService, ISecureStorage secureStorage, IDataSubscriptionProvider dataSubscriptionProvider,
            ITimeProfilerService timeProfilerService, IUserPreferences userPreferences,
            IInternetOutageHelper internetOutageHelper,
            IConnectivity connectivityService) : base(externalLoggingService)
        {
            this.appSettings = appSettings;
            this.externalLoggingService = externalLoggingService;
            this.dialogService =  dialogService;
            this.appService = appService;
            this.serviceResolver = serviceResolver;
            this.photoAlbumService = photoAlbumService;
            this.secureStorage = secureStorage;
            this.dataSubscriptionProvider = dataSubscriptionProvider;
            this.timeProfilerService = timeProfilerService;
            this.userPreferences = userPreferences;
            this.internetOutageHelper = internetOutageHelper;
            
            // Configure Realm logging
            Logger.LogLevel = LogLevel.Off;

            // Create the Realm application.
            realmApplication = Realms.Sync.App.Create(new Realms.Sync.AppConfiguration(appSettings.DataServiceAppId)
            {
                DefaultRequestTimeout = TimeSpan.FromMilliseconds(MONGODB_HTTP_REQUEST_TIMEOUT_MILLISECONDS)
            });

            // Sync sessions back off after losing the network, so reconnecting when the network
            // returns avoids waiting for the next retry interval.
            connectivityService.NetworkAccessChanged += ConnectivityService_NetworkAccessChanged;
        }

        private void ConnectivityService_NetworkAccessChanged(object sender, Common.Events.NetworkAccessChangedEventArgs e)
        {
            if (e.IsInternetAccessAvailable)
            {
                // Reconnect the sync sessions as soon as network connectivity is available again.
                realmApplication.Sync.Reconnect();
            }
        }

        /// <summary>
        /// Initialize the data service.
        /// </summary>
        public async Task Initialize()
        {
            // This restores the id of the last signed-in user so that preferences and the realm
            // file name match before any sign-in.
            realmUserId = await secureStorage.GetMongoDbUserId();
        }
        
        /// <summary>
	    /// Pauses the synchronization session.
	    /// </summary>
        public void Pause()
        {
            try
            {
                dataSourceForMainThread?.Stop();
            }
            catch (Exception exc)
            {
                RecordHandleException(exc);
            }
        }

        /// <summary>
        /// Resumes the synchronization session.
        /// </summary>
        public void Resume()
        {
            try
            {
                dataSourceForMainThread?.Start();
            }
            catch (Exception exc)
            {
                RecordHandleException(exc);
            }
        }

        /// <summary>
        /// Returns the current user Id, or an empty string if there is none.
        /// </summary>
        public string GetUserId()
        {
            if (realmUserId != null)
            {
                return realmUserId;
            }

            return string.Empty;
        }

        private async Task SetUserIdAsync(string userId)
        {
            if (userId == null)
            {
                // A null id would later fall back to the shared anonymous file, so it is rejected
                // instead.
                throw new ArgumentException("userId parameter was null");
            }

            await secureStorage.SetMongoDbUserId(userId);

            realmUserId = userId;
        }

        /// <summary>
        /// Attempt to login into Realm. Checks if this is an Internet outage of some kind indicating that the problem is not the app itself,
        /// just that the network is unavailable or offline and throws an InternetOutageException if that's the case.
        /// </summary>
        private async Task TryLogin(Credentials credentials)
        {
            try
            {
                await realmApplication.LogInAsync(credentials);
            }
            catch (Exception e)
            {
                // Network failures are turned into dedicated exception types so that callers can
                // tell offline from a rejected login. Any other error is rethrown unchanged.
                if (internetOutageHelper.IsInternetOutage(e))
                {
                    throw new InternetOutageException("Failed to log in to Realm.", e);
                }
                else if (internetOutageHelper.IsInternetTimeout(e))
                {
                    throw new InternetTimeoutException("Failed to log in to Realm.", e);
                }
                throw;
            }
        }

        /// <summary>
        /// Login to Realm.
        /// </summary>
        /// <param name="identityServerToken">Authentication token from IdentityServer.</param>
        /// <param name="userId">The user's Id.</param>
        /// <param name="useOnlineAuthWorkflow">True to use an online authentication workflow, false to use an offline workflow.</param>
        /// <param name="autoLoggedIn">If we're signing in automatically at app start true, otherwise false. Passed to control synchronization workflow.</param>
        /// <param name="cancellationToken">The cancellation token for the task.</param>
        public async Task LoginAsync(string identityServerToken, string userId, bool useOnlineAuthWorkflow,
            bool autoLoggedIn, CancellationToken? cancellationToken)
        {
            try
            {
                // If there's an existing sign-in and the given IdentityServer token differs from the stored one, sign out first.
                if ((realmApplication.CurrentUser != null 
                    && identityServerToken != await secureStorage.GetIdentityServerLoginToken())) 
                {
                    // This call is required to clear the internal user cache - if you don't call this, then the existing user will be
                    // returned rather than logging in via the actual authentication provider.
                    await LogoutAsync();
                }

                // If there is no current user, log them in with the given token.
                // OR
                // If we're logging in a non-guest user from existing guest user, then logout this guest user and login the new user.
                if ((realmApplication.CurrentUser == null && !string.IsNullOrEmpty(identityServerToken) && !string.IsNullOrEmpty(userId))
                    || (IsUserSignedInAsGuest() && !string.IsNullOrEmpty(identityServerToken) && !string.IsNullOrEmpty(userId)))
                {
                    if (IsUserSignedInAsGuest())
                    {
                        // If there is a current guest account, sign out of it first.
                        await LogoutAsync();
                    }

                    await TryLogin(Credentials.JWT(identityServerToken));
                    // The user id is stored only after the login succeeds, so a failed login
                    // leaves the previous id untouched.
                    await SetUserIdAsync(userId);
                }
                // If there is neither a token nor a user ID, log in as anonymous.
                else if (string.IsNullOrEmpty(identityServerToken) && string.IsNullOrEmpty(userId))
                {
                    await TryLogin(Credentials.Anonymous(true));
                    if (realmApplication.CurrentUser?.Id != null)
                    {
                        userId = realmApplication.CurrentUser.Id;
                    }
                }
                // This is set before the realm is opened. If opening fails, the flag stays true
                // unless the outage branch below logs out.
                isUserLoggedIn = true;

                // Remove legacy Realm files.
                CleanupLegacyRealms(userId);

                // If a main-thread source still exists because no logout happened above, this
                // throws DataStorageThreadException.
                await InitializeDataOnMainThreadAsync(useOnlineAuthWorkflow, autoLoggedIn, cancellationToken);
            }
            catch (InternetOutageException)
            {
                // On an auto sign-in at app start, the session is kept through an outage so the
                // user can continue offline. An interactive sign-in is rolled back.
                if (!autoLoggedIn)
                {
                    // This ensures the user is not logged in and hence they will retry login from the login screen next time.
                    await LogoutAsync();
                }
                // Re-throw since it's handled downstream.
                throw;
            }
            catch (Exception exc)
            {
                RecordHandleException(exc);
                throw;
            }
        }

        /// <summary>
        /// Sign out from the BaaS.
        /// </summary>
        public async Task LogoutAsync()
        {
            isUserLoggedIn = false;
            // With no current user, nothing is disposed and the stored id is left as is; only the
            // logged-in flag changes.
            if (realmApplication.CurrentUser != null)
            {
                // Anonymous users are not logged out on the server, so the same guest identity is
                // reused on the next anonymous sign-in, although the local realm is still
                // disposed.
                if (realmApplication.CurrentUser.Provider != Credentials.AuthProvider.Anonymous)
                {
                    await realmApplication.CurrentUser.LogOutAsync();
                }

                // Services are reset and released before the data source they hold is disposed.
                // Location, channel and app configuration services are dropped without Reset.
                DisposeRealms();

                realmUserId = null;
                secureStorage.RemoveMongoDbUserId();
            }
        }

        /// <summary>
        /// Returns true if the user is logged into Realm, and false otherwise.
        /// </summary>
        public bool IsLoggedIn()
        {
            return isUserLoggedIn;
        }

        /// <summary>
        /// Returns true if the user is currently signed in to the instance as a guest (i.e., Anonymous).
        /// </summary>
        public bool IsUserSignedInAsGuest()
        {
            return realmApplication.CurrentUser?.Provider == Credentials.AuthProvider.Anonymous;
        }

        /// <summary>
        /// Gets service for a Realm database containing buyer markets data for the current user.
        /// </summary>
        public IBuyerMarketService GetBuyerMarketService()
        {
            if (buyerMarketService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                buyerMarketService = new BuyerMarketService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver);
            }

            return buyerMarketService;
        }

        /// <summary>
        /// Gets service for a Realm database containing market-plan data for the current user.
        /// </summary>
        public IMarketPlanService GetMarketPlanService()
        {
            if (marketPlanService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                marketPlanService = new MarketPlanService(this, dataSourceForMainThread, externalLoggingService, dataSubscriptionProvider, serviceResolver, photoAlbumService);
            }

            return marketPlanService;
        }

        /// <summary>
        /// Gets service for a Realm database containing brands data for the current user.
        /// </summary>
        public IBrandService GetBrandService()
        {
            if (brandService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                brandService = new BrandService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver);
            }

            return brandService;
        }

        /// <summary>
        /// Gets an instance of a Realm for the background thread.
        /// </summary>
        public IDataSource GetBackgroundDataSource()
        {
            return GetRealmDataSource(RealmDataSourceThread.Background);
        }

        /// <summary>
        /// Gets service for a Realm database containing showroom data for the current user.
        /// </summary>
        public IShowroomService GetShowroomService(bool forBackgroundThread = false)
        {
            // A background request always builds a new service on a new realm instance and never
            // replaces the cached main-thread service.
            if (showroomService == null || forBackgroundThread)
            {                
                var dataSource = GetRealmDataSource(forBackgroundThread ? RealmDataSourceThread.Background : RealmDataSourceThread.Main);

                var showroomExportService = new ShowroomService(this, dataSource, dataSubscriptionProvider, serviceResolver, photoAlbumService,externalLoggingService);
                if (forBackgroundThread)
                {
                    // Listeners are told about each background service here, since this class
                    // keeps no reference to it.
                    BackgroundServiceCreated?.Invoke(this, new BackgroundServiceCreatedEventArgs(showroomExportService));
                    return showroomExportService;
                }
                showroomService = showroomExportService;
            }

            return showroomService;
        }

        /// <summary>
        /// Gets service for a Realm database containing location/building/floor data for the current user.
        /// </summary>
        public ILocationService GetLocationService()
        {
            if (locationService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                locationService = new LocationService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver);
            }

            return locationService;
        }

        /// <summary>
        /// Gets service for a Realm database containing attribute filters data for the current user.
        /// </summary>
        public IFilteringService GetFilteringService()
        {
            if (filteringService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                filteringService = new FilteringService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver);
            }

            return filteringService;
        }

        /// <summary>
        /// Gets service for a Realm database containing channel data for the current user.
        /// </summary>
        public IChannelService GetChannelService()
        {
            if (channelService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                channelService = new ChannelService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver);
            }

            return channelService;
        }

        /// <summary>
        /// Gets service for a Realm database containing visited brand data for the current user.
        /// </summary>
        public IVisitedBrandService GetVisitedBrandService()
        {
            if (visitedBrandService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                visitedBrandService = new VisitedBrandService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver, photoAlbumService);
            }

            return visitedBrandService;
        }

        /// <summary>
        /// Gets service for a Realm database containing app configuration data.
        /// </summary>
        public IAppConfigurationService GetAppConfigurationService()
        {
            if (appConfigurationService == null)
            {
                var dataSourceForMainThread = GetRealmDataSource();
                appConfigurationService = new AppConfigurationService(this, dataSourceForMainThread, dataSubscriptionProvider, serviceResolver);
            }

            return appConfigurationService;
        }

        /// <summary>
        /// Gets an instance of a Realm data source for the given thread.
        /// </summary>
        private IDataSource GetRealmDataSource(RealmDataSourceThread realmDataSourceThread = RealmDataSourceThread.Main)
        {
            // Every service and background source depends on the main-thread realm created during
            // sign-in. Asking earlier, or after LogoutAsync disposed it, throws.
            if (dataSourceForMainThread == null)
            {
                throw new DataStorageThreadException("InitializeDataOnMainThreadAsync must be invoked before any services can be instantiated.");
            }

            // Realm instances are confined to the thread that opened them. The cached main-thread
            // source is returned only on the main thread, and background callers get a fresh
            // instance each call.
            if (MainThread.IsMainThread)
            {
                if (realmDataSourceThread == RealmDataSourceThread.Background)
                {
                    throw new DataStorageThreadException("Client code specified a Realm for the background thread, but found the code running on Main thread.");
                }

                return dataSourceForMainThread;
            }
            else
            {
                if (realmDataSourceThread == RealmDataSourceThread.Main)
                {
                    throw new DataStorageThreadException("Client code specified a Realm for the main thread, but found the code running on a background thread.");
                }

                // A new instance is opened per call and is not cached. Disposing it is left to
                // whoever receives it.
                var dataSource = CreateRealmDataSource(realmDataSourceThread);
                dataSource.IsForBackgroundThread = true;

                return dataSource;
            }
        }

        private FlexibleSyncConfiguration GetRealmConfiguration()
        {
            if (realmApplication.CurrentUser == null)
            {
                throw new ArgumentNullException(nameof(realmApplication.CurrentUser));
            }

            // Once the main-thread realm exists, background instances must open the same file with
            // the same schema and handlers, so its configuration is reused instead of building a
            // new one.
            if (dataSourceForMainThread == null)
            {
                // The file name depends on realmUserId, so SetUserIdAsync must run before this
                // during sign-in. Otherwise a signed-in user would open the "flex-Anonymous" file.
                var realmConfiguration = new FlexibleSyncConfiguration(realmApplication.CurrentUser, GetFlexibleSyncRealmFileName(false))
                {
                    Schema = schemaObjectTypes,
                    OnSessionError = HandleSessionErrorForRealm,
                    ClientResetHandler = new ManualRecoveryHandler(HandleManualResetCallback),
                    PopulateInitialSubscriptions = (realm) => { InitializeSubscriptions(realm, false); }
                };
                return realmConfiguration;
            }
            else
            {
                return (FlexibleSyncConfiguration)dataSourceForMainThread.GetConfig();
            }
        }

        /// <summary>
        /// Gets the file name of the flexible sync Realm for the current user.
        /// </summary>
        private string GetFlexibleSyncRealmFileName(bool includeExtension)
        {
            if (realmApplication.CurrentUser == null)
            {
                throw new InvalidOperationException("user not logged in");
            }

            // Guests and users without a stored id share one file and one set of loaded-market
            // flags under ANONYMOUS_REALM_USER_ID.
            var userId = realmUserId != null ? realmUserId : ANONYMOUS_REALM_USER_ID;
            return !includeExtension ? "flex-" + userId : "flex-" + userId + ".realm";
        }

        private void InitializeSubscriptions(Realm realm, bool autoLoggedIn)
        {
            if (autoLoggedIn)
            {
                realm.Subscriptions.Update(() =>
                {
                    InitializeSubscriptionsWorker(realm);
                });
            }
            else
            {
                InitializeSubscriptionsWorker(realm);
            }
        }

        private void InitializeSubscriptionsWorker(Realm realm)
        {
            var marketQuery = realm.All<Market>();
            // UpdateExisting = false makes re-adding a same-named subscription with an identical
            // query a no-op. This matters because this worker can run both from
            // PopulateInitialSubscriptions and from the auto sign-in path.
            realm.Subscriptions.Add(marketQuery, new SubscriptionOptions { Name = "all-markets", UpdateExisting = false });

            var filterQuery = realm.All<ExhibitorFilters>();
            realm.Subscriptions.Add(filterQuery, new SubscriptionOptions { Name = "all-filters", UpdateExisting = false });

            var appConfigurationQuery = realm.All<AppConfiguration>();

            realm.Subscriptions.Add(appConfigurationQuery, new SubscriptionOptions { Name = "all-appconfigurations", UpdateExisting = false });

            // A guest has no stored user id, so no per-buyer registration subscription is added.
            // The subscription name embeds the id so each buyer gets a distinct named
            // subscription.
            if (realmUserId != null)
            {
                var userRegistrationsQuery = realm.All<UserRegistration>().Where(ur => ur.BuyerId == realmUserId);
                realm.Subscriptions.Add(userRegistrationsQuery, new SubscriptionOptions { Name = "userregistrations-for-buyer-" + realmUserId, UpdateExisting = false });
            }
        }

        private IDataSource CreateRealmDataSource(RealmDataSourceThread realmDataSourceThread)
        {
            var realm = Realm.GetInstance(GetRealmConfiguration());

            return new RealmDataSource(realm, realmDataSourceThread, externalLoggingService, userPreferences, timeProfilerService);
        }
        
        private async Task<IDataSource> CreateRealmDataSourceAsync(RealmDataSourceThread realmDataSourceThread, bool useOnlineAuthWorkflow, bool autoLoggedIn, CancellationToken? cancellationToken)
        {
            // cancellationToken.Value is read on the online path, so a missing token is rejected
            // up front instead of failing later with InvalidOperationException.
            if (useOnlineAuthWorkflow && !cancellationToken.HasValue)
            {
                throw new ArgumentException("A CancellationToken must be provided to use the online workflow.");
            }

            var realmConfiguration = GetRealmConfiguration();
            Realm realm;
            // Only an interactive online sign-in waits for the server download. An auto sign-in or
            // an offline workflow opens the local file immediately so the app can start without
            // network.
            if (useOnlineAuthWorkflow && !autoLoggedIn)
            {
                try
                {
                    realm = await Realm.GetInstanceAsync(realmConfiguration, cancellationToken.Value);
                }
                catch (Realms.Exceptions.RealmException re)
                {
                    // This HResult is compared as a raw value. Any other RealmException from the
                    // async open is rethrown unchanged.
                    if (re.HResult == REALM_EXCEPTION_BAD_CLIENT_FILE_IDENTIFIER_HRESULT)
                    {
                        // In this case, we disconnect the client until the client reset takes effect. This allows the user to sign in and view data while the client reset download takes place, and only reconnect to the server after it completes.
                        // For reference see: https://docs.mongodb.com/realm/sdk/dotnet/advanced/client-resets/#offline-first-applications
                        realm = Realm.GetInstance(realmConfiguration);
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (OperationCanceledException oe)
                {
                    // If the user backgrounds the app during synchronization, this will cause an exception.
                    // Since we can't easily distinguish this from other OperationCanceledExceptions, we assume most instances are caused by this scenario.
                    throw new InternetOutageException("Failed to synchronize data.", oe);
                }
            } else {
                realm = Realm.GetInstance(realmConfiguration);
            }

            // On auto sign-in the realm is opened without waiting for sync, so
            // PopulateInitialSubscriptions may not have run for an existing file. Subscriptions
            // are therefore added here inside an explicit Update.
            if (autoLoggedIn) {
                InitializeSubscriptions(realm, autoLoggedIn);
            }

            return new RealmDataSource(realm, realmDataSourceThread, externalLoggingService, userPreferences, timeProfilerService);
        }
        
        /// <summary>
        /// Initialize data on the main thread.
        /// </summary>
        private async Task InitializeDataOnMainThreadAsync(bool useOnlineAuthWorkflow, bool autoLoggedIn, CancellationToken? cancellationToken)
        {
            if(!MainThread.IsMainThread)
            {
                throw new DataStorageThreadException("This method must run on the main thread.");
            }
            if (dataSourceForMainThread != null){
                throw new DataStorageThreadException("Data source for main thread was already initialized.");
            }

            dataSourceForMainThread = await CreateRealmDataSourceAsync(RealmDataSourceThread.Main, useOnlineAuthWorkflow, autoLoggedIn, cancellationToken);
        }

        public void SimulateClientReset()
        {
            // Passing null means there is no server exception to record in the finally block.
            HandleManualResetAsync(null);
        }

        private void DisposeRealms()
        {
            buyerMarketService?.Reset();
            brandService?.Reset();
            marketPlanService?.Reset();
            showroomService?.Reset();
            visitedBrandService?.Reset();
            filteringService?.Reset();

            buyerMarketService = null;
            brandService = null;
            marketPlanService = null;
            showroomService = null;
            visitedBrandService = null;
            filteringService = null;
            locationService = null;
            channelService = null;
            appConfigurationService = null;

            dataSourceForMainThread?.Dispose();
            dataSourceForMainThread = null;
        }

        /// <summary>
        /// Clean up extraneous or leftover Realm files to avoid any unexpected errors related to them.
        /// </summary>
        /// <param name="mongoDbUserId">User's Id according to the app's backend (needed due to legacy file paths)</param>
        private void CleanupLegacyRealms(string mongoDbUserId)
        {
            // Cleanup legacy per-user realms.
            TryDeleteRealm($"{mongoDbUserId}.realm");

            // Cleanup legacy public partition realms which are no longer used by the app.
            TryDeleteRealm($"{PUBLIC_REALM_PARTITION_NAME}.realm");
            // Both capitalisations are deleted because the file name may have been created in
            // either form. A missing file is ignored by the catch below.
            TryDeleteRealm($"{PUBLIC_REALM_PARTITION_NAME.ToLowerInvariant()}.realm");
        }

        /// <summary>
        /// Attempts to remove a realm from the default realm folder by path.
        /// </summary>
        /// <param name="dbPath">Path of the realm file.</param>
        private void TryDeleteRealm(string dbPath) {
            try
            {
                Realm.DeleteRealm(new RealmConfiguration(dbPath));
            }
            catch (Exception e)
            {
                System.Console.WriteLine($"Unable to remove Realm: {dbPath} Exception: {e}");
            }
        }

        /// <summary>
        /// This is a fire-and-forget call, since the client reset callback is synchronous. Failures
        /// are caught and logged inside the async method.
        /// </summary>
        private void HandleManualResetCallback(ClientResetException clientResetException)
        {
            HandleManualResetAsync(clientResetException);
        }

        private async Task HandleManualResetAsync(ClientResetException clientResetException)
        {
            // If no realm is open, there is nothing to reset, and the prompt and deletion are
            // skipped.
            if (dataSourceForMainThread == null)
            {
                return;
            }

            // The alert and the event handlers need the UI thread, and the reset callback can
            // arrive from a sync thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                externalLoggingService.StartInteraction(ExternalLoggingConstants.ManualClientResetReceived);

                try
                {
                    await dialogService.DisplayAlert("This Will Be Quick!",
                        "You've been signed out to keep your account in great shape. Please sign in to continue.", "Sign In"); ;

                    // The configuration is read before listeners run, because the handler for
                    // ClientResetInitiatedAsync may log out and clear dataSourceForMainThread.
                    FlexibleSyncConfiguration config = GetRealmConfiguration();
                    var userId = realmUserId != null ? realmUserId : ANONYMOUS_REALM_USER_ID;

                    // A missing handler is reported through the catch block, and the realm file is
                    // then not deleted.
                    if (ClientResetInitiatedAsync == null)
                    {
                        throw new ArgumentNullException(nameof(ClientResetInitiatedAsync));
                    }

                    await ClientResetInitiatedAsync.Invoke(this, true);

                    // Deleting the file requires that every instance has been closed, which the
                    // reset handler is expected to do. Market flags are cleared so each market is
                    // downloaded again after signing back in.
                    Realm.DeleteRealm(config);
                    userPreferences.ClearAllMarketsLoaded(userId);
                }
                catch (Exception exc)
                {
                    externalLoggingService.StartInteraction(ExternalLoggingConstants.ManualClientResetFailed);
                    RecordHandleException(exc);
                }
                finally
                {
                    // The server's reset exception is recorded whether or not the local reset
                    // succeeded.
                    if (clientResetException != null)
                    {
                        RecordHandleException(clientResetException);
                    }
                    externalLoggingService.StartInteraction(ExternalLoggingConstants.ManualClientResetCompleted);
                }
            });
        }

        private void HandleSessionErrorForRealm(Session session, SessionException error)
        {
            RecordHandleException(error);
        }
        
        /// <summary>
        /// Refreshes markets for the currently logged in user based on the back-end data curation
        /// performed by the "market ingestion" service (e.g., weekly updates to market attributes. 
        /// </summary>
        public async Task RefreshMarketsAsync()
        {
            if (realmApplication.CurrentUser == null)
            {
                throw new ArgumentNullException(nameof(realmApplication.CurrentUser));
            }

            try
            {
                // This passes realmUserId as the only argument, which is null for a guest.
                // Failures are logged and not rethrown.
                await realmApplication.CurrentUser.Functions.CallAsync
                    (appSettings.RefreshFunctionName, new[] { realmUserId });
            }
            catch (Exception e)
            {
                RecordHandleException(e);
            }
        }

        /// <summary>
        /// Returns true if the given market Id has data synchronized with the Realm backend.
        /// </summary>
        public bool IsMarketDataSynchronizedOnMainThread(int marketId)
        {
            if (!MainThread.IsMainThread)
            {
                throw new DataStorageThreadException("This is a background thread, but market data synchronization must be invoked on the Main thread.");
            }

            // This call only enforces that the main-thread realm has been initialised and throws
            // otherwise. The result itself comes from stored preferences.
            var dataSourceForMainThread = GetRealmDataSource();

            var userId = realmUserId != null ? realmUserId : ANONYMOUS_REALM_USER_ID;
            return userPreferences.IsMarketLoaded(userId, marketId);
        }

        /// <summary>
        /// 
        /// Synchronizes market data to the device in a network-aware way to load a new market on the market
        /// selection screen.
        /// 
        /// If synchronization fails for any reason, the exception is logged and an OperationCanceledException
        /// is thrown so that the caller can cancel the market navigation.
        /// 
        /// </summary>
        public async Task SynchronizeMarketDataOnMainThreadAsync(int marketId, bool useOnlineSynchronizationWorkflow, CancellationToken cancellationToken)
        {
            var timeProfileEvent = timeProfilerService.Start(typeof(RealmDataService), nameof(SynchronizeMarketDataOnMainThreadAsync));

            try
            {
                if (!MainThread.IsMainThread)
                {
                    throw new DataStorageThreadException("This is a background thread, but market data synchronization must be invoked on the Main thread.");
                }

                var dataSourceForMainThread = GetRealmDataSource();

                var synchronizedMarket = await dataSourceForMainThread.UpdateSyncSubscriptionsAsync(realmUserId, marketId, userPreferences.DeviceId, useOnlineSynchronizationWorkflow, cancellationToken);
                
                // A market is marked loaded only when the subscription update reports it
                // synchronised. The market plan is still initialised either way.
                if (synchronizedMarket)
                {
                    var userId = realmUserId != null ? realmUserId : ANONYMOUS_REALM_USER_ID;
                    // Save state indicating that this market should be considered synchronized to user preferences.
                    userPreferences.SetMarketLoaded(userId, marketId);
                }

                GetMarketPlanService().InitializeMarket(marketId);
            }
            catch (Exception e)
            {
                externalLoggingService.RecordHandledException(e);
                // Every failure, including thread and outage errors, becomes
                // OperationCanceledException so the caller only needs to cancel navigation.
                throw new OperationCanceledException("Cancelling market navigation due an exception - this exception was handled and logged to app center.", e);
            }
            finally
            {
                timeProfilerService.Stop(timeProfileEvent);
            }
        }
    }
}
