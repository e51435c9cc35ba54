/*
 * Drives the market home screen by exposing change-notifying flags and commands for binding, a
 * short list of market plans, and titles derived from the current buyer market. The constructor
 * wires each command to a handler and subscribes to the add, update and remove events of the
 * market-plan service. While the view is shown, those events refresh the plan list at once; while
 * it is hidden, they set a flag that ViewIsReappearing consumes. Init loads the plan list and
 * decides whether the log-in link or the register section shows. The navigation handlers push page
 * models, open a browser or hand off to the scan helpers.
 */
using EvsaVia.OblaDor.Realm;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using PriroNia.Services;
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = MvvmHelpers.Commands.Command;

namespace PriroNia.ViewModels
{
    public class MarketHomeViewModel : BaseMarketViewModel
    {
        /// <summary>
        /// Used to reach the market-plan and showroom services, both for loading plans and for
        /// looking up exhibitors.
        /// </summary>
        private readonly IDataService dataService;
        private readonly IAuthService authService;
        /// <summary>
        /// Set when a plan event arrives while the view has disappeared, so the refresh waits for
        /// ViewIsReappearing instead of rebuilding a list nobody sees. It is cleared there once the
        /// refresh is done.
        /// </summary>
        private bool didReceiveMarketPlansUpdated;

        /// <summary>
        /// Like every bindable property here, the setter returns early on an equal value, so no
        /// PropertyChanged fires for an assignment that changes nothing.
        /// </summary>
        public bool ShouldShowRegisterSection
        {
            get => shouldShowRegisterSection;
            set
            {
                if (shouldShowRegisterSection == value)
                {
                    return;
                }

                shouldShowRegisterSection = value;
                RaisePropertyChanged(nameof(ShouldShowRegisterSection));
            }
        }

        public bool ShouldShowLogInNow
        {
            get => shouldShowLogInNow;
            set
            {
                if (shouldShowLogInNow == value)
                {
                    return;
                }

                shouldShowLogInNow = value;
                RaisePropertyChanged(nameof(ShouldShowLogInNow));
            }
        }

        public bool HasMarketPlan
        {
            get => hasMarketPlan;
            set
            {
                if (hasMarketPlan == value)
                {
                    return;
                }

                hasMarketPlan = value;
                RaisePropertyChanged(nameof(HasMarketPlan));
            }
        }

        public bool ShowRecentVisits
        {
            get => showRecentVisits;
            set
            {
                if (showRecentVisits == value)
                {
                    return;
                }

                showRecentVisits = value;
                RaisePropertyChanged(nameof(ShowRecentVisits));
            }
        }

        /// <summary>
        /// UpdatePlanItems replaces the whole collection rather than editing it, so bindings see a
        /// PropertyChanged for this property instead of collection-change events. Equals compares
        /// references here, so assigning a new instance always notifies.
        /// </summary>
        public ObservableCollection<MarketPlanModel> MarketPlanItems
        {
            get => marketPlanItems;
            set
            {
                if (Equals(MarketPlanItems, value))
                {
                    return;
                }

                marketPlanItems = value;
                RaisePropertyChanged(nameof(MarketPlanItems));
            }
        }

        public Command QuickSearchTappedCommand
        {
            get => quickSearchTappedCommand;
            set
            {
                if (Equals(quickSearchTappedCommand, value))
                {
                    return;
                }

                quickSearchTappedCommand = value;
                RaisePropertyChanged(nameof(QuickSearchTappedCommand));
            }
        }

        public AsyncCommand ShowRegisterNowCommand
        {
            get => showRegisterNowCommand;
            set
            {
                if (Equals(showRegisterNowCommand, value))
                {
                    return;
                }

                showRegisterNowCommand = value;
                RaisePropertyChanged(nameof(ShowRegisterNowCommand));
            }
        }

        public AsyncCommand<DisplayAttribute> OpenMarketInfoCommand
        {
            get => openMarketInfoCommand;
            set
            {
                if (Equals(OpenMarketInfoCommand, value))
                {
                    return;
                }

                openMarketInfoCommand = value;
                RaisePropertyChanged(nameof(OpenMarketInfoCommand));
            }
        }

        public AsyncCommand ScanAndSnapTappedCommand
        {
            get => scanAndSnapTappedCommand;
            set
            {
                if (Equals(scanAndSnapTappedCommand, value))
                {
                    return;
                }

                scanAndSnapTappedCommand = value;
                RaisePropertyChanged(nameof(ScanAndSnapTappedCommand));
            }
        }

        public AsyncCommand StartScanningToBeginCommand
        {
            get => startScanningToBeginCommand;
            set
            {
                if (Equals(startScanningToBeginCommand, value))
                {
                    return;
                }

                startScanningToBeginCommand = value;
                RaisePropertyChanged(nameof(StartScanningToBeginCommand));
            }
        }

        public AsyncCommand ScanTappedCommand
        {
            get => scanTappedCommand;
            set
            {
                if (Equals(scanTappedCommand, value))
                {
                    return;
                }

                scanTappedCommand = value;
                RaisePropertyChanged(nameof(ScanTappedCommand));
            }
        }

        public AsyncCommand<MarketPlanModel> PlanItemTappedCommand
        {
            get => planItemTappedCommand;
            set
            {
                if (Equals(PlanItemTappedCommand, value))
                {
                    return;
                }

                planItemTappedCommand = value;
                RaisePropertyChanged(nameof(PlanItemTappedCommand));
            }
        }

        public Command ShowMarketPlannerCommand
        {
            get => showMarketPlannerCommand;
            set
            {
                if (Equals(showMarketPlannerCommand, value))
                {
                    return;
                }

                showMarketPlannerCommand = value;
                RaisePropertyChanged(nameof(ShowMarketPlannerCommand));
            }
        }

        public AsyncCommand ShowLogInNowCommand
        {
            get => showLogInNowCommand;
            set
            {
                if (Equals(showLogInNowCommand, value))
                {
                    return;
                }

                showLogInNowCommand = value;
                RaisePropertyChanged(nameof(ShowLogInNowCommand));
            }
        }

        public override string ScreenContext => "market home view";

        /// <summary>
        /// True only when a buyer market exists, it has no concurrent market and the user is not
        /// registered. A null market gives false rather than throwing.
        /// </summary>
        public bool ShouldSetTitleRightMargin => !(BuyerMarket is null) && !BuyerMarket.HasConcurrentMarket && !IsUserRegistered;

        public string MarketName => BuyerMarket?.ChannelName.ToUpper();
        /// <summary>
        /// Null when the buyer market, its market or the concurrent market is missing. Otherwise it
        /// is the concurrent market name in upper case, except that one name, matched
        /// case-insensitively, is shown as FORMAL MARKETS.
        /// </summary>
        public string ConcurrentMarketName
        {
            get
            {
                if (BuyerMarket?.Market?.ConcurrentMarket is null)
                {
                    return null;
                }
                else
                {
                    return string.Compare(BuyerMarket.Market.ConcurrentMarket.Name, "vowaug2023", true) == 0 ? "Formal Markets".ToUpper() : BuyerMarket.Market.ConcurrentMarket.Name.ToUpper();
                }
            }
        }

        /// <summary>
        /// With a concurrent market, the title joins the channel name and a fixed label, so the
        /// channel name Foo gives "Foo &amp; Formal Markets". Otherwise it is the channel name
        /// alone, and null when there is no market.
        /// </summary>
        public string PageTitle
        {

            get
            {
                if (BuyerMarket is null)
                {
                    return null;
                }
                return BuyerMarket.HasConcurrentMarket ? $"{BuyerMarket?.ChannelName} & Formal Markets" : BuyerMarket?.ChannelName;
            }
        }

        public string MarketCityUpper => this.BuyerMarket?.ChannelName.ToUpper();


        /// <summary>
        /// Upper bound on how many plans UpdatePlanItems puts into MarketPlanItems.
        /// </summary>
        private const int numberOfPlanItemsToDisplay = 5;

        private bool shouldShowRegisterSection;
        private bool shouldShowLogInNow;
        private bool hasMarketPlan;
        private bool showRecentVisits;
        private ObservableCollection<MarketPlanModel> marketPlanItems;
        private Command quickSearchTappedCommand;
        private AsyncCommand showRegisterNowCommand;
        private AsyncCommand<DisplayAttribute> openMarketInfoCommand;
        private AsyncCommand scanAndSnapTappedCommand;
        private AsyncCommand startScanningToBeginCommand;
        private AsyncCommand scanTappedCommand;
        private AsyncCommand<MarketPlanModel> planItemTappedCommand;
        private Command showMarketPlannerCommand;
        private AsyncCommand showLogInNowCommand;

        public MarketHomeViewModel(
            IDataService dataService,
            IAuthService authService,
            IExternalLoggingService externalLoggingService,
            IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IAnalyticsService analyticsService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IShowroomService showroomService,
            IHapticsHelper hapticsHelper,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService)
            : base(
                  appStateManager,
                  connectivityService,
                  analyticsService,
                  cameraService,
                  photoAlbumService,
                  dataService,
                  showroomService,
                  hapticsHelper,
                  externalLoggingService,
                  userPreferences,
                  reviewService)
        {
            this.dataService = dataService;
            this.authService = authService;

            // Commands
            ShowRegisterNowCommand = new AsyncCommand(OnShowRegisterNowModalAsync, ShouldAllowNavigation);
            // Most commands pass ShouldAllowNavigation as their can-execute check.
            // QuickSearchTappedCommand, ShowLogInNowCommand and ShowMarketPlannerCommand have
            // none, and StartScanningToBeginCommand reuses the scan-and-snap handler.
            QuickSearchTappedCommand = new Command(OnQuickSearchTapped);
            OpenMarketInfoCommand = new AsyncCommand<DisplayAttribute>(OnOpenMarketInfoAsync, ShouldAllowNavigation);
            ScanAndSnapTappedCommand = new AsyncCommand(OnScanAndSnapTappedAsync, ShouldAllowNavigation);
            StartScanningToBeginCommand = new AsyncCommand(OnScanAndSnapTappedAsync, ShouldAllowNavigation);
            ScanTappedCommand = new AsyncCommand(OnScanTappedCommandAsync, ShouldAllowNavigation);
            PlanItemTappedCommand = new AsyncCommand<MarketPlanModel>(OnPlanItemTappedAsync, ShouldAllowNavigation);
            // Starts empty so bindings have a collection before Init fills it.
            MarketPlanItems = new ObservableCollection<MarketPlanModel>();
            ShowLogInNowCommand = new AsyncCommand(OnShowLogInNowTappedAsync);
            ShowMarketPlannerCommand = new Command(OnShowMarketPlanner);

            // Event handlers
            var marketPlanService = dataService.GetMarketPlanService();
            // All three plan events lead into HandleMarketPlanModelChanged, which ignores the
            // event arguments and rebuilds the list from the service.
            marketPlanService.MarketPlanModelAdded += MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated += MarketPlanService_MarketPlanModelChanged;
            marketPlanService.MarketPlanModelRemoved += MarketPlanService_MarketPlanModelRemoved;
        }

        private void MarketPlanService_MarketPlanModelAdded(object sender, MarketPlanModelAddedEventArgs e)
        {
            HandleMarketPlanModelChanged();
        }

        private void MarketPlanService_MarketPlanModelRemoved(object sender, MarketPlanModelRemovedEventArgs args)
        {
            HandleMarketPlanModelChanged();
        }

        private void MarketPlanService_MarketPlanModelChanged(object sender, DataUpdatedEventArgs<MarketPlanModel> args)
        {
            HandleMarketPlanModelChanged();
        }

        /// <summary>
        /// While the view has disappeared, only the flag is set. In any other view state, the list
        /// is rebuilt immediately.
        /// </summary>
        private void HandleMarketPlanModelChanged()
        {
            if (ViewState == PageViewState.HasDisappeared)
            {
                didReceiveMarketPlansUpdated = true;
            }
            else
            {
                UpdatePlanItems();
            }
        }

        /// <summary>
        /// The log-in link works by signing the current session out through the auth service, after
        /// recording an analytics event.
        /// </summary>
        private async Task OnShowLogInNowTappedAsync()
        {
            AnalyticsService.TrackEvent(ScreenContext, "market home page login link tapped");
            await authService.SignOutAsync(ScreenContext);
        }

        /// <summary>
        /// Switches to the plan tab of the tabbed view instead of pushing a page.
        /// </summary>
        private void OnShowMarketPlanner()
        {
            NavigateToTab(TabbedViewIndices.MarketPlanViewIndex);
        }

        /// <summary>
        /// This is an async void override. The base hook runs first, then the home tutorial is
        /// shown, and the caller cannot await either step.
        /// </summary>
        protected override async void ViewHasAppeared()
        {
            base.ViewHasAppeared();
            await ShowTutorial(TutorialType.Home);
        }

        /// <summary>
        /// Returns silently when the model or its plan is null, or when the showroom service finds
        /// no exhibitor for it. Otherwise it pushes the showroom details page with the current
        /// market and that exhibitor.
        /// </summary>
        public async Task OnPlanItemTappedAsync(MarketPlanModel marketPlanModel)
        {
            if (marketPlanModel?.MarketPlan is null)
            {
                return;
            }
            var exhibitorInfo = dataService.GetShowroomService().GetExhibitor(marketPlanModel);
            if (exhibitorInfo is null)
            {
                return;
            }
            var nav = new BaseMarketPageNavigationArgs
            {
                BuyerMarket = BuyerMarket,
                Brand = exhibitorInfo
            };
            await this.PushPageModel<ShowroomDetailsPageModel>(nav);
        }

        private void OnQuickSearchTapped()
        {
            AppStateManager.NavigateToBrandDirectory(true);
        }

        public async Task OnShowRegisterNowModalAsync()
        {
            await this.PushPopupPageModel<RegisterNowPageModel>(BuyerMarket, true);
        }

        /// <summary>
        /// A null or empty TextUrl shows an error alert instead of opening anything. A URL that is
        /// present opens in the external browser rather than inside the app.
        /// </summary>
        public async Task OnOpenMarketInfoAsync(DisplayAttribute marketInfo)
        {
            if (string.IsNullOrEmpty(marketInfo.TextUrl))
            {
                await DisplayAlert("Error", "There isn’t any market information.", "Cancel");
                return;
            }

            await Browser.OpenAsync(marketInfo.TextUrl, BrowserLaunchMode.External);
        }

        /// <summary>
        /// Does nothing without a buyer market. Otherwise it hands the market, and an analytics
        /// event naming this screen, to the camera navigation helper.
        /// </summary>
        public async Task OnScanAndSnapTappedAsync()
        {
            if (BuyerMarket is null)
            {
                return;
            }

            var analyticsEvent = new AnalyticsEvent { ScreenName = ScreenContext, EventName = "snap & scan button pressed" };
            await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, analyticsEvent);
        }

        /// <summary>
        /// Same shape as the scan-and-snap handler, but it targets the QR scanner and uses its own
        /// event name.
        /// </summary>
        public async Task OnScanTappedCommandAsync()
        {
            if (this.BuyerMarket is null)
            {
                return;
            }

            var analyticsEvent = new AnalyticsEvent { ScreenName = ScreenContext, EventName = "quick search scan button pressed" };
            await scanAndSnapNavigationHelper.TryNavigateToQrScannerAsync(this.BuyerMarket, analyticsEvent);
        }

        /// <summary>
        /// This is an async void override with nothing awaited. UpdatePlanItems reads
        /// BuyerMarket.MarketId when the user is registered, so BuyerMarket must be set once
        /// base.Init returns.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            UpdatePlanItems();
            AnalyticsService.TrackScreenMarketInfo("market home view", BuyerMarket);
            IsBusy = false;
            // When registration is required, a guest sees the log-in link, a non-guest who is not
            // registered sees the register section, and a registered non-guest sees neither. When
            // registration is not required, both flags keep their current values.
            if (DoesMarketRequireRegistration)
            {
                this.ShouldShowLogInNow = this.IsUserSignedInAsGuest;
                this.ShouldShowRegisterSection = !this.IsUserSignedInAsGuest && !this.IsUserRegistered;
            }
        }

        /// <summary>
        /// Consumes the deferred-refresh flag by clearing it and rebuilding the list once, so
        /// several events received while hidden cost only a single rebuild.
        /// </summary>
        protected override void ViewIsReappearing()
        {
            base.ViewIsReappearing();
            if (didReceiveMarketPlansUpdated)
            {
                didReceiveMarketPlansUpdated = false;
                UpdatePlanItems();
            }

        }

        /// <summary>
        /// Only registered users get a list; for anyone else, MarketPlanItems and HasMarketPlan are
        /// left untouched. A null result from the service also leaves them as they were.
        /// </summary>
        private void UpdatePlanItems()
        {
            if (IsUserRegistered)
            {
                var marketPlans = dataService.GetMarketPlanService().GetMarketPlans(this.BuyerMarket.MarketId);
                if (marketPlans is null)
                {
                    return;
                }

                // If any plan is unvisited, the unvisited plans go first, and visited ones are
                // appended only when fewer than five are unvisited. For example, three unvisited
                // and four visited give seven items, and Take then keeps the three unvisited plus
                // the first two visited. With six unvisited, the visited plans are dropped and
                // five unvisited remain.
                if (!marketPlans.All(x => x.DateLastVisited.HasValue))
                {
                    var notVistedPlans = marketPlans.Where(x => !x.DateLastVisited.HasValue).ToList();
                    if (notVistedPlans.Count < numberOfPlanItemsToDisplay)
                    {
                        var visitedPlans = marketPlans.Where(x => x.DateLastVisited.HasValue).ToList();
                        notVistedPlans.AddRange(visitedPlans);
                    }
                    marketPlans = notVistedPlans;
                }

                // When every plan is visited, or the list is empty (All is true for an empty
                // list), no reordering happens and the first five in service order are kept. An
                // empty list leaves HasMarketPlan false.
                marketPlans = marketPlans.Take(numberOfPlanItemsToDisplay).ToList();
                MarketPlanItems = new ObservableCollection<MarketPlanModel>(marketPlans);
                HasMarketPlan = MarketPlanItems.Count > 0;
            }
        }
    }
}
