/*
 * Shows the brands that a given exhibitor brand presents in its showroom, and lets the user open a
 * brand's shop, start scan-and-snap, or toggle a brand in the market plan. Init tracks the screen,
 * sets the title and builds the list. It then subscribes to the visited-brand service's update
 * event, and OnPagePopped removes that subscription. Each update rebuilds the list, unless the
 * shared MarketPlanStatusHelper reports an in-progress suppression count. In that case the helper
 * is only told that an update arrived. Plan toggles go through the same helper, and this is how
 * the toggle command and the update handler work together.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using PriroNia.DataStorage.Events;
using System.Collections.Generic;
using PriroNia.Interfaces;
using MvvmHelpers.Commands;
using PriroNia.DataStorage.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Services;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.RealmData;
using PriroNia.DataStorage.Helpers;
using EvsaVia.OblaDor.Shared;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public class ShowroomBrandsPageModel : BaseExhibitorPageModel
    {
        /// <summary>
        /// One helper instance serves both the toggle command and the update handler, so the
        /// suppression count it keeps is seen by both.
        /// </summary>
        readonly MarketPlanStatusHelper marketPlanStatusHelper;
        /// <summary>
        /// Stored here so the toggle and list-building code can reach the visited-brand service.
        /// </summary>
        readonly IDataService dataService;

        public override string ScreenContext => "showroom brands page";

        AsyncCommand _scanAndSnapTappedCommand;
        public AsyncCommand ScanAndSnapTappedCommand
        {
            get => _scanAndSnapTappedCommand;
            set
            {
                if (object.Equals(_scanAndSnapTappedCommand, value)) return;
                _scanAndSnapTappedCommand = value;
                RaisePropertyChanged(nameof(ScanAndSnapTappedCommand));
            }
        }
        
        AsyncCommand<VisitedBrand> _shopTappedCommand;
        public AsyncCommand<VisitedBrand> ShopTappedCommand
        {
            get => _shopTappedCommand;
            set
            {
                if (object.Equals(ShopTappedCommand, value)) return;
                _shopTappedCommand = value;
                RaisePropertyChanged(nameof(ShopTappedCommand));
            }
        }

        MvvmHelpers.Commands.Command<VisitedBrand> _togglePlanForBrandCommand;
        public MvvmHelpers.Commands.Command<VisitedBrand> TogglePlanForBrandCommand
        {
            get => _togglePlanForBrandCommand;
            set
            {
                if (object.Equals(TogglePlanForBrandCommand, value)) return;
                _togglePlanForBrandCommand = value;
                RaisePropertyChanged(nameof(TogglePlanForBrandCommand));
            }
        }

        /// <summary>
        /// Bound list of brands. HandleItemsChanged replaces it with a new instance rather than
        /// editing it in place.
        /// </summary>
        ObservableCollection<VisitedBrand> _brandsShownByExhibitor;
        public ObservableCollection<VisitedBrand> BrandsShownByExhibitor
        {
            get => _brandsShownByExhibitor;
            private set
            {
                if (object.Equals(BrandsShownByExhibitor, value)) return;
                _brandsShownByExhibitor = value;
                RaisePropertyChanged(nameof(BrandsShownByExhibitor));
            }
        }

        string _title;
        public string Title
        {
            get => _title;
            private set
            {
                if (String.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public ShowroomBrandsPageModel(
            IDataService dataService,
            IConnectivity connectivityService,
            Common.Interfaces.IExternalLoggingService externalLoggingService,
            Common.Interfaces.IAppServices appServices,
            IAppStateManager appStateManager,
            IAnalyticsService analyticsService,
            ICameraService cameraService,
            Common.Interfaces.IPhotoAlbumService photoAlbumService,
            Common.Interfaces.IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager
        ) : base(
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
            storageManager
        ) {
            marketPlanStatusHelper = new MarketPlanStatusHelper();

            ScanAndSnapTappedCommand = new AsyncCommand(OnScanAndSnapTappedAsync);
            ShopTappedCommand = new AsyncCommand<VisitedBrand>(OpenShopPageAsync);
            TogglePlanForBrandCommand = new MvvmHelpers.Commands.Command<VisitedBrand>(OnTogglePlanForBrand);

            this.dataService = dataService;

            // Starts as an empty collection so the bound view has a non-null list before Init
            // runs.
            BrandsShownByExhibitor = new ObservableCollection<VisitedBrand>();
        }

        async Task OnScanAndSnapTappedAsync()
        {
            // With no BuyerMarket nothing happens: no analytics event is built and no navigation
            // is tried.
            if (BuyerMarket is not null)
            {
                var analyticsEvent = new AnalyticsEvent
                {
                    ScreenName = ScreenContext,
                    EventName = "snap & scan button pressed"
                };

                // The helper receives the market, the prepared analytics event and the current
                // Brand, and decides whether camera navigation goes ahead.
                await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, analyticsEvent, Brand);
            }
        }

        async Task OpenShopPageAsync(VisitedBrand brand)
        {
            // The tap is tracked before the browser opens, so it is recorded even if opening
            // fails.
            AnalyticsService.TrackEvent(ScreenContext, "shop button pressed");

            // External launch mode hands the brand's VelvizaUri to the system browser instead of
            // an in-app view.
            await Xamarin.Essentials.Browser.OpenAsync(brand.VelvizaUri, BrowserLaunchMode.External);
        }

        void OnTogglePlanForBrand(VisitedBrand visitedBrand)
        {
            // The helper gets this page model and the data service together with the brand. During
            // its work it can raise the suppression count that VisitedBrandService_Updated checks.
            marketPlanStatusHelper.TogglePlanForBrand(this, dataService, visitedBrand);
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // The page is added to the showroom navigation list only when that list exists.
            if(AppStateManager.CurrentShowroomDetailsNavigation is not null)
            {
                AppStateManager.CurrentShowroomDetailsNavigation.Add(this);
            }

            AnalyticsService.TrackBrandScreenNavigation(ScreenContext, Brand);

            // For a Brand named "Acme" the title becomes "Shown By Acme".
            Title = $"Shown By {Brand.Name}";

            var visitedBrandService = dataService.GetVisitedBrandService();

            // The list is built once before subscribing, so the page shows data even if no update
            // event ever fires.
            HandleItemsChanged();

            // The handler is removed first, so a repeated Init keeps a single subscription.
            visitedBrandService.VisitedBrandsUpdated -= VisitedBrandService_Updated;
            visitedBrandService.VisitedBrandsUpdated += VisitedBrandService_Updated;
        }

        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);

            // Unsubscribing when the page is popped stops later updates from rebuilding the list
            // of a page that is no longer shown.
            dataService.GetVisitedBrandService()?.VisitedBrandsUpdated -= VisitedBrandService_Updated;
        }

        void VisitedBrandService_Updated(object sender, DataUpdatedEventArgs<IList<VisitedBrand>> args)
        {
            // While a plan toggle is in progress the update is only reported to the helper. For
            // example, with a count of 1 the helper's VisitedBrandsUpdateReceived runs and the
            // list stays as it is.
            if (marketPlanStatusHelper.InProgressVisitedBrandsSuppressionCount > 0)
            {
                marketPlanStatusHelper.VisitedBrandsUpdateReceived();
                return;
            }

            HandleItemsChanged();
        }

        void HandleItemsChanged()
        {
            // Both BuyerMarket and Brand are needed. If either is null the current list is kept
            // unchanged.
            if (BuyerMarket is null || Brand is null)
                return;

            // The old collection is emptied first, and then a new instance replaces it. The new
            // reference always differs, so the setter raises PropertyChanged.
            BrandsShownByExhibitor.Clear();

            var visitedBrandService = dataService.GetVisitedBrandService();

            // Asks the visited-brand service for the brands shown by the current Brand.
            var brandsShownByExhibitor = visitedBrandService.GetVisitedBrandsShownByBrand(Brand);

            BrandsShownByExhibitor = new ObservableCollection<VisitedBrand>(brandsShownByExhibitor);
        }
    }
}
