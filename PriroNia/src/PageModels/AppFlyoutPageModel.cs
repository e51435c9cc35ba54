/*
 * Backs the app's flyout menu. It exposes bindable commands that log an analytics event and then
 * open a browser, reset tutorials, sign out, push a page or close the flyout, along with the
 * signed-in user's display details and a list of the user's past markets. The constructor wires
 * every command and subscribes to past-registration updates and dynamic-settings updates, so the
 * market list and the developer-tools and seller-access flags refresh without a reload. Init and
 * the registration event both rebuild the market list on the main thread, and choosing a market
 * synchronizes its data before pushing its past-activity page. A single cancellation token source
 * field acts as the in-progress flag for that load and is cancelled when the user is
 * deauthenticating.
 */
using PriroNia.Models;
using PriroNia.Models.MarketsPageItems;
using PriroNia.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Common.Constants;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Constants;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class AppFlyoutPageModel : BasePageModel
    {
        private readonly IDataService dataService;
        private readonly IAuthService authService;
        private readonly IAppDynamicSettingsService appDynamicSettingsService;
        private User _SignedInUser;
        private Command _CloseFlyoutCommand;
        private Command _OblaDorAndMoreTappedCommand;
        private Command _HelpAndSupportTappedCommand;
        private Command _GiveFeedbackTappedCommand;
        private Command _ResetTutorialsCommand;
        private Command _SignOutCommand;
        private bool _ShouldShowDeveloperTools;
        private Command _ShowDevelopmentToolsCommand;
        private Command _MarketSelectedCommand;
        private Command _SellerAccessTappedCommand;
        private bool _ShouldShowSellerAccess;
        private double _PastMarketsHeightRequest;
        /// <summary>
        /// Starts as an empty list so bindings never see null before SetupPastMarkets runs; each
        /// rebuild assigns a new list rather than mutating this one.
        /// </summary>
        private List<BuyerMarketItem> _MarketActivities = new List<BuyerMarketItem>();
        private bool _HasMarketActivity;

        private readonly ITimeProfilerService timeProfilerService;
        /// <summary>
        /// Non-null only while a market synchronization is running; OnSelectMarketAsync and
        /// LoadMarketDataAsync check it to drop extra selections, and OnUserDeauthenticatingAsync
        /// cancels through it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourceForLoadingMarketData;

        public AppFlyoutPageModel(IAppStateManager appStateManager,
                                  IDataService dataService,
                                  IAuthService authService,
                                  IConnectivity connectivityService,
                                  IExternalLoggingService externalLoggingService,
                                  IAppServices appServices,
                                  IAnalyticsService analyticsService,
                                  IAppDynamicSettingsService appDynamicSettingsService,
                                  IUserPreferences userPreferences,
                                  ITimeProfilerService timeProfilerService,
                                  IInAppReviewService reviewService,
                                  IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            this.dataService = dataService;
            this.authService = authService;
            this.timeProfilerService = timeProfilerService;
            this.appDynamicSettingsService = appDynamicSettingsService;

            // Guests get no user object, so the display properties below fall back to guest text;
            // only a registered user is kept.
            SignedInUser = IsUserSignedInAsGuest ? null : appStateManager.CurrentSignedInUser;
            // Flags are computed once here and again whenever SettingsUpdated fires, which is
            // subscribed at the end of the constructor.
            this.SetServiceFlags();


            // Keeps the past-markets list current when registrations change; the handler simply
            // rebuilds the whole list.
            dataService.GetBuyerMarketService().BuyerPastMarketRegistrationsUpdated += BuyerMarketService_BuyerPastMarketRegistrationsUpdated;

            this.CloseFlyoutCommand = new Command(() =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "hamburger menu closed");
                this.CloseFlyout();
            });

            this.OblaDorAndMoreTappedCommand = new Command(() =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "wholesaleplus.example button pressed");
                // The address is built by prefixing OblaDorAndMoreLinkText with the scheme and
                // www; the launch is not awaited, so the flyout closes straight away.
                Browser.OpenAsync($"https://www.{this.OblaDorAndMoreLinkText}", BrowserLaunchMode.External);
                this.CloseFlyout();
            });

            this.HelpAndSupportTappedCommand = new Command(async () =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "help & support button pressed");
                await this.OnGetHelpClickedAsync();
                this.CloseFlyout();
            });

            this.GiveFeedbackTappedCommand = new Command(async () =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "give feedback button pressed");
                await Browser.OpenAsync(WebConstants.MobileAppFeedbackUrl, BrowserLaunchMode.External);
                this.CloseFlyout();
            });

            this.ResetTutorialsCommand = new Command(async () =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "reset tutorials pressed");

                // Enum.GetValues covers every member of TutorialType, so no separate list of
                // tutorials has to be kept here.
                foreach (var tutorial in (TutorialType[])Enum.GetValues(typeof(TutorialType)))
                {
                    userPreferences.EnableTutorial(tutorial);
                }

                // The toast shows for 3000 ms, and unlike the other menu actions this one leaves
                // the flyout open.
                await Application.Current.MainPage.DisplayToastAsync("All tutorials reset!", 3000);
            });

            this.SignOutCommand = new Command(async () =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "sign out pressed");
                // The flyout is closed only after SignOutAsync has finished.
                await this.authService.SignOutAsync(this.ScreenContext);
                this.CloseFlyout();
            });

            this.ShowDevelopmentToolsCommand = new Command(async () =>
            {
                // Closes the flyout before pushing the tools page, whereas market navigation
                // closes it inside its main-thread callback.
                this.CloseFlyout();
                await this.CoreMethods.PushPageModel<DevelopmentToolsPageModel>(true);
            });

            this.MarketSelectedCommand = new Command<BuyerMarketItem>(async market =>
            {
                // Taps are ignored while SetupPastMarkets holds IsBusy, so an item from a list
                // that is being rebuilt cannot start a load.
                if (market == null || this.IsBusy)
                {
                    return;
                }
                await this.OnSelectMarketAsync(market);
            });

            this.SellerAccessTappedCommand = new Command(async () =>
            {
                analyticsService.TrackEvent(this.ScreenContext, "seller access pressed");
                // The configuration service may be null; in that case, or when it returns no link,
                // nothing happens and the flyout stays open.
                string link = this.dataService.GetAppConfigurationService()?.GetSellerLink();
                if (link is not null)
                {
                    this.CloseFlyout();
                    await this.CoreMethods.PushPageModel<SellerWebViewPageModel>(new SellerWebViewPageArgs { URL = link, Title = "BETA ACCESS" }, false, true);
                }
            });

            // Lets changed settings toggle the developer-tools and seller-access entries while
            // this page model is alive.
            this.appDynamicSettingsService.SettingsUpdated += (_, _) => this.SetServiceFlags();
        }

        /// <summary>
        /// Recomputes the two menu visibility flags. Seller access needs both a guest sign-in and
        /// the beta flag; for example, a registered user with the flag on still sees no seller
        /// entry.
        /// </summary>
        private void SetServiceFlags()
        {
            this.ShouldShowDeveloperTools = this.appDynamicSettingsService.MenuOptionsFlag;
            this.ShouldShowSellerAccess = this.IsUserSignedInAsGuest && this.appDynamicSettingsService.BetaSellerFunctionalityFlag;
        }

        private async Task OnSelectMarketAsync(BuyerMarketItem buyerMarketItem)
        {
            // A non-null token source means another market is still loading, so a second tap is
            // dropped rather than queued.
            if (this.cancellationTokenSourceForLoadingMarketData is not null)
            {
                return;
            }

            await this.LoadMarketDataAsync(buyerMarketItem);
        }

        /// <summary>
        /// Runs the storage check, marks the item as loading, synchronizes that market's data and
        /// on success queues navigation to its past-activity page. Online it always synchronizes,
        /// passing true as the second argument. Offline it goes ahead only when the market is
        /// already synchronized, and then passes false; otherwise it shows the no-internet alert. A
        /// cancellation ends the load quietly with no navigation.
        /// </summary>
        private async Task LoadMarketDataAsync(BuyerMarketItem buyerMarketItem)
        {
            if (buyerMarketItem is null || this.cancellationTokenSourceForLoadingMarketData is not null)
            {
                return;
            }

            #region load data - safety check

            // When storage is insufficient the method returns before IsLoading is set, so the item
            // never shows as loading.
            bool canNavigateToMarket = await this.CheckIfStorageSpaceSufficientAndAlertAsync(StorageDemandType.NavigateToMarket);
            // The in-progress check is repeated after the awaited storage check, because another
            // selection may have started a load while it was pending.
            if (!canNavigateToMarket || this.cancellationTokenSourceForLoadingMarketData is not null)
            {
                return;
            }

            #endregion

            #region load data

            Device.BeginInvokeOnMainThread(() => buyerMarketItem.IsLoading = true);

            if (!this.ConnectivityService.IsInternetAccessAvailable)
            {
                // Offline, only markets whose data is already synchronized can be opened; for
                // example, a market that was never synchronized falls through to the alert in the
                // else branch.
                if (this.dataService.IsMarketDataSynchronizedOnMainThread(buyerMarketItem.BuyerMarket.MarketId))
                {
                    this.cancellationTokenSourceForLoadingMarketData = new CancellationTokenSource();

                    try
                    {
                        await this.dataService.SynchronizeMarketDataOnMainThreadAsync(buyerMarketItem.BuyerMarket.MarketId, false, this.cancellationTokenSourceForLoadingMarketData.Token);

                        // Navigation is posted to the main thread and not awaited, so the finally
                        // block below can clear the token source before the page push finishes.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await this.NavigateToPastMarketActivityAsync(buyerMarketItem.BuyerMarket);
                        });
                    }
                    catch (OperationCanceledException)
                    {
                        // no exception handling required as cancellation is a result of normal condition 
                    }
                    finally
                    {
                        // Disposing and nulling in finally reopens selection for the next tap even
                        // after a cancellation; without the reset to null, every later tap would
                        // be ignored.
                        this.cancellationTokenSourceForLoadingMarketData.Dispose();
                        this.cancellationTokenSourceForLoadingMarketData = null;
                    }
                }
                else
                {
                    await this.CoreMethods.DisplayAlert(NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_TITLE, NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_MESSAGE, NetworkConnectivityConstants.NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT);
                }
            }
            else
            {
                this.cancellationTokenSourceForLoadingMarketData = new CancellationTokenSource();

                try
                {
                    // Online the second argument is true, unlike the offline path, which passes
                    // false.
                    await this.dataService.SynchronizeMarketDataOnMainThreadAsync(buyerMarketItem.BuyerMarket.MarketId, true, this.cancellationTokenSourceForLoadingMarketData.Token);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.NavigateToPastMarketActivityAsync(buyerMarketItem.BuyerMarket);
                    });
                }
                catch (OperationCanceledException)
                {
                    // no exception handling required as cancellation is a result of normal condition 
                }
                finally
                {
                    this.cancellationTokenSourceForLoadingMarketData.Dispose();
                    this.cancellationTokenSourceForLoadingMarketData = null;
                }
            }

            // Reached after success, after cancellation and after the no-internet alert, so the
            // loading indicator is cleared in each of those cases.
            Device.BeginInvokeOnMainThread(() => buyerMarketItem.IsLoading = false);
            #endregion
        }

        /// <summary>
        /// Wraps the push in a time-profiler event on the main thread. The finally block stops the
        /// event even if the push throws, and the analytics event is logged only after a successful
        /// push.
        /// </summary>
        private async Task NavigateToPastMarketActivityAsync(BuyerMarket buyerMarket)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
           {
               var startEvent = this.timeProfilerService.Start(typeof(MarketsPageModel), nameof(this.NavigateToPastMarketActivityAsync));

               try
               {
                   this.CloseFlyout();
                   var navArgs = new BaseMarketPageNavigationArgs { BuyerMarket = buyerMarket };
                   await this.CoreMethods.PushPageModel<MarketPastActivityPageModel>(navArgs, false, true);
                   this.AnalyticsService.TrackEvent(this.ScreenContext, "market past activity pressed");
               }
               finally
               {
                   this.timeProfilerService.Stop(startEvent);
               }
           });

        }

        /// <summary>
        /// SetupPastMarkets posts its own work to the main thread, so this handler needs no
        /// marshalling.
        /// </summary>
        private void BuyerMarketService_BuyerPastMarketRegistrationsUpdated(object sender, DataStorage.Events.DataUpdatedEventArgs<string> args)
        {
            this.SetupPastMarkets();
        }

        #region Lifecycle Methods

        public override void Init(object initData)
        {
            base.Init(initData);

            // Builds the list when the page is first initialised; later changes arrive through the
            // registration event.
            this.SetupPastMarkets();
        }

        protected override Task<bool?> TryNavigateForwardToDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            // no forward navigation for this page, a null result indicates no special handling is needed
            return Task.FromResult((bool?)null);
        }

        #endregion
        #region Setup Methods

        /// <summary>
        /// Rebuilds MarketActivities from the current user's stored past markets on the main
        /// thread. Guests always get HasMarketActivity false, and their list is left as it is.
        /// IsBusy is held during the rebuild, which blocks MarketSelectedCommand. On any exception
        /// the activity flag is cleared and the error is recorded, and IsBusy is released
        /// afterwards in either case.
        /// </summary>
        private void SetupPastMarkets()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (this.IsUserSignedInAsGuest)
                {
                    this.HasMarketActivity = false;
                    return;
                }

                this.IsBusy = true;

                try
                {
                    // With no current user nothing is rebuilt, and the previous list and height
                    // stay in place.
                    if (this.AppStateManager?.CurrentSignedInUser is not null)
                    {
                        
                        var dataBuyerMarkets = this.dataService.GetBuyerMarketService().GetPastMarketsWithRegistration(this.AppStateManager.CurrentSignedInUser.AppUserId);
                        var buyerMarkets = new List<BuyerMarketItem>();

                        foreach (var dataBuyerMarket in dataBuyerMarkets)
                        {
                            buyerMarkets.Add(new BuyerMarketItem(dataBuyerMarket));
                        }

                        this.MarketActivities.Clear();
                        // A new list instance is assigned because the setter compares with Equals;
                        // changing the old list in place would raise no change for the binding.
                        this.MarketActivities = new List<BuyerMarketItem>(buyerMarkets);

                        // Each row is budgeted 77 units and the height is capped at 230: 2 markets
                        // give 154, 3 give 231, which is clamped to 230, and 0 markets give 0.
                        int minHeightReq = dataBuyerMarkets.Count * 77;
                        this.PastMarketsHeightRequest = minHeightReq > 230 ? 230 : minHeightReq;

                        this.HasMarketActivity = this.MarketActivities.Count != 0;
                    }
                }
                catch (Exception ex)
                {
                    this.HasMarketActivity = false;
                    this.RecordHandleException(ex);
                }

                this.IsBusy = false;
            });
        }

        #endregion

        #region Properties and Commands

        /// <summary>
        /// Setting the user also raises change for UserInitials, UserFullName and UserEmail, which
        /// are derived from it.
        /// </summary>
        public User SignedInUser
        {
            get => this._SignedInUser;
            set
            {
                if (Equals(this._SignedInUser, value))
                {
                    return;
                }

                this._SignedInUser = value;

                this.RaisePropertyChanged(nameof(this.UserInitials));
                this.RaisePropertyChanged(nameof(this.UserFullName));
                this.RaisePropertyChanged(nameof(this.UserEmail));
                this.RaisePropertyChanged(nameof(this.SignedInUser));
            }
        }

        public override string ScreenContext => "hamburger menu";

        public Command CloseFlyoutCommand
        {
            get => this._CloseFlyoutCommand;
            set
            {
                if (Equals(this._CloseFlyoutCommand, value))
                {
                    return;
                }

                this._CloseFlyoutCommand = value;
                this.RaisePropertyChanged(nameof(this.CloseFlyoutCommand));
            }
        }

        public string MibeRelLinkText => "MibeRel.com";
        /// <summary>
        /// Uppercased here and also used as the host part of the browser address in
        /// OblaDorAndMoreTappedCommand.
        /// </summary>
        public string OblaDorAndMoreLinkText => "wholesaleplus.example".ToUpper();

        public Command OblaDorAndMoreTappedCommand
        {
            get => this._OblaDorAndMoreTappedCommand;
            set
            {
                if (Equals(this._OblaDorAndMoreTappedCommand, value))
                {
                    return;
                }

                this._OblaDorAndMoreTappedCommand = value;
                this.RaisePropertyChanged(nameof(this.OblaDorAndMoreTappedCommand));
            }
        }

        public Command HelpAndSupportTappedCommand
        {
            get => this._HelpAndSupportTappedCommand;
            set
            {
                if (Equals(this._HelpAndSupportTappedCommand, value))
                {
                    return;
                }

                this._HelpAndSupportTappedCommand = value;
                this.RaisePropertyChanged(nameof(this.HelpAndSupportTappedCommand));
            }
        }

        public Command GiveFeedbackTappedCommand
        {
            get => this._GiveFeedbackTappedCommand;
            set
            {
                if (Equals(this._GiveFeedbackTappedCommand, value))
                {
                    return;
                }

                this._GiveFeedbackTappedCommand = value;
                this.RaisePropertyChanged(nameof(this.GiveFeedbackTappedCommand));
            }
        }

        public Command ResetTutorialsCommand
        {
            get => this._ResetTutorialsCommand;
            set
            {
                if (Equals(this._ResetTutorialsCommand, value))
                {
                    return;
                }

                this._ResetTutorialsCommand = value;
                this.RaisePropertyChanged(nameof(this.ResetTutorialsCommand));
            }
        }

        public Command SignOutCommand
        {
            get => this._SignOutCommand;
            set
            {
                if (Equals(this._SignOutCommand, value))
                {
                    return;
                }

                this._SignOutCommand = value;
                this.RaisePropertyChanged(nameof(this.SignOutCommand));
            }
        }

        public bool ShouldShowDeveloperTools
        {
            get => this._ShouldShowDeveloperTools;
            set
            {
                if (this._ShouldShowDeveloperTools == value)
                {
                    return;
                }

                this._ShouldShowDeveloperTools = value;
                this.RaisePropertyChanged(nameof(this.ShouldShowDeveloperTools));
            }
        }

        public Command ShowDevelopmentToolsCommand
        {
            get => this._ShowDevelopmentToolsCommand;
            set
            {
                if (Equals(this._ShowDevelopmentToolsCommand, value))
                {
                    return;
                }

                this._ShowDevelopmentToolsCommand = value;
                this.RaisePropertyChanged(nameof(this.ShowDevelopmentToolsCommand));
            }
        }

        public Command MarketSelectedCommand
        {
            get => this._MarketSelectedCommand;
            set
            {
                if (Equals(this._MarketSelectedCommand, value))
                {
                    return;
                }

                this._MarketSelectedCommand = value;
                this.RaisePropertyChanged(nameof(this.MarketSelectedCommand));
            }
        }

        public Command SellerAccessTappedCommand
        {
            get => this._SellerAccessTappedCommand;
            set
            {
                if (Equals(this._SellerAccessTappedCommand, value))
                {
                    return;
                }

                this._SellerAccessTappedCommand = value;
                this.RaisePropertyChanged(nameof(this.SellerAccessTappedCommand));
            }
        }

        public bool ShouldShowSellerAccess
        {
            get => this._ShouldShowSellerAccess;
            set
            {
                if (this._ShouldShowSellerAccess == value)
                {
                    return;
                }

                this._ShouldShowSellerAccess = value;
                this.RaisePropertyChanged(nameof(this.ShouldShowSellerAccess));
            }
        }
        public double PastMarketsHeightRequest
        {
            get => this._PastMarketsHeightRequest;
            set
            {
                if (this._PastMarketsHeightRequest == value)
                {
                    return;
                }

                this._PastMarketsHeightRequest = value;
                this.RaisePropertyChanged(nameof(this.PastMarketsHeightRequest));
            }
        }

        public List<BuyerMarketItem> MarketActivities
        {
            get => this._MarketActivities;
            set
            {
                if (Equals(this._MarketActivities, value))
                {
                    return;
                }

                this._MarketActivities = value;
                this.RaisePropertyChanged(nameof(this.MarketActivities));
            }
        }

        public bool HasMarketActivity
        {
            get => this._HasMarketActivity;
            set
            {
                if (this._HasMarketActivity == value)
                {
                    return;
                }

                this._HasMarketActivity = value;
                this.RaisePropertyChanged(nameof(this.HasMarketActivity));
            }
        }

        /// <summary>
        /// Only the label changes for guests; the command behind it is still SignOutCommand.
        /// </summary>
        public string SignOutText
        {
            get
            {
                if (this.IsUserSignedInAsGuest)
                {
                    return "sign in as registered user";
                }

                return "sign out";
            }
        }

        /// <summary>
        /// Falls back to "G" both for guests and when no user object is held.
        /// </summary>
        public string UserInitials
        {
            get
            {
                if (this.IsUserSignedInAsGuest)
                {
                    return "G";
                }
                if (this.SignedInUser is null)
                {
                    return "G";
                }
                return this.SignedInUser.UserInitials;
            }
        }

        public string UserFullName
        {
            get
            {
                if (this.IsUserSignedInAsGuest || this.SignedInUser is null)
                {
                    return "Guest";
                }
                return this.SignedInUser.FullName;
            }
        }

        /// <summary>
        /// Empty rather than null for guests or when no user is held, so bound labels simply show
        /// nothing.
        /// </summary>
        public string UserEmail
        {
            get
            {
                if (this.IsUserSignedInAsGuest || this.SignedInUser is null)
                {
                    return string.Empty;
                }
                return this.SignedInUser.Email;
            }
        }

        public string AppVersion => AppStateManager.AppVersion;

        #endregion

        #region Helpers

        /// <summary>
        /// Null-conditional, so it does nothing when there is no app state manager or flyout
        /// container.
        /// </summary>
        private void CloseFlyout()
        {
            this.AppStateManager?.FlyoutContainer?.CloseFlyout();
        }

        #endregion

        #region Lifecycle Methods

        /// <summary>
        /// Cancels any market load in flight, which surfaces as OperationCanceledException in
        /// LoadMarketDataAsync and skips navigation. It then closes the flyout and empties the
        /// current list in place.
        /// </summary>
        protected override async Task OnUserDeauthenticatingAsync(object sender, EventArgs e)
        {
            await base.OnUserDeauthenticatingAsync(sender, e);

            this.cancellationTokenSourceForLoadingMarketData?.Cancel();
            this.CloseFlyout();
            this.MarketActivities?.Clear();
        }

        #endregion
    }
}
