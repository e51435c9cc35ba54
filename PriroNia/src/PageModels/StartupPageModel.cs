/*
 * Runs the startup screen as a chain of steps. First it makes sure the dynamic settings are
 * initialized, then checks disk space, then waits for internet access, then optionally checks app
 * compatibility. At the end it either passes the result to the success handler from the init data
 * or keeps prompting for a store update. The steps are linked by two private async events,
 * WaitForInternetCompletedAsync and then CompatibilityCheckCompletedAsync. Progress is published
 * on the main thread through CompatibilityCheckState. IsBusy and StartupResult are the shared
 * state that stop ViewHasAppeared from starting the chain a second time, and a
 * TaskCompletionSource holds deep-link navigation until the success handler has finished.
 */
using MvvmHelpers.Commands;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Constants;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
using PriroNia.Constants;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Events;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public class StartupPageModel : BasePageModel
    {
        #region Fields

        readonly IAppVersionService appVersionService;
        readonly IAppCompatibilityChecker appCompatibilityChecker;
        readonly IAuthService authService;
        readonly IInternetOutageHelper internetOutageHelper;
        readonly IAppDynamicSettingsService appDynamicSettingsService;
        readonly ITimeProfilerService timeProfilerService;
        /// <summary>
        /// Both limits are passed together to ConnectivityService.WaitForInternetAccessAsync in
        /// CheckStorageSpaceAsync, and that method decides how they are used.
        /// </summary>
        const int MINIMUM_POSITIVE_RESULT_DURATION_MS = 2000;
        const int MAXIMUM_NEGATIVE_RESULT_DURATION_MS = 10000;

        bool _isStartupTextVisible;
        bool _isStorageSpaceSufficient;

        CompatibilityCheckState _compatibilityCheckState;
        StartupResult _startupResult;
        /// <summary>
        /// Created once and completed only in SignalSuccess, after the success handler returns.
        /// TryNavigateForwardToDeepLinkAsync awaits it, so deep links wait for startup to succeed.
        /// </summary>
        readonly TaskCompletionSource<bool> successHandlerTaskCompletionSource;

        AsyncCommand _checkStorageSpaceCommand;
        StartupPageArgs _startupPageArgs;

        #endregion

        #region Constructors

        public StartupPageModel(
            IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            IAppVersionService appVersionService,
            IAppCompatibilityChecker appCompatibilityChecker,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IAuthService authService,
            IInternetOutageHelper internetOutageHelper,
            IStorageManager storageManager,
            IAppDynamicSettingsService appDynamicSettingsService,
            ITimeProfilerService timeProfilerService)
            : base(
                  appStateManager,
                  connectivityService,
                  externalLoggingService,
                  appServices,
                  analyticsService,
                  dataService,
                  userPreferences,
                  reviewService,
                  storageManager)
        {
            this.appVersionService = appVersionService;
            this.appCompatibilityChecker = appCompatibilityChecker;
            this.authService = authService;
            this.internetOutageHelper = internetOutageHelper;
            this.appDynamicSettingsService = appDynamicSettingsService;
            this.timeProfilerService = timeProfilerService;

            // Read now with whatever value the service already has, then read again in
            // AppDynamicSettingsService_ServiceInitializedAsync once the service reports that it
            // has initialized.
            IsStartupTextVisible = this.appDynamicSettingsService.StartupTextFlag;
            // Only the OnUserAuthenticated subscription is removed, in OnPagePopped. The other
            // handlers stay attached for the life of this object.
            this.appDynamicSettingsService.ServiceInitializedAsync += AppDynamicSettingsService_ServiceInitializedAsync;
            authService.OnUserAuthenticated += AuthService_OnUserAuthenticated;
            WaitForInternetCompletedAsync += StartupPageModel_WaitForInternetCompletedAsync;
            CompatibilityCheckCompletedAsync += StartupPageModel_CompatibilityCheckCompletedAsync;
            CheckStorageSpaceCommand = new AsyncCommand(CheckStorageSpaceAsync);
            successHandlerTaskCompletionSource = new TaskCompletionSource<bool>();
        }

        /// <summary>
        /// Continues the chain that ViewHasAppeared paused when it called BeginInitialize: it
        /// refreshes the startup-text flag, then runs the storage check. Stop is in finally so the
        /// profiler event is closed even when the storage check throws.
        /// </summary>
        async Task AppDynamicSettingsService_ServiceInitializedAsync(object sender, EventArgs e)
        {
            var startEvent = timeProfilerService.Start(GetType(), nameof(AppDynamicSettingsService_ServiceInitializedAsync));
            try
            {
                IsStartupTextVisible = appDynamicSettingsService.StartupTextFlag;
                await CheckStorageSpaceAsync();
            }
            finally
            {
                timeProfilerService.Stop(startEvent);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Detaches from the auth service so that a sign-in after the page is popped no longer
        /// rebuilds StartupResult here.
        /// </summary>
        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);
            authService.OnUserAuthenticated -= AuthService_OnUserAuthenticated;
        }

        /// <summary>
        /// Defers every deep link until SignalSuccess completes the source, then always reports
        /// true. If startup never signals success, for example while an update prompt is looping,
        /// this await does not finish.
        /// </summary>
        protected override async Task<bool?> TryNavigateForwardToDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            await successHandlerTaskCompletionSource.Task;
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing when Init received no StartupPageArgs or the args carry no handler, and in
        /// that case the deep-link source stays incomplete. TrySetResult is used so a second
        /// success call does not throw on the already completed source.
        /// </summary>
        async Task SignalSuccess(StartupResult startupResult)
        {
            if (!(_startupPageArgs is null) && !(_startupPageArgs.SuccessHandler is null))
            {
                await _startupPageArgs.SuccessHandler(this, startupResult);
                successHandlerTaskCompletionSource?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Copies every field of the current result into a new one, adding the signed-in user. If
        /// no result exists yet, the sign-in is not recorded here. The work runs on the main thread
        /// because setting StartupResult raises PropertyChanged.
        /// </summary>
        async Task AuthService_OnUserAuthenticated(object sender, SignedInEventArgs signedInEventArgs)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (StartupResult != null)
                {
                    StartupResult = new StartupResult(StartupResult.IsInternetAccessAvailable, StartupResult.InstalledAppVersion, StartupResult.StoreAppVersion, StartupResult.IsAppCompatible, StartupResult.Exception, StartupResult.MinimumRequiredVersion, signedInEventArgs.User);
                }
            });
        }

        /// <summary>
        /// With internet access and the force-update flag off, the check is skipped and the stock
        /// NoCompatibilityCheckRequired result is raised. With the flag on, the state change is
        /// posted without waiting and the real Check runs. Without internet, the NoInternetAccess
        /// result is raised instead.
        /// </summary>
        async Task StartupPageModel_WaitForInternetCompletedAsync(object sender, bool isInternetAccessAvailable)
        {
            if (isInternetAccessAvailable)
            {
                if (!appDynamicSettingsService.ForceAppUpdateFlag)
                {
                    CompatibilityCheckCompletedAsync?.Invoke(this, appCompatibilityChecker.NoCompatibilityCheckRequired);
                    return;
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CompatibilityCheckState = CompatibilityCheckState.CheckingForAppUpdates;
                });
                // The handler is copied to a local so that the null test and the call use the same
                // delegate, and Check only runs when someone is listening.
                var compatibilityCheckHandler = CompatibilityCheckCompletedAsync;
                if (compatibilityCheckHandler != null)
                {
                    var startupResult = await appCompatibilityChecker.Check();
                    compatibilityCheckHandler(this, startupResult);
                }
            }
            else
            {
                CompatibilityCheckCompletedAsync?.Invoke(this, appCompatibilityChecker.NoInternetAccess);
            }
        }

        /// <summary>
        /// Handles three outcomes in order. A result with an exception is logged and startup
        /// continues as if no check were needed. An incompatible app is logged and the update
        /// prompt starts. Otherwise the result itself goes to the success handler. IsBusy is
        /// cleared after whichever branch ran.
        /// </summary>
        async Task StartupPageModel_CompatibilityCheckCompletedAsync(object sender, StartupResult startupResult)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                CompatibilityCheckState = CompatibilityCheckState.Complete;
                // Stored before branching, because PromptForAppUpdateAsync and ViewHasAppeared
                // read the versions and the compatibility flag from StartupResult.
                StartupResult = startupResult;
                if (!(startupResult.Exception is null))
                {
                    ExternalLoggingService.RecordHandledException(startupResult.Exception, null);
                    SignalSuccess(appCompatibilityChecker.NoCompatibilityCheckRequired);
                }
                else if (!startupResult.IsAppCompatible)
                {
                    // Attaches the installed, minimum and store versions to the interaction so the
                    // incompatible launch can be diagnosed from the log.
                    var attributes = new Dictionary<string, object>
                    {
                        { "installedVersion", startupResult.InstalledAppVersion.Version },
                        { "minimumVersion", startupResult.MinimumRequiredVersion },
                        { "appStoreVersion", startupResult.StoreAppVersion.Version }
                    };
                    ExternalLoggingService.StartInteraction(ExternalLoggingConstants.IncompatibleAppAtLaunch, attributes);
                    await PromptForAppUpdateAsync();
                }
                else
                {
                    await SignalSuccess(startupResult);
                }

                IsBusy = false;
            });
        }

        #endregion

        #region Overrides

        public override void Init(object initData)
        {
            base.Init(initData);

            // Cast with as, so init data of any other type leaves StartupPageArgs null and
            // SignalSuccess later does nothing.
            StartupPageArgs = initData as StartupPageArgs;

            CompatibilityCheckState = CompatibilityCheckState.Initializing;
        }

        protected override void ViewHasAppeared(object sender, EventArgs e)
        {
            base.ViewHasAppeared(sender, e);

            // Tracked on every appearance, including each return to this page, and not only on the
            // first launch.
            AnalyticsService.TrackEvent("app opened");

            // Keeps the app from continuing on via the below paths if there's an update prompt.
            if (StartupResult == null && !IsBusy)
            {
                // Set before any work starts, so a second appearance during the checks cannot
                // start the chain again.
                IsBusy = true;

                // if not initialized kick off and return
                if (!appDynamicSettingsService.IsInitialized)
                {
                    // The chain resumes in AppDynamicSettingsService_ServiceInitializedAsync once
                    // initialization completes.
                    appDynamicSettingsService.BeginInitialize();
                    return;
                }

                // check disk storage
                CheckStorageSpaceAsync();
            }
            else if (StartupResult != null && !IsPromptingForAppUpdate && !StartupResult.IsAppCompatible)
            {
                // For example, after the user leaves for the store and comes back still on an
                // incompatible version, with no prompt running, the prompt is shown again.
                PromptForAppUpdateAsync();
            }
        }

        /// <summary>
        /// Also bound to CheckStorageSpaceCommand. While space is insufficient it shows the alert,
        /// pauses one second and checks again, so startup cannot continue until space is freed. A
        /// low-space warning is shown at most once, after which it waits for internet and raises
        /// WaitForInternetCompletedAsync.
        /// </summary>
        async Task CheckStorageSpaceAsync()
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                CompatibilityCheckState = CompatibilityCheckState.CheckingForDiskSpace;
            });

            DiskSpaceCheckResult storageSpaceCheckResult
                = storageManager.CheckDiskSpace(StorageDemandType.Launch);
            while (storageSpaceCheckResult.IsDiskSpaceInsufficient)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await ShowInsufficientDiskSpaceAlertAsync(storageSpaceCheckResult);
                    await Task.Delay(1000);
                });
                storageSpaceCheckResult = storageManager.CheckDiskSpace(StorageDemandType.Launch);
            }

            await MainThread.InvokeOnMainThreadAsync(async () => {
                if (storageSpaceCheckResult.IsDiskSpaceLow)
                {
                    await ShowLowDiskSpaceAlertAsync(storageSpaceCheckResult);
                }
                CompatibilityCheckState = CompatibilityCheckState.WaitingForInternetAccess;
            });

            var isInternetAccessAvailable = await ConnectivityService.WaitForInternetAccessAsync(MINIMUM_POSITIVE_RESULT_DURATION_MS, MAXIMUM_NEGATIVE_RESULT_DURATION_MS);

            WaitForInternetCompletedAsync?.Invoke(this, isInternetAccessAvailable);
        }

        /// <summary>
        /// Repeats the prompt and the store launch until the store opens. If StartupResult or its
        /// StoreAppVersion is null, the body is skipped and the loop exits after the first
        /// condition test.
        /// </summary>
        async Task PromptForAppUpdateAsync()
        {
            bool success = false;
            do
            {
                if (!(StartupResult is null) && !(StartupResult.StoreAppVersion is null))
                {
                    await ShowAppUpdatePrompt(StartupResult);
                    try
                    {
                        await appVersionService.OpenAppInStore(StartupResult.StoreAppVersion);
                        success = true;
                    }
                    catch (Exception exception)
                    {
                        string title;
                        string message;
                        // Outages and timeouts get the standard no-internet alert and are not
                        // logged. Any other failure is recorded with the alert message attached.
                        if (internetOutageHelper.IsInternetOutage(exception) ||
                            internetOutageHelper.IsInternetTimeout(exception))
                        {
                            title = NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_TITLE;
                            message = NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_MESSAGE;
                        }
                        else
                        {
                            title = "Unable to open App Store";
                            message = $"Please go to the store and update to the latest version {StartupResult.StoreAppVersion}.";
                            ExternalLoggingService.RecordHandledException(exception, new Dictionary<string, string>
                            {
                                { "message", message }
                            });
                        }
                        await CoreMethods.DisplayAlert(title, message, "OK");
                    }
                }
            } while (!success && !(StartupResult?.StoreAppVersion is null));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each setter below returns early on an equal value, so PropertyChanged is raised only for
        /// real changes.
        /// </summary>
        public bool IsStartupTextVisible
        {
            get => _isStartupTextVisible;
            set
            {
                if (_isStartupTextVisible == value)
                    return;
                _isStartupTextVisible = value;
                RaisePropertyChanged(nameof(IsStartupTextVisible));
            }
        }

        public bool IsStorageSpaceSufficient
        {
            get => _isStorageSpaceSufficient;
            private set
            {
                if (_isStorageSpaceSufficient == value)
                    return;
                _isStorageSpaceSufficient = value;
                RaisePropertyChanged(nameof(IsStorageSpaceSufficient));
            }
        }

        public override string ScreenContext => "startup page";

        public AsyncCommand CheckStorageSpaceCommand
        {
            get => _checkStorageSpaceCommand;
            set
            {
                if (Equals(_checkStorageSpaceCommand, value))
                    return;
                _checkStorageSpaceCommand = value;
                RaisePropertyChanged(nameof(CheckStorageSpaceCommand));
            }
        }

        public StartupPageArgs StartupPageArgs
        {
            get => _startupPageArgs;
            set
            {
                if (Equals(_startupPageArgs, value))
                    return;
                _startupPageArgs = value;
                RaisePropertyChanged(nameof(StartupPageArgs));
            }
        }

        /// <summary>
        /// The setter is private: only the startup steps in this class move the visible stage
        /// forward, through Initializing, disk space, internet, app updates and Complete.
        /// </summary>
        public CompatibilityCheckState CompatibilityCheckState
        {
            get => _compatibilityCheckState;
            private set
            {
                if (_compatibilityCheckState == value)
                    return;
                _compatibilityCheckState = value;
                RaisePropertyChanged(nameof(CompatibilityCheckState));
            }
        }

        /// <summary>
        /// Compared with Equals, so assigning a value that is equal to the current one raises no
        /// notification.
        /// </summary>
        public StartupResult StartupResult
        {
            get => _startupResult;
            private set
            {
                if (Equals(_startupResult, value))
                    return;
                _startupResult = value;
                RaisePropertyChanged(nameof(StartupResult));
            }
        }


        #endregion

        #region Events

        /// <summary>
        /// Private events that link the stages. The constructor subscribes the handlers, and this
        /// class raises each event after the stage before it finishes.
        /// </summary>
        event AsyncEventHandler<bool> WaitForInternetCompletedAsync;
        event AsyncEventHandler<StartupResult> CompatibilityCheckCompletedAsync;

        #endregion
    }
}
