/*
 * Runs one-time app bootstrap. It loads configuration from an embedded JSON resource plus a
 * ContentRoot entry pointing at app data, registers the app's services with the FreshMvvm IoC
 * container, then resolves and initializes the logging, storage, preferences, data, camera and
 * notification services. Initialize fixes the order: configuration is built before
 * ConfigureServices, and ConfigureServices finishes before anything is resolved, because the later
 * steps pull their services from the container. Inside ConfigureServices the Refit API client is
 * built on the spot, with a five-second timeout and a base address taken from a freshly resolved
 * settings object.
 */
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Refit;
using Xamarin.Forms;

namespace PriroNia
{
    public class Startup
    {
        /// <summary>
        /// Static guard shared by all callers. It is set before any work, so a call that throws
        /// partway through still makes later calls return immediately.
        /// </summary>
        static bool IsInitialized = false;

        public static void Initialize(object context = null)
        {
            if (IsInitialized) return;
            IsInitialized = true;

            // Analytics start before configuration is loaded, so this call cannot draw on app
            // settings.
            Segment.Analytics.Initialize("YOUR_SEGMENT_WRITE_KEY");


            var resourceName = "PriroNia.appSettings.json";
            resourceName = "PriroNia.appSettings.json"; // ensure that it compiles with debug = true and we don't get a warning in production that the value is not used.

            IConfiguration configuration;
            PriroNia.Common.Interfaces.IAppSettings appSsettings;
            // The stream only has to live until Build, because the JSON provider reads it during
            // Build; the using block disposes it afterwards.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // The command-line provider is used to inject a single ContentRoot key set to the
                // app data folder. The JSON source is added after it, so a ContentRoot key in the
                // JSON would take precedence.
                configuration = new ConfigurationBuilder()
                    .AddCommandLine(new[]{"ContentRoot=" + Xamarin.Essentials.FileSystem.AppDataDirectory })
                    .AddJsonStream(stream)
                    .Build();
            }

            // Registration must complete before the resolves below, because resolving an
            // unregistered interface from the container fails.
            ConfigureServices(configuration);

            // IAppSettings is multi-instance, so this is a new settings object, separate from the
            // one used for the API base address.
            appSsettings = FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Common.Interfaces.IAppSettings>();
            // Logging is initialized first, and the remaining services are then initialized in
            // this fixed order.
            InitializeExternalLogging(context);
            FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Common.Interfaces.ISecureStorage>().Initialize();
            FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Common.Interfaces.IUserPreferences>().Initialize();
            FreshMvvm.FreshIOC.Container.Resolve<PriroNia.DataStorage.Interfaces.IDataService>().Initialize();
            FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Interfaces.ICameraService>().Initialize();
            // The notification service needs the OneSignal app id from settings, which is why
            // appSsettings is resolved above.
            FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Interfaces.INotificationConfigService>().Initialize(appSsettings.OneSignalAppId);
        }

        static void ConfigureServices(IConfiguration configuration)
        {
            // Registered as an instance, so every resolve returns this same configuration object.
            FreshMvvm.FreshIOC.Container.Register<IConfiguration>(configuration);

            // AsMultiInstance makes each resolve construct a new AppSettings rather than sharing
            // one.
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.IAppSettings, PriroNia.Services.AppSettings>().AsMultiInstance();

            // AsSingleton registrations share one instance across all resolves from the container.
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IAppStateManager, Services.AppStateManager>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IAuthService, Services.AuthService>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.ISecureStorage, Services.SecureStorage>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IJwtManager, Services.JwtManager>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.IConnectivity, PriroNia.Common.Services.ConnectivityService>().AsSingleton();

            //not a singleton because this has view state
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IFilteringHelperService, Services.FilteringHelperService>();
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.IUserPreferences, PriroNia.Common.Services.UserPreferences>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<PriroNia.DataStorage.Interfaces.IAnalyticsService, PriroNia.Services.AnalyticsService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<Interfaces.ISegmentService, Services.SegmentService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IMsalService, Services.MsalService>().AsSingleton();


            //init api
            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IVelvizaApi>(RestService.For<PriroNia.Interfaces.IVelvizaApi>(new System.Net.Http.HttpClient()
            {
                BaseAddress = new System.Uri(FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Common.Interfaces.IAppSettings>().OblaDorBaseUrl),
                Timeout = System.TimeSpan.FromMilliseconds(5000)
            }));

            FreshMvvm.FreshIOC.Container.Register<PriroNia.DataStorage.Interfaces.IDataService, PriroNia.DataStorage.RealmData.Services.RealmDataService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.IDialogService, PriroNia.Services.DialogService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.DataStorage.Interfaces.IDataSubscriptionProvider, PriroNia.DataStorage.RealmData.Services.RealmDataSubscriptionProvider>().AsSingleton();


            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.IAppDynamicSettingsService, PriroNia.Services.AppDynamicSettingsService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IAppDynamicSettingsProvider, Services.LaunchDarklySettingsProvider>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IDynamicSettingAttributesProvider, Services.DynamicSettingAttributesProvider>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.Interfaces.IQrCodeService, PriroNia.Services.QrCodeService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<PriroNia.Common.Interfaces.IExternalLoggingService, Services.AppCenterService>();//not a singleton because we need to get Android context passed
            FreshMvvm.FreshIOC.Container.Register<Common.Interfaces.ITimeProfilerService, Common.Services.TimeProfilerService>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<Common.Interfaces.ITimeProfilerServiceHelper, Services.TimeProfilerServiceHelper>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<DataStorage.Interfaces.IServiceResolver, Services.ServiceResolver>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<Interfaces.IMapViewHelper, Helpers.MapViewHelper>();

            // This service is resolved at the end of Initialize and initialized there with the
            // OneSignal app id.
            FreshMvvm.FreshIOC.Container.Register<Interfaces.INotificationConfigService, Services.OneSignalConfigurationService>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<Interfaces.IAppCompatibilityChecker, Services.AppCompatibilityChecker>().AsSingleton();
            FreshMvvm.FreshIOC.Container.Register<Interfaces.IInAppReviewService, Services.InAppReviewService>().AsSingleton();

            FreshMvvm.FreshIOC.Container.Register<Interfaces.IDeepLinkService, Services.DeepLinkService>().AsSingleton();
        }

        /// <summary>
        /// Resolves the external logging service and initializes it, taking an optional platform
        /// context.
        /// </summary>
        static void InitializeExternalLogging(object context = null)
        {
            var appCenterService = FreshMvvm.FreshIOC.Container.Resolve<PriroNia.Common.Interfaces.IExternalLoggingService>();
            // On Android, the context passed into Startup.Initialize is forwarded to the logging
            // service.
            if (Device.RuntimePlatform == Device.Android)
            {
                appCenterService.Initialize(context);
            }
            appCenterService.Initialize(null);
        }
    }
}
