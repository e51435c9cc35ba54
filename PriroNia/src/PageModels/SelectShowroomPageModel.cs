/*
 * Backs a popup that lists the brands visited in a buyer market. The user can search the list, tap
 * a brand to open the camera for its exhibitor, or tap a button to open the QR scanner. Init
 * stores the BuyerMarket, routes search input through a 0.4 second throttle, subscribes to the
 * visited-brand service's update event and loads the list; OnPagePopped removes that subscription.
 * AllBrands holds the market's full list and Brands the filtered copy the view shows. Filtering is
 * a case-insensitive substring match on Name that starts at two characters, and clearing the text
 * skips the throttle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Extensions;
using PriroNia.Models;
using ReactiveUI;

using Xamarin.Forms;
using EvsaVia.OblaDor.Shared.Realm.Brand;

namespace PriroNia.PageModels
{
    // Inside the namespace, so that its Command types win over Xamarin.Forms'.
    using MvvmHelpers.Commands;

    public class SelectShowroomPageModel : BaseMarketPopupPageModel
    {
        IDisposable brandsChangedSubscriptionToken;

        IDataService _dataService;
        /// <summary>
        /// Assigned in the constructor; every service lookup in this class goes through it.
        /// </summary>
        public IDataService dataService
        {
            get => _dataService;
            set
            {
                if (Equals(_dataService, value))
                {
                    return;
                }

                _dataService = value;
                RaisePropertyChanged(nameof(dataService));
            }
        }

        ObservableCollection<VisitedBrand> brands;
        /// <summary>
        /// Always replaced with a new collection, never edited in place, so the view gets one
        /// change notice per update.
        /// </summary>
        public ObservableCollection<VisitedBrand> Brands
        {
            get => brands;
            set
            {
                if (Equals(Brands, value))
                {
                    return;
                }

                brands = value;
                RaisePropertyChanged(nameof(Brands));
            }
        }

        List<VisitedBrand> allBrands;
        /// <summary>
        /// The market's full visited-brand list, reloaded from the service; Brands is always built
        /// from it.
        /// </summary>
        List<VisitedBrand> AllBrands
        {
            get => allBrands;
            set
            {
                if (Equals(allBrands, value))
                {
                    return;
                }

                allBrands = value;
                RaisePropertyChanged(nameof(allBrands));
            }
        }

        string searchString;
        /// <summary>
        /// The search text currently applied. HandleAllBrandsChanged filters again with it when the
        /// data reloads, so a refresh keeps the user's filter.
        /// </summary>
        public string SearchString
        {
            get => searchString;
            set
            {
                if (string.Equals(searchString, value, StringComparison.Ordinal))
                {
                    return;
                }

                searchString = value;
                RaisePropertyChanged(nameof(SearchString));
            }
        }

        string searchStringThrottled;
        /// <summary>
        /// Non-empty input lands here first. The observable set up in Init watches this property
        /// and filters only after the value has stayed unchanged for 0.4 seconds.
        /// </summary>
        string SearchStringThrottled
        {
            get => searchStringThrottled;
            set
            {
                if (string.Equals(searchStringThrottled, value, StringComparison.Ordinal))
                {
                    return;
                }

                searchStringThrottled = value;
                RaisePropertyChanged(nameof(SearchStringThrottled));
            }
        }

        AsyncCommand<VisitedBrand> showroomSelectedCommand;

        public AsyncCommand<VisitedBrand> ShowroomSelectedCommand
        {
            get => showroomSelectedCommand;
            set
            {
                if (Equals(ShowroomSelectedCommand, value))
                {
                    return;
                }

                showroomSelectedCommand = value;
                RaisePropertyChanged(nameof(ShowroomSelectedCommand));
            }
        }

        AsyncCommand scanButtonTappedCommand;

        public AsyncCommand ScanButtonTappedCommand
        {
            get => scanButtonTappedCommand;
            set
            {
                if (Equals(scanButtonTappedCommand, value))
                {
                    return;
                }

                scanButtonTappedCommand = value;
                RaisePropertyChanged(nameof(ScanButtonTappedCommand));
            }
        }

        public override string ScreenContext => "select showroom page";

        public Command<TextChangedEventArgs> SearchTextDidChange { get; }

        public SelectShowroomPageModel(
            IExternalLoggingService externalLoggingService,
            IConnectivity connectivityService,
            IAppServices appServices,
            IAppStateManager appStateManager,
            IDataService dataService,
            IAnalyticsService analyticsService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager)
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
            this.dataService = dataService;

            // Fed by the view's text-changed events; it decides between an immediate reset and the
            // throttled filter.
            SearchTextDidChange = new Command<TextChangedEventArgs>(args => SearchText_Changed(args));
            ShowroomSelectedCommand = new AsyncCommand<VisitedBrand>(ShowroomSelectedAsync);
            ScanButtonTappedCommand = new AsyncCommand(ScanButtonTapped);
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be a BuyerMarket, because HandleBrandsChanged below reads its
            // MarketId.
            BuyerMarket = initData as BuyerMarket;

            // Observed on RxApp.MainThreadScheduler, so the handler replaces the bound Brands on
            // the main thread.
            this.WhenAnyValue(x => x.SearchStringThrottled)
                .Throttle(TimeSpan.FromSeconds(0.4), RxApp.MainThreadScheduler)
                .Subscribe(newSearchString =>
                {
                    HandleSearchStringChanged(newSearchString);
                });

            // If there is no service, there are no live updates, and the initial load below also
            // does nothing.
            IVisitedBrandService visitedBrandService = dataService.GetVisitedBrandService();
            if (visitedBrandService != null)
            {
                visitedBrandService.VisitedBrandsUpdated += VisitedBrandService_Updated;
            }
            // Initial load, so the list is filled before any update event arrives.
            HandleBrandsChanged();
        }

        void VisitedBrandService_Updated(object sender, DataUpdatedEventArgs<IList<VisitedBrand>> args)
        {
            HandleBrandsChanged();
        }

        async Task ShowroomSelectedAsync(VisitedBrand visitedBrand)
        {
            try
            {
                var visitedBrandService = dataService.GetVisitedBrandService();
                if (visitedBrandService != null)
                {
                    // A visited brand that maps to no planner brand is ignored silently.
                    EvsaVia.OblaDor.Shared.Realm.Brand.Brand plannerBrand = visitedBrandService.BrandFromVisitedBrand(visitedBrand);
                    if (plannerBrand == null)
                    {
                        return;
                    }

                    EvsaVia.OblaDor.Shared.Realm.Brand.Brand exhibitorBrand = dataService.GetShowroomService(false).GetExhibitorFor(plannerBrand);

                    // Navigates to the camera for the exhibitor of the selected brand, handing the
                    // helper a callback that pops this popup.
                    await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, null, exhibitorBrand, async () =>
                    {
                        await base.CoreMethods.PopPopupPageModel();
                    });
                }                
            }
            catch (Exception e)
            {
                // The exception is written to the console and then rethrown unchanged.
                Console.WriteLine(e);
                throw;
            }
        }

        async Task ScanButtonTapped()
        {
            // Without a BuyerMarket, tapping the button does nothing.
            if (BuyerMarket != null)
            {
                await scanAndSnapNavigationHelper.TryNavigateToQrScannerAsync(BuyerMarket, null, async () =>
                {
                    await base.CoreMethods.PopPopupPageModel();
                });
            }
        }

        void HandleSearchStringChanged(string newSearchString)
        {
            // SearchString is updated even for null or short input, so a later reload filters with
            // the same text.
            SearchString = newSearchString;

            if (newSearchString == null)
            {
                return;
            }

            // One character restores the full list, while "ab" keeps, for example, a brand named
            // "Fabric", because both sides are lowercased.
            if (newSearchString.Length < 2)
            {
                Brands = new ObservableCollection<VisitedBrand>(allBrands);
            }
            else
            {
                var filteredBrands =
                    allBrands.Where(x => x.Name.ToLower().Contains(newSearchString.ToLower()))
                        .ToList();

                Brands = new ObservableCollection<VisitedBrand>(filteredBrands);
            }
        }

        void SearchText_Changed(TextChangedEventArgs text)
        {
            // A cleared box resets at once and skips the throttle, so the full list returns
            // without the 0.4 second delay.
            if (string.IsNullOrEmpty(text.NewTextValue))
            {
                SearchString = text.NewTextValue;
                Brands = new ObservableCollection<VisitedBrand>(AllBrands);
                return;
            }
            SearchStringThrottled = text.NewTextValue;
        }

        /// <summary>
        /// Applies the current SearchString to a freshly loaded AllBrands, using the same
        /// two-character rule as the throttled handler.
        /// </summary>
        void HandleAllBrandsChanged()
        {
            if (AllBrands == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(SearchString) || SearchString.Length < 2)
            {
                Brands = new ObservableCollection<VisitedBrand>(allBrands);
            }
            else
            {
                var filteredBrands =
                    AllBrands.Where(x => x.Name.ToLower().Contains(SearchString.ToLower())).ToList();

                Brands = new ObservableCollection<VisitedBrand>(filteredBrands);
            }
        }

        /// <summary>
        /// Called at Init and on every update event. It copies the service's list for this market
        /// into a new AllBrands, so later changes to the service's list do not affect the copy.
        /// </summary>
        void HandleBrandsChanged()
        {
            IVisitedBrandService visitedBrandService = dataService.GetVisitedBrandService();
            if (visitedBrandService != null)
            {
                IList<VisitedBrand> brandModels = visitedBrandService.GetVisitedBrands(BuyerMarket.MarketId);
                AllBrands = new List<VisitedBrand>(brandModels);
                HandleAllBrandsChanged();
            }
        }

        protected override void OnPagePopped(object sender, EventArgs e)
        {
            // Unsubscribes from the update event here, so the service stops calling into a popup
            // that has closed.
            base.OnPagePopped(sender, e);

            brandsChangedSubscriptionToken?.Dispose();
            brandsChangedSubscriptionToken = null;

            IVisitedBrandService visitedBrandService = dataService?.GetVisitedBrandService();
            if (visitedBrandService != null)
            {
                visitedBrandService.VisitedBrandsUpdated -= VisitedBrandService_Updated;
            }
        }
    }
}
