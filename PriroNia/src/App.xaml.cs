/*
 * Sets up the Xamarin.Forms app: it shows a startup page, resolves shared services from the
 * FreshMvvm container, and, once startup succeeds, decides whether the user is already signed in,
 * can be signed in from a stored token (online, with an offline fallback), or must see the landing
 * page. A successful auto-login reaches appStateManager, whose CurrentSignedInUserChanged event,
 * like authService's OnUserAutoLogInFailed, leads to StartNavigationAsync, which replaces
 * MainPage. Lifecycle hooks pause and resume the data service, and the dynamic settings event
 * initializes the photo album service.
 */
[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace PriroNia
{
    using PriroNia.Common.Constants;
    using PriroNia.Common.Events;
    using PriroNia.Common.Exceptions;
    using PriroNia.Common.Helpers;
    using PriroNia.Common.Interfaces;
    using PriroNia.Common.Models;
    using PriroNia.DataStorage.Interfaces;
    using PriroNia.Interfaces;
    using PriroNia.Models;
    using PriroNia.PageModels;
    using PriroNia.Services;
    using System.Timers;

    using FreshMvvm;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Threading.Tasks;
    using System.Threading;

    using SharpnadoTabs = Sharpnado.Tabs;

    using System;
    using System.Collections.Generic;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public const string AppDomain = "PriroNia";

        /// <summary>
        /// Read once in the constructor and copied into appStateManager, so it must be set before
        /// App is constructed.
        /// </summary>
        public static int ScreenHeight { get; set; }

        public static int ScreenWidth { get; set; }

        private readonly IDataService dataService;
        private readonly IAuthService authService;
        private readonly IJwtManager jwtManager;
        private readonly IAppStateManager appStateManager;
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IAnalyticsService analyticsService;
        private readonly ISecureStorage secureStorage;
        private readonly INotificationConfigService notificationConfigService;
        private readonly IUserPreferences userPreferences;
        private readonly IConnectivity connectivityService;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly IAppDynamicSettingsService appDynamicSettingsService;
        private readonly ITimeProfilerService timeProfilerService;

        public App()
        {
            this.InitializeComponent();

            // Both Sharpnado libraries are initialized before any page that may use their controls
            // is built below.
            SharpnadoTabs.Initializer.Initialize(loggerEnable: false, useFastRenderers: false);
            Sharpnado.Shades.Initializer.Initialize(false);

            // OnStartupSuccessAsync reads services assigned further down, so it relies on the
            // startup page invoking it only after this constructor has returned.
            this.MainPage = new BasicNavigationContainer(FreshPageModelResolver.ResolvePageModel<StartupPageModel>(new StartupPageArgs
            {
                SuccessHandler = this.OnStartupSuccessAsync
            }));

            this.dataService = FreshIOC.Container.Resolve<IDataService>();
            this.authService = FreshIOC.Container.Resolve<IAuthService>();
            this.jwtManager = FreshIOC.Container.Resolve<IJwtManager>();
            this.appStateManager = FreshIOC.Container.Resolve<IAppStateManager>();
            this.externalLoggingService = FreshIOC.Container.Resolve<IExternalLoggingService>();

            // Plain int copies: later changes to App.ScreenHeight or App.ScreenWidth do not reach
            // appStateManager.
            this.appStateManager.ScreenHeight = App.ScreenHeight;
            this.appStateManager.ScreenWidth = App.ScreenWidth;
            this.secureStorage = FreshIOC.Container.Resolve<ISecureStorage>();
            this.analyticsService = FreshIOC.Container.Resolve<IAnalyticsService>();
            this.notificationConfigService = FreshIOC.Container.Resolve<INotificationConfigService>();
            this.userPreferences = FreshIOC.Container.Resolve<IUserPreferences>();
            this.connectivityService = FreshIOC.Container.Resolve<IConnectivity>();

            // Both subscriptions end in StartNavigationAsync, which is the only place MainPage
            // changes after construction.
            this.authService.OnUserAutoLogInFailed += this.AuthService_OnUserAutoLogInFailed;
            this.appStateManager.CurrentSignedInUserChanged += this.AppStateManager_CurrentSignedInUserChanged;

            this.timeProfilerService = FreshIOC.Container.Resolve<ITimeProfilerService>();

            this.photoAlbumService = FreshIOC.Container.Resolve<IPhotoAlbumService>();
            this.appDynamicSettingsService = FreshIOC.Container.Resolve<IAppDynamicSettingsService>();
            this.appDynamicSettingsService.ServiceInitializedAsync += this.AppDynamicSettingsService_ServiceInitializedAsync;
        }

        private async Task AppStateManager_CurrentSignedInUserChanged(object sender, User newCurrentUser)
        {
            // A null user means signed out, which shows the landing page; any non-null user opens
            // the markets container.
            await this.StartNavigationAsync(isSignedIn: newCurrentUser != null);
        }

        private async Task AuthService_OnUserAutoLogInFailed(object sender, EventArgs e)
        {
            sender?.ToString();

            await this.StartNavigationAsync(isSignedIn: false);
        }

        private async Task OnStartupSuccessAsync(object sender, StartupResult startupResult)
        {
            // The user counts as already signed in only when the state manager's user matches the
            // data service's user id, e.g. both 42; this branch only records analytics and does
            // not navigate.
            if (this.appStateManager.CurrentSignedInUser != null && this.dataService.IsLoggedIn() && this.dataService.GetUserId() == this.appStateManager.CurrentSignedInUser.AppUserId)
            {
                this.analyticsService.TrackEvent("already signed in on startup", "app user id", this.appStateManager.CurrentSignedInUser.AppUserId);
            }
            else if (startupResult.IsInternetAccessAvailable)
            {
                // The online attempt falls back to the offline token sign-in only on
                // InternetOutageException; any other exception propagates out of this handler.
                try
                {
                    await this.TryAutoLoginWithInternetAccessAsync();
                }
                catch (InternetOutageException ioe)
                {
                    this.externalLoggingService.StartInteraction(ExternalLoggingConstants.InternetOutage, new Dictionary<string, object>
                    {
                        { "message", ioe.Message },
                        { "activity", "auto-login" }
                    });

                    await this.TryAutoLoginWithoutInternetAccessAsync();
                }
            }
            else
            {
                await this.TryAutoLoginWithoutInternetAccessAsync();
            }
        }

        private async Task TryAutoLoginWithInternetAccessAsync()
        {
            using (CancellationTokenSource cts = new CancellationTokenSource())
            {
                // Cancels the online sign-in if connectivity reports that internet access was lost
                // while it was running.
                EventHandler<NetworkAccessChangedEventArgs> networkAccessChangedEventHandler = (_, e) =>
                {
                    if (!e.IsInternetAccessAvailable)
                    {
                        cts.Cancel();
                    }
                };

                this.connectivityService.NetworkAccessChanged += networkAccessChangedEventHandler;

                try
                {
                    var currentSignInUser = await this.authService.SignInWithExistingTokenAsync(requireInternet: true, cts.Token);

                    await this.appStateManager.SetCurrentSignedInUserAsync(currentSignInUser);
                }
                catch (InternetOutageException)
                {
                    // Rethrown unchanged so that OnStartupSuccessAsync can log the outage and
                    // retry offline.
                    throw;
                }
                finally
                {
                    // Unsubscribing in finally keeps the handler from calling Cancel on the token
                    // source after the using block has disposed it.
                    this.connectivityService.NetworkAccessChanged -= networkAccessChangedEventHandler;
                }
            }
        }

        private async Task TryAutoLoginWithoutInternetAccessAsync()
        {
            try
            {
                // No cancellation token here, since this path does not wait on the network.
                var currentSignInUser = await this.authService.SignInWithExistingTokenAsync(requireInternet: false);

                await this.appStateManager.SetCurrentSignedInUserAsync(currentSignInUser);
            }
            catch (Exception ex)
            {
                var dictionary = new Dictionary<string, string>();
                // Any failure is logged with an empty property dictionary, and all stored JWTs are
                // then cleared.
                this.externalLoggingService.RecordHandledException(ex, dictionary);
                this.jwtManager.ClearAllJwts();
            }
        }

        protected override void OnSleep()
        {
            // Pause runs between two analytics events; OnResume mirrors this with Resume.
            this.analyticsService.TrackEvent("ApplicationPausing");
            this.dataService.Pause();
            this.analyticsService.TrackEvent("ApplicationPaused");
        }

        protected override void OnResume()
        {
            this.analyticsService.TrackEvent("ApplicationResuming");
            this.dataService.Resume();
            this.analyticsService.TrackEvent("ApplicationResumed");
        }

        private async Task StartNavigationAsync(bool isSignedIn)
        {
            if (isSignedIn)
            {
                // Xamarin.Essentials version tracking is recorded only when a signed-in user
                // reaches the main UI.
                VersionTracking.Track();

                var masterDetailContainer = new MarketMasterDetailNavigationContainer();
                // Registers "markets" with the menu icon, then adds MarketsPageModel under the
                // same name as the container's page.
                masterDetailContainer.Init("markets", "menu.png");
                masterDetailContainer.AddPage<MarketsPageModel>("markets", null);

                this.MainPage = masterDetailContainer;
            }
            else
            {
                // The landing page is shown before any notification prompt, so the prompt appears
                // over it.
                this.MainPage = new BasicNavigationContainer(FreshPageModelResolver.ResolvePageModel<LandingPageModel>());

                // The prompt is shown at most once: the preference is set only after
                // PromptForNotificationsAsync completes, so if it throws, the prompt shows again
                // on the next signed-out navigation.
                if (!this.userPreferences.HasNotificationPromptBeenShown())
                {
                    await this.notificationConfigService.PromptForNotificationsAsync();
                    this.userPreferences.SetNotificationPromptBeenShown();
                }
            }
        }

        private async Task AppDynamicSettingsService_ServiceInitializedAsync(object sender, EventArgs e)
        {
            // The profiling event is stopped in finally, so its duration is recorded even when
            // initialization throws.
            var timeProfileEvent = this.timeProfilerService.Start(this.GetType(), nameof(this.AppDynamicSettingsService_ServiceInitializedAsync));

            try
            {
                // The photo album service receives the settings service only after it raises
                // ServiceInitializedAsync, so its settings are ready to read.
                this.photoAlbumService.Initialize(this.appDynamicSettingsService);
            }
            finally
            {
                this.timeProfilerService.Stop(timeProfileEvent);
            }
        }
    }
}
