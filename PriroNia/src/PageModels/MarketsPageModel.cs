/*
 * Shows the markets available to the buyer and opens a chosen market. Init loads the active
 * markets and subscribes to updates, and InitializeBuyerMarkets rebuilds the list with registered
 * markets first. A market is opened by OnSelectMarketAsync or MarketSelectedCommand, which both go
 * through OnMarketClickedAsync: it checks storage and connectivity, synchronizes the market's
 * data, then pushes the market home page. While SelectedItem is non-null, most other commands do
 * nothing, so one market load runs at a time. Deauthentication cancels a running load, and popping
 * the page removes the update subscription.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Common.Constants;
using PriroNia.Common.Events;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Constants;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Exceptions;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Models.MarketsPageItems;
using PriroNia.Services;
using MvvmHelpers.Commands;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace PriroNia.PageModels
{
    public class MarketsPageModel : BasePageModel
    {
        private readonly IDataService dataService;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly IAuthService authService;
        private readonly ITimeProfilerService timeProfilerService;
        /// <summary>
        /// Upper bound, in milliseconds, on how long the pull-to-refresh spinner may stay on: 5000
        /// ms, even if the refresh has not finished.
        /// </summary>
        private readonly int maximumSpinnerDurationMilliseconds = 5000;
        /// <summary>
        /// Non-null only while a market's data is loading, from its creation until the finally
        /// block that disposes it. OnMarketClickedAsync reads it as a "load in progress" flag, and
        /// deauthentication cancels it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceForLoadingMarketData;
        /// <summary>
        /// Internal guard against overlapping refreshes. It is kept apart from IsRefreshing, which
        /// is the public value raised to the view.
        /// </summary>
        private bool isRefreshInProgress;
        private AsyncCommand hamburgerTappedCommand;

        public AsyncCommand HamburgerTappedCommand
        {
            get => hamburgerTappedCommand;

            set
            {
                if (Equals(hamburgerTappedCommand, value)) return;
                hamburgerTappedCommand = value;
                RaisePropertyChanged(nameof(HamburgerTappedCommand));
            }
        }

        private AsyncCommand<BuyerMarketItem> registerCommand;

        public AsyncCommand<BuyerMarketItem> RegisterCommand
        {
            get => registerCommand;

            set
            {
                if (Equals(RegisterCommand, value)) return;
                registerCommand = value;
                RaisePropertyChanged(nameof(RegisterCommand));
            }
        }

        private AsyncCommand<BuyerMarketItem> showRegistrationSummaryCommand;

        public AsyncCommand<BuyerMarketItem> ShowRegistrationSummaryCommand
        {
            get => showRegistrationSummaryCommand;

            set
            {
                if (Equals(ShowRegistrationSummaryCommand, value)) return;
                showRegistrationSummaryCommand = value;
                RaisePropertyChanged(nameof(ShowRegistrationSummaryCommand));
            }
        }

        private AsyncCommand marketSelectedCommand;

        public AsyncCommand MarketSelectedCommand
        {
            get => marketSelectedCommand;

            set
            {
                if (Equals(marketSelectedCommand, value)) return;
                marketSelectedCommand = value;
                RaisePropertyChanged(nameof(MarketSelectedCommand));
            }
        }

        private AsyncCommand<BuyerMarketItem> selectMarketCommand;

        public AsyncCommand<BuyerMarketItem> SelectMarketCommand
        {
            get => selectMarketCommand;

            set
            {
                if (Equals(SelectMarketCommand, value)) return;
                selectMarketCommand = value;
                RaisePropertyChanged(nameof(SelectMarketCommand));
            }
        }

        private AsyncCommand loginTappedCommand;

        public AsyncCommand LoginTappedCommand
        {
            get => loginTappedCommand;

            set
            {
                if (Equals(loginTappedCommand, value)) return;
                loginTappedCommand = value;
                RaisePropertyChanged(nameof(LoginTappedCommand));
            }
        }

        private ObservableCollection<BaseBuyerMarketItem> buyerMarketItems;

        public ObservableCollection<BaseBuyerMarketItem> BuyerMarketItems
        {
            get => buyerMarketItems;

            private set
            {
                if (Equals(BuyerMarketItems, value)) return;
                buyerMarketItems = value;
                RaisePropertyChanged(nameof(BuyerMarketItems));
            }
        }

        /// <summary>
        /// Serializes InitializeBuyerMarkets, which runs both from Init and from the market
        /// service's update event.
        /// </summary>
        private readonly object buyerMarketItemsLockObject;

        /// <summary>
        /// Typed as object because the list holds BaseBuyerMarketItem values of more than one kind.
        /// Any non-null value makes the tap commands return early.
        /// </summary>
        private object selectedItem;

        public object SelectedItem
        {
            get => selectedItem;

            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        private AsyncCommand refreshUserMarketGroupsCommand;

        public AsyncCommand RefreshUserMarketGroupsCommand
        {
            get => refreshUserMarketGroupsCommand;

            set
            {
                if (Equals(refreshUserMarketGroupsCommand, value)) return;
                refreshUserMarketGroupsCommand = value;
                RaisePropertyChanged(nameof(RefreshUserMarketGroupsCommand));
            }
        }

        private bool isRefreshing;

        public bool IsRefreshing
        {
            get => isRefreshing;

            set
            {
                if (isRefreshing == value) return;
                isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Context string passed with every analytics event and with sign-out from this page.
        /// </summary>
        public override string ScreenContext => "markets page";

        public MarketsPageModel(
            IDataService dataService,
            IConnectivity connectivityService,
            IAppStateManager appStateManager,
            IExternalLoggingService externalLoggingService,
            IPhotoAlbumService photoAlbumService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IAuthService authService,
            IUserPreferences userPreferences,
            ITimeProfilerService timeProfilerService,
            IInAppReviewService reviewService,
            IStorageManager storageManager) : base(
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
            this.dataService = dataService;
            this.photoAlbumService = photoAlbumService;
            this.authService = authService;
            this.timeProfilerService = timeProfilerService;
            // Applies the dark status bar style to this page.
            statusBarStyle = StatusBarStyle.Dark;
            HamburgerTappedCommand = new AsyncCommand(OnHamburgerTappedAsync);
            RegisterCommand = new AsyncCommand<BuyerMarketItem>(OnRegisterClickedAsync);
            ShowRegistrationSummaryCommand = new AsyncCommand<BuyerMarketItem>(OnShowRegistrationSummaryCommandAsync);
            MarketSelectedCommand = new AsyncCommand(OnMarketClickedAsync);
            SelectMarketCommand = new AsyncCommand<BuyerMarketItem>(OnSelectMarketAsync);
            LoginTappedCommand = new AsyncCommand(OnLoginTappedAsync);
            RefreshUserMarketGroupsCommand = new AsyncCommand(OnUserMarketsRefreshAsync);
            BuyerMarketItems = new ObservableCollection<BaseBuyerMarketItem>();
            // Navigation to this screen is tracked once, when the page model is constructed.
            analyticsService.TrackScreenNavigation(ScreenContext);
            this.buyerMarketItemsLockObject = new object();
        }

        protected override async Task OnUserDeauthenticatingAsync(object sender, EventArgs e)
        {
            await base.OnUserDeauthenticatingAsync(sender, e);
            // Cancelling the running load makes its synchronize call throw
            // OperationCanceledException. OnMarketClickedAsync swallows that and resets its state,
            // so the market is not opened after sign-out.
            cancellationTokenSourceForLoadingMarketData?.Cancel();
            BuyerMarketItems.Clear();
        }

        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);
            // Removes the handler added in Init, so later updates from the market service no
            // longer rebuild this page's list.
            dataService.GetBuyerMarketService().ActiveBuyerMarketsUpdated -= BuyerMarketService_ActiveBuyerMarketsUpdated;
        }

        private Task OnHamburgerTappedAsync()
        {
            // A market is being opened, so the flyout is not opened on top of it.
            if (SelectedItem != null)
            {
                return Task.CompletedTask;
            }
            AppStateManager.FlyoutContainer.OpenFlyout();
            return Task.CompletedTask;
        }

        private async Task OnUserMarketsRefreshAsync()
        {
            // Ignored while another refresh runs or a market is being opened, so refreshes never
            // overlap a market load.
            if (isRefreshInProgress || SelectedItem != null)
            {
                return;
            }
            try
            {
                isRefreshInProgress = true;
                using var cancellationTokenSource = new CancellationTokenSource();
                // The delay is not awaited. Its continuation clears both flags either after 5000
                // ms or as soon as the delay is cancelled below, because no continuation options
                // are passed. If the refresh throws, Cancel is skipped and the finally block
                // clears the flags instead.
                Task.Delay(maximumSpinnerDurationMilliseconds, cancellationTokenSource.Token).ContinueWith(t =>
                {
                    IsRefreshing = false;
                    isRefreshInProgress = false;
                });
                await dataService.RefreshMarketsAsync();
                cancellationTokenSource.Cancel();
            }
            catch (Exception exception)
            {
                // Refresh failures are logged, not shown to the user.
                ExternalLoggingService.RecordHandledException(exception);
            }
            finally
            {
                IsRefreshing = false;
                isRefreshInProgress = false;
            }
        }

        private async Task OnRegisterClickedAsync(BuyerMarketItem buyerMarketItem)
        {
            if (SelectedItem != null)
            {
                return;
            }
            // A market with a null or empty registration link shows an alert instead of opening
            // the browser.
            if (string.IsNullOrEmpty(buyerMarketItem.BuyerMarket.Market.RegistrationLink))
            {
                await CoreMethods.DisplayAlert(
                    "Error",
                    "Registration information is not available right now.",
                    "Cancel");
            }
            else
            {
                // Opens the registration link in the device's external browser. The analytics
                // event is sent only after the browser call returns.
                await Browser.OpenAsync(
                    buyerMarketItem.BuyerMarket.Market.RegistrationLink,
                    BrowserLaunchMode.External);
                AnalyticsService.TrackMarketEvent(
                    ScreenContext,
                    "register to attend market",
                    buyerMarketItem.BuyerMarket);
            }
        }

        private async Task OnShowRegistrationSummaryCommandAsync(BuyerMarketItem buyerMarketItem)
        {
            if (SelectedItem != null)
            {
                return;
            }
            // Passes the whole BuyerMarket as the popup's init data.
            await CoreMethods.PushPopupPageModel<RegistrationSummaryPageModel>(buyerMarketItem.BuyerMarket);
            AnalyticsService.TrackMarketEvent(
                ScreenContext,
                "badge button pressed",
                buyerMarketItem.BuyerMarket);
        }

        private async Task OnSelectMarketAsync(BuyerMarketItem buyerMarketItem)
        {
            // The timing event is started before the guard, so early returns are still measured
            // and stopped in the finally block.
            TimeProfileEvent startEvent = timeProfilerService.Start(GetType(), nameof(OnSelectMarketAsync));
            try
            {
                if (SelectedItem != null)
                {
                    return;
                }
                // Setting SelectedItem claims the single market load slot before
                // OnMarketClickedAsync runs its checks.
                SelectedItem = buyerMarketItem;
                await OnMarketClickedAsync();
            }
            finally
            {
                timeProfilerService.Stop(startEvent);
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        protected override async Task<bool?> TryNavigateForwardToDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            // The deep link target is recorded with the timing event.
            TimeProfileEvent startEvent = timeProfilerService.Start(GetType(), nameof(TryNavigateForwardToDeepLinkAsync), deepLinkNavigationTarget);
            try
            {
                // OnMarketClickedAsync drops the selection while the flyout page is presented, so
                // the flyout is closed before a market is selected.
                if (AppStateManager.FlyoutContainer.IsFlyoutOpen)
                {
                    AppStateManager.FlyoutContainer.CloseFlyout();
                }
                // The first item whose MarketId matches is opened. The method returns true even if
                // OnSelectMarketAsync returned early because a market was already selected.
                foreach (BaseBuyerMarketItem baseBuyerMarketItem in BuyerMarketItems)
                {
                    if (baseBuyerMarketItem is BuyerMarketItem buyerMarketItem &&
                        buyerMarketItem.BuyerMarket.MarketId == deepLinkNavigationTarget.MarketId)
                    {
                        await OnSelectMarketAsync(buyerMarketItem);
                        return true;
                    }
                }
                // Reached only when no listed market has the target MarketId, for example while
                // the list is still empty.
                throw new InvalidDeepLinkException(
                    $"could not navigate to the Market because no market was found with MarketId: {deepLinkNavigationTarget.MarketId}");
            }
            finally
            {
                timeProfilerService.Stop(startEvent);
            }
        }

        private async Task OnMarketClickedAsync()
        {
            // Every return path below, including the early ones, stops this timing event in the
            // outer finally block.
            TimeProfileEvent startEvent = timeProfilerService.Start(GetType(), nameof(OnMarketClickedAsync));
            try
            {
                // Returns without changes when nothing is selected or another market's data is
                // already loading.
                if (SelectedItem == null ||
                    cancellationTokenSourceForLoadingMarketData != null)
                {
                    return;
                }
                // A refresh or the flyout clears the selection so it does not block the other
                // commands.
                if (isRefreshInProgress ||
                    ((CurrentPage.Parent?.Parent as FlyoutPage)?.IsPresented ?? false))
                {
                    SelectedItem = null;
                    return;
                }
                // An exact type match is required. A selected item of any other
                // BaseBuyerMarketItem kind is deselected and ignored.
                if (SelectedItem.GetType() != typeof(BuyerMarketItem))
                {
                    SelectedItem = null;
                    return;
                }
                // The load slot is checked again after this await, because another call may have
                // started a load while the storage alert was pending.
                bool canNavigateToMarket =
                    await CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType.NavigateToMarket);
                if (!canNavigateToMarket || cancellationTokenSourceForLoadingMarketData != null)
                {
                    SelectedItem = null;
                    return;
                }
                // This cast cannot fail, because the exact type was checked above.
                BuyerMarketItem buyerMarketItem = (BuyerMarketItem) SelectedItem;

                // Queued to the main thread, so the loading indicator may appear slightly after
                // this line runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    buyerMarketItem.IsLoading = true;
                });

                // Offline, a market can still be opened if its data is already synchronized. This
                // branch passes false where the online branch passes true.
                if (!ConnectivityService.IsInternetAccessAvailable && dataService.IsMarketDataSynchronizedOnMainThread(buyerMarketItem.BuyerMarket.MarketId))
                {
                    // A new source is created per load so deauthentication can cancel exactly this
                    // one.
                    cancellationTokenSourceForLoadingMarketData = new CancellationTokenSource();
                    try
                    {
                        await dataService.SynchronizeMarketDataOnMainThreadAsync(
                            buyerMarketItem.BuyerMarket.MarketId,
                            false,
                            cancellationTokenSourceForLoadingMarketData.Token);
                        await NavigateToMarketAsync(buyerMarketItem.BuyerMarket);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        // The source is disposed and nulled so the next tap passes the load guard.
                        // SelectedItem is cleared so the other commands work again, whether
                        // navigation succeeded, failed or was cancelled.
                        cancellationTokenSourceForLoadingMarketData.Dispose();
                        cancellationTokenSourceForLoadingMarketData = null;
                        SelectedItem = null;
                        buyerMarketItem.IsLoading = false;
                    }
                }
                else if (!ConnectivityService.IsInternetAccessAvailable)
                {
                    // Offline with no synchronized data: only an alert is shown, and the selection
                    // is released so the user can try again.
                    await CoreMethods.DisplayAlert(
                        NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_TITLE,
                        NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_MESSAGE,
                        NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT);
                    SelectedItem = null;
                }
                else
                {
                    cancellationTokenSourceForLoadingMarketData = new CancellationTokenSource();
                    long storageUsedBytes = storageManager.GetRemainingStorageBytes();
                    try
                    {
                        await dataService.SynchronizeMarketDataOnMainThreadAsync(
                            buyerMarketItem.BuyerMarket.MarketId,
                            true,
                            cancellationTokenSourceForLoadingMarketData.Token);
                        long storageRemainingBytes = storageManager.GetRemainingStorageBytes();
                        await NavigateToMarketAsync(buyerMarketItem.BuyerMarket);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        cancellationTokenSourceForLoadingMarketData.Dispose();
                        cancellationTokenSourceForLoadingMarketData = null;
                        SelectedItem = null;
                        buyerMarketItem.IsLoading = false;
                    }
                }
                // The loading indicator is cleared on the main thread on every path that reached
                // this point, including the no-access branch, which has no finally block to
                // reset it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    buyerMarketItem.IsLoading = false;
                });
            }
            finally
            {
                timeProfilerService.Stop(startEvent);
            }
        }

        private async Task NavigateToMarketAsync(BuyerMarket buyerMarket)
        {
            // The whole navigation, including its timing event, runs on the main thread, since it
            // authorizes the photo album and pushes a page.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                TimeProfileEvent startEvent = timeProfilerService.Start(typeof(MarketsPageModel), nameof(NavigateToMarketAsync));
                try
                {
                    // Photo album authorization is awaited first. The current market is set in
                    // AppStateManager before the market home page is pushed with the BuyerMarket
                    // as its navigation args.
                    await photoAlbumService.Authorize();
                    AppStateManager.SetCurrentMarket(buyerMarket);
                    BaseMarketPageNavigationArgs baseMarketPageNavigationArgs = new BaseMarketPageNavigationArgs()
                    {
                        BuyerMarket = buyerMarket
                    };
                    await CoreMethods.PushPageModel<MarketHomeTabbedPageModel>(baseMarketPageNavigationArgs);
                    // The "select a market" event is tracked only after the push completes without
                    // throwing.
                    AnalyticsService.TrackMarketEvent(ScreenContext, "select a market", buyerMarket);
                }
                finally
                {
                    timeProfilerService.Stop(startEvent);
                }
            });
        }

        private async Task OnLoginTappedAsync()
        {
            // Like the other taps, ignored while a market is being opened.
            if (SelectedItem != null)
            {
                return;
            }
            // Tapping login on this page signs the current user out, passing this page's context.
            await authService.SignOutAsync(ScreenContext);
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // IsBusy is set only around the synchronous load below.
            IsBusy = true;
            IBuyerMarketService buyerMarketService = dataService.GetBuyerMarketService();
            // Subscribing before the first read means an update raised in between still rebuilds
            // the list.
            buyerMarketService.ActiveBuyerMarketsUpdated += BuyerMarketService_ActiveBuyerMarketsUpdated;
            // A null user id is passed through when no user is signed in.
            IList<BuyerMarket> buyerMarkets = buyerMarketService.GetActiveMarkets(
                AppStateManager.CurrentSignedInUser?.AppUserId);
            InitializeBuyerMarkets(buyerMarkets);
            IsBusy = false;
            IsRefreshing = false;
        }

        /// <summary>
        /// Every update replaces the whole list with the event's DataList.
        /// </summary>
        private void BuyerMarketService_ActiveBuyerMarketsUpdated(object sender, DataListUpdatedEventArgs<BuyerMarket> args)
        {
            InitializeBuyerMarkets(args.DataList);
        }

        private void InitializeBuyerMarkets(ICollection<BuyerMarket> buyerMarkets)
        {
            // Clear and the Adds run as one locked unit, so two rebuilds cannot interleave their
            // items.
            lock (buyerMarketItemsLockObject)
            {
                List<BuyerMarket> registeredBuyerMarkets = new List<BuyerMarket>();
                List<BuyerMarket> unregisteredBuyerMarkets = new List<BuyerMarket>();
                // Splits the markets into two groups and keeps the source order within each group.
                // For example, [A unregistered, B registered, C unregistered] becomes B, A, C.
                foreach (BuyerMarket buyerMarket in buyerMarkets)
                {
                    if (buyerMarket.IsUserRegistered)
                    {
                        registeredBuyerMarkets.Add(buyerMarket);
                    }
                    else
                    {
                        unregisteredBuyerMarkets.Add(buyerMarket);
                    }
                }
                // The existing collection is cleared and refilled rather than replaced, so the
                // bound collection instance stays the same.
                BuyerMarketItems.Clear();
                foreach (BuyerMarket buyerMarket in registeredBuyerMarkets)
                {
                    BuyerMarketItems.Add(new BuyerMarketItem(buyerMarket));
                }
                // The registered list is tracked on every rebuild, including when it is empty.
                AnalyticsService.TrackUserMarketRegistrations(ScreenContext, registeredBuyerMarkets);
                foreach (BuyerMarket buyerMarket in unregisteredBuyerMarkets)
                {
                    BuyerMarketItems.Add(new BuyerMarketItem(buyerMarket));
                }
            }
        }

        protected override void OnNetworkAccessChanged(object sender, NetworkAccessChangedEventArgs e)
        {
            // Maps the new access state to a toast message.
            string message = e.IsInternetAccessAvailable switch
            {
                true => "App reconnected to internet",
                false => "App lost connection to internet"
            };
            // The toast shows for 3000 ms on the app's main page and is not awaited, so this
            // handler returns at once.
            VisualElementExtension.DisplayToastAsync(Application.Current.MainPage, message, 3000);
        }
    }
}
