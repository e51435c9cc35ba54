/*
 * Drives the tabbed market home screen: one page model owns the view models for the Market Home,
 * Brand Directory, Market Plan and Map contents and keeps the shared title bar in step with
 * whichever one is shown. Init stores the market navigation arguments, resets the busy state and
 * title opacity, sets the title and builds the Market Home view model at once. The other three
 * view models are created lazily the first time SelectedViewModelIndex selects them.
 * SelectedTabHostIndex switches the visible tab host, while SelectedViewModelIndex switches
 * contents and calls SetPageTitle. The two deep-link overrides match and follow links using the
 * market and navigation arguments that Init has set.
 */
using System;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.ViewModels;
using Xamarin.Forms;
using PriroNia.Services;

namespace PriroNia.PageModels
{
    public class MarketHomeTabbedPageModel : BaseMarketPageModel
    {
        private readonly IDataService dataService;
        private readonly IAuthService authService;
        private readonly ICameraService cameraService;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly IFilteringHelperService filteringHelperService;
        private readonly IMapViewHelper mapViewHelper;
        private readonly IMeridianHelper meridianHelper;

        /// <summary>
        /// Tab host index and content index are tracked separately: setting the first navigates
        /// between tabs, and setting the second sets up view models and changes the title.
        /// </summary>
        private int selectedTabHostIndex;
        private int selectedViewModelIndex;

        // Don't want to default to 1 or else the title will be hidden initially
        private double marketHomeViewTitleOpacity;
        private string pageTitle;
        /// <summary>
        /// Set by Init only when initData is BaseMarketPageNavigationArgs; while it is null, no
        /// lazy view model is built and the Market Home title falls back to fixed text.
        /// </summary>
        private BaseMarketPageNavigationArgs baseMarketPageNavigationArgs;
        private MarketHomeViewModel marketHomeViewModel;
        private BrandDirectoryViewModel brandDirectoryViewModel;
        private MarketPlannerViewModel marketPlannerViewModel;
        private MapViewModel mapViewModel;

        /// <summary>
        /// Content indexes used by SelectedViewModelIndex and SetPageTitle; they are separate from
        /// the TabbedViewIndices values that are passed to NavigateToTab.
        /// </summary>
        private const int MarketHomeViewIndex = 0;
        private const int BrandDirectoryViewIndex = 1;
        private const int MarketPlanViewIndex = 2;
        private const int MapsViewIndex = 3;
        private const int MoreViewIndex = 4;

        public MarketHomeTabbedPageModel(
            IDataService dataService,
            IAuthService authService,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAppStateManager appStateManager,
            IAnalyticsService analyticsService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IFilteringHelperService filteringHelperService,
            IMapViewHelper mapViewHelper,
            IMeridianHelper meridianHelper,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) : base(
            appStateManager,
            connectivityService,
            externalLoggingService,
            appServices,
            analyticsService,
            dataService,
            cameraService,
            photoAlbumService,
            userPreferences,
            reviewService,
            storageManager)
        {
            this.dataService = dataService;
            this.authService = authService;
            this.cameraService = cameraService;
            this.photoAlbumService = photoAlbumService;
            this.filteringHelperService = filteringHelperService;
            this.mapViewHelper = mapViewHelper;
            this.meridianHelper = meridianHelper;

            SelectedViewModelIndex = MarketHomeViewIndex;
        }

        public string PageTitle
        {
            get => pageTitle;
            private set
            {
                // Ordinal comparison, so only an exact change of text raises PropertyChanged.
                if (string.Equals(pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Every appearance ends with IsBusy cleared, whatever set it.
            IsBusy = false;
        }

        protected override bool IsDeepLinkLandingPage(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            // Both checks throw instead of returning false, so this must not be asked before Init
            // has stored navigation arguments that hold a market.
            if (baseMarketPageNavigationArgs == null)
            {
                throw new ArgumentNullException(nameof(baseMarketPageNavigationArgs));
            }

            if (baseMarketPageNavigationArgs.BuyerMarket == null)
            {
                throw new ArgumentNullException("baseMarketPageNavigationArgs.BuyerMarket");
            }

            // first check SelectedTab (see TryNavigateForwardToDeepLink) to see if this is the landing page
            // then when we are on the accurate main page, check the ScreenContext and the location in the nav stack to verify that we are on the landing page
            return (int)deepLinkNavigationTarget.LandingPageTabIndex == SelectedTabHostIndex &&
                   deepLinkNavigationTarget.LandingPageScreenContext == ScreenContext &&
                   deepLinkNavigationTarget.MarketId == baseMarketPageNavigationArgs.BuyerMarket.MarketId;
        }

        /// <summary>
        /// Follows a deep link for this market: it selects the target tab and, when the target
        /// names an exhibitor brand, pushes that brand's showroom details page.
        /// </summary>
        protected override async Task<bool?> TryNavigateForwardToDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            if (BuyerMarket == null)
            {
                throw new Exceptions.InvalidOperationException("could not navigate to the Showroom because BuyerMarket was not initialized on this page");
            }

            // A link for a different market returns false and nothing is navigated.
            if (BuyerMarket.MarketId != deepLinkNavigationTarget.MarketId)
            {
                return false;
            }

            // Going through the property setter triggers the matching tab navigation; for tab 3
            // the setter first sets up the map view on the main thread.
            SelectedTabHostIndex = (int)deepLinkNavigationTarget.LandingPageTabIndex;

            // will be null for the market page, the market's sms page, the market saved showrooms page, market photos page, and market brand directory,
            // because they are all on the Market Home Tabbed Page
            if (deepLinkNavigationTarget.ExhibitorCoreBrandId != null)
            {
                // Looked up by market and exhibitor brand ID; when no brand is found,
                // InvalidDeepLinkException is thrown and nothing is pushed.
                Brand brand = dataService.GetBrandService().GetExibitorBrand(
                    deepLinkNavigationTarget.MarketId, deepLinkNavigationTarget.ExhibitorCoreBrandId);

                if (brand == null)
                {
                    throw new InvalidDeepLinkException(
                        "could not navigate to the Showroom because no Brand was found with ExhibitorCoreBrandId: " +
                        deepLinkNavigationTarget.ExhibitorCoreBrandId);
                }

                // Opened modally and without animation on top of this page, with new arguments
                // that carry the current market and the brand that was found.
                await CoreMethods.PushPageModel<ShowroomDetailsPageModel>(new BaseMarketPageNavigationArgs
                {
                    BuyerMarket = BuyerMarket,
                    Brand = brand
                }, animate: false, modal: true);
            }

            // True once the tab is set, whether or not a showroom page was pushed.
            return true;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Any other kind of initData leaves earlier arguments in place.
            if (initData is BaseMarketPageNavigationArgs pageNavigationArgs)
            {
                baseMarketPageNavigationArgs = pageNavigationArgs;
            }

            IsBusy = false;
            SelectedViewModelIndex = MarketHomeViewIndex;
            // Reset after the index change, so the explicit SetPageTitle below applies opacity 0
            // to the Market Home title even if the setter had already restored an older cached
            // value.
            marketHomeViewTitleOpacity = 0;

            // TabbedViewManager may be absent, and every use of it in this class is guarded.
            if (AppStateManager.TabbedViewManager != null)
            {
                AppStateManager.TabbedViewManager.TitleOpacity = 0;
            }

            SetPageTitle();

            // Rebuilt on every Init and, unlike the other content view models, created eagerly; it
            // is given this page model and then receives the same initData this page got.
            MarketHomeViewModel = new MarketHomeViewModel(
                dataService,
                authService,
                ExternalLoggingService,
                AppStateManager,
                ConnectivityService,
                AnalyticsService,
                cameraService,
                photoAlbumService,
                dataService.GetShowroomService(false),
                this,
                UserPreferences,
                ReviewService);

            MarketHomeViewModel.Init(initData);
        }

        public override string ScreenContext => "market home view";

        public MarketHomeViewModel MarketHomeViewModel
        {
            get => marketHomeViewModel;
            set
            {
                // Static Equals falls back to reference equality unless the view model type
                // overrides it, so in practice a different instance raises PropertyChanged.
                if (Equals(marketHomeViewModel, value))
                {
                    return;
                }

                marketHomeViewModel = value;
                RaisePropertyChanged(nameof(MarketHomeViewModel));
            }
        }

        public BrandDirectoryViewModel BrandDirectoryViewModel
        {
            get => brandDirectoryViewModel;
            set
            {
                if (Equals(brandDirectoryViewModel, value))
                {
                    return;
                }

                brandDirectoryViewModel = value;
                RaisePropertyChanged(nameof(BrandDirectoryViewModel));
            }
        }

        public MarketPlannerViewModel MarketPlannerViewModel
        {
            get => marketPlannerViewModel;
            set
            {
                if (Equals(marketPlannerViewModel, value))
                {
                    return;
                }

                marketPlannerViewModel = value;
                RaisePropertyChanged(nameof(MarketPlannerViewModel));
            }
        }

        public MapViewModel MapViewModel
        {
            get => mapViewModel;
            set
            {
                if (Equals(mapViewModel, value))
                {
                    return;
                }

                mapViewModel = value;
                RaisePropertyChanged(nameof(MapViewModel));
            }
        }

        /// <summary>
        /// This matches the index of the TabHost in the ViewModelNavigation in the border factory.
        /// </summary>
        public int SelectedTabHostIndex
        {
            get => selectedTabHostIndex;
            set
            {
                // Setting the current index again does nothing, so re-selecting the same tab never
                // navigates again.
                if (selectedTabHostIndex == value)
                {
                    return;
                }

                selectedTabHostIndex = value;
                RaisePropertyChanged(nameof(SelectedTabHostIndex));

                // Only host indexes 0 to 3 navigate; any other value is stored and announced
                // without navigation.
                switch (selectedTabHostIndex)
                {
                    case 0:
                        NavigateToTab(TabbedViewIndices.MarketHomeViewIndex);
                        break;
                    case 1:
                        NavigateToTab(TabbedViewIndices.BrandDirectoryViewIndex);
                        break;
                    case 2:
                        NavigateToTab(TabbedViewIndices.MarketPlanViewIndex);
                        break;
                    case 3:
                        // The map tab is shown only after SetupMapView completes on the main
                        // thread, so the setter returns before the map tab is navigated to.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await mapViewHelper.SetupMapView(CoreMethods);
                            NavigateToTab(TabbedViewIndices.MapsViewIndex);
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// This matches the index of the contents elements in the ViewModelNavigation in the border factory.
        /// </summary>
        public int SelectedViewModelIndex
        {
            get => selectedViewModelIndex;
            set
            {
                if (selectedViewModelIndex == value)
                {
                    return;
                }

                // Leaving Market Home saves the current title opacity so that SetPageTitle can
                // restore it later. For example, leaving at opacity 0.6 for Brand Directory sets
                // opacity 1; coming back from index 1 skips this save, and SetPageTitle restores
                // 0.6.
                if (selectedViewModelIndex == MarketHomeViewIndex && AppStateManager.TabbedViewManager != null)
                {
                    // Cache the current opacity
                    marketHomeViewTitleOpacity = AppStateManager.TabbedViewManager.TitleOpacity;
                }

                selectedViewModelIndex = value;
                RaisePropertyChanged(nameof(SelectedViewModelIndex));

                // Setup our "new" page contents
                if (selectedViewModelIndex == BrandDirectoryViewIndex && BrandDirectoryViewModel == null && baseMarketPageNavigationArgs != null)
                {
                    BrandDirectoryViewModel = new BrandDirectoryViewModel(
                        ExternalLoggingService,
                        dataService,
                        ConnectivityService,
                        AppStateManager,
                        filteringHelperService,
                        AnalyticsService,
                        cameraService,
                        photoAlbumService,
                        this,
                        UserPreferences,
                        ReviewService);

                    // Brand Directory gets new arguments that hold only the market, not the stored
                    // arguments object.
                    var navigationArgs = new BaseMarketPageNavigationArgs
                    {
                        BuyerMarket = baseMarketPageNavigationArgs.BuyerMarket
                    };

                    BrandDirectoryViewModel.Init(navigationArgs);
                }
                else if (selectedViewModelIndex == MarketPlanViewIndex && MarketPlannerViewModel == null && baseMarketPageNavigationArgs != null)
                {
                    MarketPlannerViewModel = new MarketPlannerViewModel(
                        ExternalLoggingService,
                        dataService,
                        AppStateManager,
                        ConnectivityService,
                        AnalyticsService,
                        cameraService,
                        photoAlbumService,
                        this,
                        UserPreferences,
                        ReviewService);

                    // Marks Market Home as the page the market plan was opened from.
                    var marketPlanNavigation = new MarketPlanNavigation
                    {
                        BuyerMarket = baseMarketPageNavigationArgs.BuyerMarket,
                        NavigatedFrom = NavigationPageType.MarketHomePage
                    };

                    MarketPlannerViewModel.Init(marketPlanNavigation);
                }
                else if (selectedViewModelIndex == MapsViewIndex && MapViewModel == null && baseMarketPageNavigationArgs != null)
                {
                    MapViewModel = new MapViewModel(
                        ExternalLoggingService,
                        dataService,
                        AppStateManager,
                        ConnectivityService,
                        AnalyticsService,
                        cameraService,
                        photoAlbumService,
                        this,
                        meridianHelper,                        
                        UserPreferences,
                        ReviewService);

                    // A null SimulateUserLocation counts as false.
                    var simulateGPSLocation = false;
                    if (AppStateManager.SimulateUserLocation.HasValue)
                    {
                        simulateGPSLocation = AppStateManager.SimulateUserLocation.Value;
                    }

                    // Opens the map on the market with the ShowLocation action and null as the
                    // second argument.
                    var request = new MapRequest(baseMarketPageNavigationArgs.BuyerMarket, null, MapRequestAction.ShowLocation, simulateGPSLocation);

                    MapViewModel.Init(request);
                }

                // Runs on every real index change, after any lazy setup.
                SetPageTitle();
            }
        }

        private void SetPageTitle()
        {
            // Without a TabbedViewManager, neither the opacity nor PageTitle changes.
            if (AppStateManager.TabbedViewManager == null)
            {
                return;
            }

            switch (SelectedViewModelIndex)
            {
                case MarketHomeViewIndex:
                    AppStateManager.TabbedViewManager.TitleOpacity = marketHomeViewTitleOpacity;
                    // Uses the market's channel name when arguments exist and the fixed "Market
                    // Home" text otherwise; every other case forces full opacity.
                    PageTitle = baseMarketPageNavigationArgs != null ? baseMarketPageNavigationArgs.BuyerMarket.ChannelName : "Market Home";
                    break;

                case BrandDirectoryViewIndex:
                    AppStateManager.TabbedViewManager.TitleOpacity = 1;
                    PageTitle = "Brand Directory";
                    break;

                case MarketPlanViewIndex:
                    AppStateManager.TabbedViewManager.TitleOpacity = 1;
                    PageTitle = "My Market Plan";
                    break;

                case MapsViewIndex:
                    AppStateManager.TabbedViewManager.TitleOpacity = 1;
                    PageTitle = "Showroom Map";
                    break;

                case MoreViewIndex:
                    AppStateManager.TabbedViewManager.TitleOpacity = 1;
                    PageTitle = "More";
                    break;
            }
        }
    }
}
