/*
 * Common base for page models. It holds the injected services, tracks each page's appear and
 * disappear state, adds and removes event subscriptions over the page's life, and forwards
 * navigation, popups, alerts and tutorials to a BasePresentationMethods instance. The constructor
 * subscribes to deauthentication, network-access changes and the page's own PageWasPopped event;
 * HandlePageWasPopped and OnPagePopped remove these again, so an override of OnPagePopped needs a
 * base call. Appearing and disappearing drive a three-state ViewState, which selects the
 * first-appearance or reappearance hooks, and a static event lets visible pages learn of each
 * other's visibility. Deep links are resolved by handing the target to whichever page is on top
 * after each navigation step.
 */
using System;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Common;
using PriroNia.Common.Events;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Constants;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Events;
using PriroNia.Exceptions;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Exceptions;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public abstract class BasePageModel : FreshBasePageModel, IHapticsHelper, IPresentationHelper
    {
        /// <summary>
        /// Compared for exact equality with the popup-stack exception's message, to tell an
        /// already-empty popup stack apart from other failures.
        /// </summary>
        private static readonly string NO_PAGE_IN_POPUP_STACK_MESSAGE = "No Page in PopupStack";

        private readonly BasePresentationMethods basePresentationMethods;

        protected StatusBarStyle statusBarStyle;
        /// <summary>
        /// Captured at construction and restored when a popup page disappears; statusBarStyle is
        /// the style applied each time the page appears.
        /// </summary>
        private readonly StatusBarStyle previousStatusBarStyle;
        private readonly IStatusBarHelper statusBarHelper;

        protected readonly IStorageManager storageManager;

        private bool isUserSignedInAsGuest;

        private AsyncCommand getHelpCommand;

        #region Header ViewModel
        public abstract string ScreenContext { get; }

        private bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value) return;

                isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        private bool isDebug;
        public bool IsDebug
        {
            get => isDebug;
            set {
                if (isDebug == value) return;

                isDebug = value;
                RaisePropertyChanged(nameof(IsDebug));
            }
        }

        public bool IsUserSignedInAsGuest
        {
            get => isUserSignedInAsGuest;
            set
            {
                if (isUserSignedInAsGuest == value) return;

                isUserSignedInAsGuest = value;
                RaisePropertyChanged(nameof(IsUserSignedInAsGuest));
            }
        }

        private bool isPromptingForAppUpdate;
        public bool IsPromptingForAppUpdate
        {
            get => isPromptingForAppUpdate;
            protected set
            {
                if (isPromptingForAppUpdate == value) return;

                isPromptingForAppUpdate = value;
                RaisePropertyChanged(nameof(IsPromptingForAppUpdate));
            }
        }
        #endregion

        #region IPresentationHelperViewModel
        public double ScreenHeight => AppStateManager.ScreenHeight;
        public double ScreenWidth => AppStateManager.ScreenWidth;

        /// <summary>
        /// Starts as NotYetAppeared, becomes HasAppeared in ViewIsAppearing and HasDisappeared in
        /// ViewIsDisappearing; the private setter keeps these two methods the only writers.
        /// </summary>
        private PageViewState viewState = PageViewState.NotYetAppeared;
        protected PageViewState ViewState
        {
            get => viewState;
            private set
            {
                if (viewState == value) return;

                viewState = value;
                RaisePropertyChanged(nameof(ViewState));
            }
        }
        #endregion

        public IAppStateManager AppStateManager { get; }
        public IConnectivity ConnectivityService { get; }
        public IAppServices AppServices { get; }
        public IAnalyticsService AnalyticsService { get; }
        public IDataService DataService { get; }
        public IUserPreferences UserPreferences { get; }
        public IExternalLoggingService ExternalLoggingService { get; }
        public IInAppReviewService ReviewService { get; }

        public Type ModelType => GetType();

        /// <summary>
        /// Holds the most recently constructed page model, of whatever type, and is never cleared
        /// here.
        /// </summary>
        public static BasePageModel Instance
        {
            get;
            private set;

        }

        protected BasePageModel(IAppStateManager appStateManager, IConnectivity connectivityService, IExternalLoggingService externalLoggingService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager)
        {
            AppStateManager = appStateManager;
            // Subscribed here and removed again in HandlePageWasPopped once the page is popped.
            AppStateManager.UserDeauthenticatingAsync += AppStateManager_UserDeauthenticatingAsync;

            ConnectivityService = connectivityService;
            ExternalLoggingService = externalLoggingService;
            AppServices = appServices;
            AnalyticsService = analyticsService;
            DataService = dataService;
            UserPreferences = userPreferences;
            ReviewService = reviewService;
            this.storageManager = storageManager;

            // Read once at construction; a later sign-in change shows here only if something sets
            // the property.
            IsUserSignedInAsGuest = dataService.IsUserSignedInAsGuest();
            IsPromptingForAppUpdate = false;

            basePresentationMethods = new BasePresentationMethods(AppStateManager, UserPreferences, reviewService);

            Instance = this;

            GetHelpCommand = new AsyncCommand(OnGetHelpClickedAsync);

            // Resolved from the FreshMvvm container rather than passed in like the other services.
            statusBarHelper = FreshIOC.Container.Resolve<IStatusBarHelper>();

            connectivityService.NetworkAccessChanged += OnNetworkAccessChanged;

            // The page handles its own popped event; this is what triggers HandlePageWasPopped to
            // undo the subscriptions made in this constructor.
            PageWasPopped += HandlePageWasPopped;

            previousStatusBarStyle = statusBarHelper.GetCurrentStatusBarStyle();
        }

        #region Public Events
        /// <summary>
        /// Static, so every page model subscribes to and raises the same event; see ViewIsAppearing
        /// and ViewIsDisappearing.
        /// </summary>
        public static event PageVisibilityChangingEvent PageVisibilityChanging;
        #endregion

        #region Overrides
        public override void Init(object initData)
        {
            base.Init(initData);

            // Publishes this page's navigation methods to shared app state, so code outside the
            // page navigates through the most recently initialised page.
            if (CoreMethods != null)
            {
                AppStateManager.NavCoreMethods = CoreMethods;
            }
        }
        #endregion

        #region DialogHelper

        protected async Task ShowReviewPrompt(ReviewPromptType reviewPromptType)
        {
            await basePresentationMethods.ShowReviewPrompt(reviewPromptType);
        }

        /// <summary>
        /// IsPromptingForAppUpdate is true only while the alert is awaited, and the alert has a
        /// single button.
        /// </summary>
        public async Task ShowAppUpdatePrompt(StartupResult startupResult)
        {
            IsPromptingForAppUpdate = true;
            await CoreMethods.DisplayAlert("Required Update for @Market", $"Version {startupResult.MinimumRequiredVersion} is required for continued use of the app.", "Update Now");
            IsPromptingForAppUpdate = false;
        }

        protected async Task ShowInsufficientDiskSpaceAlertAsync(DiskSpaceCheckResult diskSpaceCheckResult)
        {
            // Initial onboarding gets the Retry wording; every other StorageDemandType gets OK.
            if (diskSpaceCheckResult.Operation == StorageDemandType.InitialOnBoarding)
            {
                await CoreMethods.DisplayAlert("Storage Full", "Please free up storage space to continue using this app.", "Retry");
            }

            else
            {
                await CoreMethods.DisplayAlert("Storage Full", "Operation could not be completed. Please free up storage space.", "OK");
            }
        }

        protected async Task ShowLowDiskSpaceAlertAsync(DiskSpaceCheckResult diskSpaceCheckResult)
        {
            await CoreMethods.DisplayAlert("Storage Alert", "Your device is running low on storage. Please make sure to free up space in the near future to assure this app functions properly.", "OK");

            // Set after the alert is dismissed; CheckIfStorageSpaceSufficientAndAlertAsync reads
            // this flag so the low-space alert is shown once rather than on every check.
            AppStateManager.HasDiskSpaceLowAlertBeenAcknowledged = true;
        }
        #endregion

        #region Get Help
        public AsyncCommand GetHelpCommand
        {
            get => getHelpCommand;
            set
            {
                if (Equals(getHelpCommand, value)) return;

                getHelpCommand = value;
                RaisePropertyChanged(nameof(GetHelpCommand));
            }
        }
        #endregion

        /// <summary>
        /// Removes itself from PageWasPopped, drops the deauthentication subscription, then calls
        /// OnPagePopped, which removes the network handler.
        /// </summary>
        public void HandlePageWasPopped(object sender, EventArgs e)
        {
            PageWasPopped -= HandlePageWasPopped;
            AppStateManager.UserDeauthenticatingAsync -= AppStateManager_UserDeauthenticatingAsync;
            OnPagePopped(sender, e);
        }

        /// <summary>
        /// Used as an AsyncCommand can-execute check that also changes state: when it returns true
        /// it sets IsBusy. Starting with IsBusy false, a first call returns true and a second
        /// returns false until IsBusy is cleared.
        /// </summary>
        protected bool ShouldAllowNavigation(object unused = null)
        {
            var result = !IsBusy;

            if (result)
            {
                IsBusy = true;
            }

            return result;
        }

        /// <summary>
        /// Adapts the app state manager's event signature, whose bool argument goes unused, to the
        /// overridable OnUserDeauthenticatingAsync.
        /// </summary>
        private async Task AppStateManager_UserDeauthenticatingAsync(object sender, bool e)
        {
            await OnUserDeauthenticatingAsync(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the help page in the external browser, then records the analytics event once the
        /// open call completes.
        /// </summary>
        protected async Task OnGetHelpClickedAsync()
        {
            await Browser.OpenAsync("https://support.example/hc/en-us/categories/market-app", BrowserLaunchMode.External);
            AnalyticsService.TrackEvent(ScreenContext, "navigated to help & support from markets page");
        }

        /// <summary>
        /// Empty by default; subscribed in the constructor and unsubscribed in OnPagePopped.
        /// </summary>
        protected virtual void OnNetworkAccessChanged(object sender, NetworkAccessChangedEventArgs e)
        {
        }

        #region Popups

        /// <summary>
        /// This and the following presentation members forward to BasePresentationMethods, which
        /// was built from the app state manager, the user preferences and the review service.
        /// </summary>
        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            await basePresentationMethods.PushPageModel<T>(data, modal, animate);
        }

        public async Task PushPopupPageModel<T>(object data = null, bool animate = true) where T : FreshBasePageModel
        {
            await basePresentationMethods.PushPopupPageModel<T>(data, animate);
        }

        public async Task DisplayAlert(string title, string message, string cancel)
        {
            await basePresentationMethods.DisplayAlert(title, message, cancel);
        }

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return await basePresentationMethods.DisplayAlert(title, message, accept, cancel);
        }

        public async Task PopPopupPageModel(bool animate = true)
        {
            await basePresentationMethods.PopPopupPageModel(animate);
        }


        public async Task ClosePopup()
        {
            await basePresentationMethods.ClosePopup();
        }

        public async Task ClosePageModel()
        {
            await basePresentationMethods.ClosePageModel();
        }

        /// <summary>
        /// Virtual so that derived pages can add conditions; the current ViewState is passed along.
        /// </summary>
        protected virtual async Task ShowTutorial(TutorialType tutorialType)
        {
            await basePresentationMethods.ShowTutorial(tutorialType, ViewState);
        }
        #endregion

        protected virtual void RecordHandleException(Exception ex)
        {
            ExternalLoggingService.RecordHandledException(ex);
        }

        /// <summary>
        /// Records the exception without rethrowing it, so a failed command leaves the page
        /// running.
        /// </summary>
        protected void HandleAsyncCommandException(Exception exc) {
            RecordHandleException(exc);
        }

        #region PageLifeCycle
        /// <summary>
        /// Overrides should call this base implementation, or the network-access subscription made
        /// in the constructor stays in place.
        /// </summary>
        protected virtual void OnPagePopped(object sender, EventArgs e)
        {
            ConnectivityService.NetworkAccessChanged -= OnNetworkAccessChanged;
        }

        /// <summary>
        /// Closes all popups while the user is signed out. An exception saying the popup stack is
        /// already empty is ignored; any other is rethrown.
        /// </summary>
        protected virtual async Task OnUserDeauthenticatingAsync(object sender, EventArgs e)
        {
            try
            {
                await CoreMethods.PopAllPopups();
            }
            catch (RGPopupStackInvalidException popupStackException)
            {
                if (!popupStackException.Message.Equals(NO_PAGE_IN_POPUP_STACK_MESSAGE))
                {
                    throw;
                }
            }
        }
        #endregion

        #region HapticsHelper

        /// <summary>
        /// Any exception from the haptic call, including the unsupported-feature case, is recorded
        /// and swallowed, so callers never see a failure.
        /// </summary>
        public void HapticResponse(HapticFeedbackType feedBackType)
        {
            try
            {
                HapticFeedback.Perform(feedBackType);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                RecordHandleException(fnsEx);
            }
            catch (Exception e)
            {
                RecordHandleException(e);
            }
        }

        #endregion HapticsHelper

        /// <summary>
        /// Returns early when the page has already appeared, so repeated appearing calls without a
        /// disappearance in between do not run the hooks twice.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            if (ViewState == PageViewState.HasAppeared)
                return;

            base.ViewIsAppearing(sender, e);

            ConfigureStatusBar(statusBarStyle);

            // Tells a first appearance apart from a return after HasDisappeared, so only one of
            // the two hooks runs.
            if (ViewState == PageViewState.NotYetAppeared)
            {
                ViewIsFirstAppearing();
            }
            else if (ViewState == PageViewState.HasDisappeared)
            {
                ViewIsReappearing();
            }

            if (ViewState != PageViewState.HasAppeared)
            {
                ViewState = PageViewState.HasAppeared;

                // ViewHasAppeared is scheduled through Task.Yield's awaiter rather than called
                // directly, so it runs after this method has returned instead of during it.
                Task.Yield().GetAwaiter().OnCompleted(() => ViewHasAppeared(sender, e));
            }

            // Other pages are notified first and this page subscribes afterwards, so it is not
            // told of its own appearance; ViewIsDisappearing unsubscribes again.
            PageVisibilityChanging?.Invoke(this, new PageVisibilityChangingEventArgs(GetType(), PageVisibilityChangingState.Appearing));
            PageVisibilityChanging += PageModel_PageVisibilityChanging;
        }

        private void PageModel_PageVisibilityChanging(object sender, PageVisibilityChangingEventArgs args)
        {
            OnPageVisibilityChanging(args.PageModelType, args.VisibilityState);
        }

        /// <summary>
        /// Receives other pages' states only while this page is subscribed, between appearing and
        /// disappearing.
        /// </summary>
        protected virtual void OnPageVisibilityChanging(Type pageModelType, PageVisibilityChangingState visibilityState)
        {
            // implement for page models that wish to react to other page models' appearing/disappearing states
        }

        #region Tab Helpers
        /// <summary>
        /// Does nothing when no tabbed view manager exists.
        /// </summary>
        public void NavigateToTab(TabbedViewIndices tabIndex)
        {
            if (AppStateManager.TabbedViewManager != null)
            {
                AppStateManager.TabbedViewManager.SetSelectedTabIndex(tabIndex);
            }
        }
        #endregion

        protected virtual void ViewHasAppeared(object sender, EventArgs e)
        {
        }

        private async Task HandleInvalidDeepLinkAsync(InvalidDeepLinkException invalidDeepLinkException)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Defaults to false, so a page that does not override this never counts as a deep link's
        /// destination.
        /// </summary>
        protected virtual bool IsDeepLinkLandingPage(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            // Return true if this is the landing page for the specified DeepLinkNavigationModel instance.
            return false;
        }

        /// <summary>
        /// A null target means the next pending deep link is taken from the app state manager; if
        /// there is none, nothing happens. Exceptions from processing are recorded and not
        /// rethrown, so deep-link failures never reach the caller.
        /// </summary>
        public async Task TryDeepLinkNavigationAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            Exception exception = null;

            try
            {
                if (deepLinkNavigationTarget == null)
                {
                    deepLinkNavigationTarget = AppStateManager.TryPopDeepLink();
                }

                if (deepLinkNavigationTarget != null)
                {
                    await ProcessDeepLink(deepLinkNavigationTarget);
                }
            }
            catch (InvalidDeepLinkException invalidDeepLinkException)
            {
                exception = invalidDeepLinkException;
                await HandleInvalidDeepLinkAsync(invalidDeepLinkException);
            }
            catch (Exception exc)
            {
                exception = exc;
            }
            finally
            {
                if (exception != null)
                {
                    ExternalLoggingService.RecordHandledException(exception);
                }
            }
        }

        private async Task ProcessDeepLink(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            //First clear any popups that may be open
            try
            {
                // Popups are closed first so that navigation acts on the page stack; an
                // already-empty popup stack is tolerated, as in OnUserDeauthenticatingAsync.
                await CoreMethods.PopAllPopups();
            }
            catch (RGPopupStackInvalidException popupStackException)
            {
                if (!popupStackException.Message.Equals(NO_PAGE_IN_POPUP_STACK_MESSAGE))
                {
                    throw;
                }
            }

            //Once there are no popups opened we are into processing the individual navigation
            if (!IsDeepLinkLandingPage(deepLinkNavigationTarget)) //Check if we have reached the landing target
            {
                //Next try going forward in our navigation path
                var navigationResult = await TryNavigateForwardToDeepLinkAsync(deepLinkNavigationTarget);

                // Null means an error, so no back navigation is attempted and processing stops.
                if (!navigationResult.HasValue)
                {
                    return;
                }

                // False means this page could not push toward the target, so it pops itself
                // without animation and lets the page beneath try.
                if (!navigationResult.Value)
                {
                    //Moving forward failed, so try navigating back
                    await CoreMethods.PopPageModel(false, true);
                }

                //After the navigation (forward or backward having happend we can again try to process the DeepLinkNavigationModel
                var topPageModel = AppStateManager.CurrentTopPage.BasePageModel;
                if (topPageModel == this)
                {
                    // Nothing moved, so asking the same page again would not progress.
                    return;
                }
                // The new top page repeats the whole process, popup clearing included; the chain
                // ends when a page is the landing page, reports an error, or navigation leaves the
                // same page on top.
                await topPageModel.TryDeepLinkNavigationAsync(deepLinkNavigationTarget);
            }
        }

        /// <summary>
        /// The default false makes a page pop itself during deep-link processing, which hands the
        /// target back to the page beneath.
        /// </summary>
        protected virtual Task<bool?> TryNavigateForwardToDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            // Return a <code>Task</code> that returns null if deep link processing resulted in an error condition.
            // Return a <code>Task</code> that returns true if this page succeeded in pushing a new page model onto the 
            // navigation stack consistent with the specified deep link.
            // Return a <code>Task</code> that returns false if this page did NOT succeed in pushing a new page to the
            // navigation stack because the page was either not prepared to initiate a push consistent with
            // the specified deep link, or because it failed to initiate the push.

            return Task.FromResult(new bool?(false)); // Returns that no new page was pushed
        }
        /// <summary>
        /// Returns early when the page has already disappeared, mirroring ViewIsAppearing, and sets
        /// ViewState so that the next appearance counts as a reappearance.
        /// </summary>
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            if (ViewState == PageViewState.HasDisappeared)
                return;

            base.ViewIsDisappearing(sender, e);

            ViewState = PageViewState.HasDisappeared;

            // Only popup pages restore the status bar style captured at construction; other pages
            // leave the style for the next appearing page to set.
            if (sender is Rg.Plugins.Popup.Pages.PopupPage)
            {
                ConfigureStatusBar(previousStatusBarStyle);
            }


            PageVisibilityChanging?.Invoke(this, new PageVisibilityChangingEventArgs(GetType(), PageVisibilityChangingState.Disappearing));
            // The other pages are notified before this one stops listening.
            PageVisibilityChanging -= PageModel_PageVisibilityChanging;
        }

        protected virtual void ViewIsFirstAppearing()
        {
            // implement for page models that wish to initiate actions specifically when first
            // appearing.
        }

        protected virtual void ViewIsReappearing()
        {
            // implement for page models that wish to initiate actions when re-appearing after
            // a period of having not been visible.
        }

        /// <summary>
        /// Does nothing when no status bar helper was resolved.
        /// </summary>
        private void ConfigureStatusBar(StatusBarStyle barStyle)
        {
            if (statusBarHelper != null)
            {
                statusBarHelper.SetStatusBarStyle(barStyle);
            }
        }

        /// <summary>
        /// Shows the no-internet alert and returns false when there is no internet access;
        /// otherwise returns true with no alert.
        /// </summary>
        protected async Task<bool> CheckInternetAccess()
        {
            var result = true;

            if (!ConnectivityService.IsInternetAccessAvailable)
            {
                result = false;

                await CoreMethods.DisplayAlert(NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_TITLE, NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_MESSAGE, NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT);
            }
            return result;
        }

        /// <summary>
        /// Insufficient space shows an alert and returns false. Low space still returns true, and
        /// its alert is shown only until the user has acknowledged it once.
        /// </summary>
        protected async Task<bool> CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType storageDemandType)
        {
            var result = storageManager.CheckDiskSpace(storageDemandType);

            if (result.IsDiskSpaceInsufficient)
            {
                await ShowInsufficientDiskSpaceAlertAsync(result);
                return false;
            }

            if (result.IsDiskSpaceLow)
            {
                if (!AppStateManager.HasDiskSpaceLowAlertBeenAcknowledged)
                {
                    await ShowLowDiskSpaceAlertAsync(result);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the same disk check without any alert, for callers that only need the answer.
        /// </summary>
        protected bool IsStorageSpaceSufficient(StorageDemandType storageDemandType)
        {
            var result = storageManager.CheckDiskSpace(storageDemandType);
            return !result.IsDiskSpaceInsufficient;
        }
    }
}
