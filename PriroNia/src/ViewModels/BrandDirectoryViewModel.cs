/*
 * Backs a brand directory screen: it keeps a bound list of VisitedBrand items rebuilt from the
 * filtering helper service, and attaches matching market plans to each shown brand. Filter pills
 * either open a filter popup page model, with this view model passed as its data, or toggle a
 * state directly for "new" and "showroom specials"; the popups report back through
 * OnFilterActionCommand. Search text goes through a private property that Init watches with a
 * 0.4-second throttle before HandleSearchStringChanged narrows the list by name. Updates from the
 * visited-brand service are applied at once, deferred until the view reappears, or handed to
 * MarketPlanStatusHelper while a plan toggle is in progress.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroNia.PageModels;
using MvvmHelpers.Commands;
using TextChangedEventArgs = Xamarin.Forms.TextChangedEventArgs;
using PriroNia.DataStorage.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Events;
using System.Reactive.Linq;
using PriroNia.Helpers;
using PriroNia.Models;
using System;
using PriroNia.Interfaces;
using PriroNia.DataStorage.Helpers;
using System.Reactive.Concurrency;
using ReactiveUI;
using PriroNia.DataStorage.Events;
using System.Reactive.Disposables;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;

namespace PriroNia.ViewModels
{
    public class BrandDirectoryViewModel : BaseMarketViewModel
    {
        #region bindable props

        /// <summary>
        /// Used as the screen name for every analytics event and the screen info tracked in Init.
        /// </summary>
        public override string ScreenContext { get { return "brand directory view"; } }

        /// <summary>
        /// One instance serves the whole screen: plan toggles go through it, it is handed to the
        /// brand detail popup inside BrandSelection, and its suppression count decides whether a
        /// visited-brand update is routed to it instead of refreshing the list.
        /// </summary>
        MarketPlanStatusHelper marketPlanStatusHelper = new MarketPlanStatusHelper();
        /// <summary>
        /// Set when the search entry gains focus. A list scroll clears it, and otherwise the next
        /// brand tap consumes it without opening that brand, so a tap made while the keyboard is up
        /// does not open a brand.
        /// </summary>
        bool isKeyboardCloseEnabled = false;
        /// <summary>
        /// When non-null at reappearance, ViewIsReappearing filters with these plans instead of
        /// loading them, then resets the field to null so they are used once.
        /// </summary>
        IList<MarketPlanModel> updatedMarketPlanModels;

        /// <summary>
        /// The list is replaced as a whole rather than edited in place; the guard compares
        /// instances, so assigning a new collection with the same items still raises the change.
        /// </summary>
        public ObservableCollection<VisitedBrand> Brands
        {
            get => brands;
            set
            {
                if (Equals(Brands, value))
                    return;
                brands = value;
                RaisePropertyChanged();
            }
        }

        public AsyncCommand ScanAndSnapTappedCommand
        {
            get => scanAndSnapTappedCommand;
            set
            {
                if (Equals(ScanAndSnapTappedCommand, value))
                    return;
                scanAndSnapTappedCommand = value;
                RaisePropertyChanged();
            }
        }
        public AsyncCommand<VisitedBrand> BrandSelectedCommand
        {
            get => brandSelectedCommand;
            set
            {
                if (Equals(BrandSelectedCommand, value))
                    return;
                brandSelectedCommand = value;
                RaisePropertyChanged();
            }
        }
        public AsyncCommand<FilterPillEventArgs> FilterPillTappedCommand { get; }
        public Command<FilterPillEventArgs> FilterPillClearedCommand { get; }
        public AsyncCommand<VisitedBrand> TogglePlanForBrandCommand
        {
            get => togglePlanForBrandCommand;
            set
            {
                if (Equals(TogglePlanForBrandCommand, value))
                    return;
                togglePlanForBrandCommand = value;
                RaisePropertyChanged();
            }
        }
        public Command ClearAllFiltersCommand
        {
            get => clearAllFiltersCommand;
            set
            {
                if (Equals(ClearAllFiltersCommand, value))
                    return;
                clearAllFiltersCommand = value;
                RaisePropertyChanged();
            }
        }
        public AsyncCommand ScanTappedCommand
        {
            get => scanTappedCommand;
            set
            {
                if (Equals(ScanTappedCommand, value))
                    return;
                scanTappedCommand = value;
                RaisePropertyChanged();
            }
        }
        public Command SearchEntryFocusedCommand
        {
            get => searchEntryFocusedCommand;
            set
            {
                if (Equals(SearchEntryFocusedCommand, value))
                    return;
                searchEntryFocusedCommand = value;
                RaisePropertyChanged();
            }
        }
        public Command ListDidScroll
        {
            get => listDidScroll;
            set
            {
                if (Equals(ListDidScroll, value))
                    return;
                listDidScroll = value;
                RaisePropertyChanged();
            }
        }
        public Command<TextChangedEventArgs> SearchTextDidChangeCommand { get; }
        public Command SearchTextDidClearCommand
        {
            get => searchTextDidClearCommand;
            set
            {
                if (Equals(SearchTextDidClearCommand, value))
                    return;
                searchTextDidClearCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each name is matched as a literal against the FilterName switches in OnTouchedPillAsync
        /// and OnFilterPillCleared, so renaming one here without changing those cases leaves the
        /// pill unhandled there.
        /// </summary>
        public string[] FilterPillNames
        {
            get => filterPillNames;
            set
            {
                if (Equals(FilterPillNames, value))
                    return;
                filterPillNames = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Remembers the pill last tapped, so OnFilterActionCommand knows which pill to activate or
        /// deactivate when a filter popup reports its result.
        /// </summary>
        FilterPillEventArgs _filterPillArgs
        {
            get => filterPillArgs;
            set
            {
                if (Equals(_filterPillArgs, value))
                    return;
                filterPillArgs = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The throttle pipeline built in Init observes this property. Because of the equality
        /// guard, assigning the value it already holds sends nothing down the pipeline and restarts
        /// no throttle window.
        /// </summary>
        string searchStringThrottled
        {
            get => throttledSearchString;
            set
            {
                if (string.Equals(searchStringThrottled, value))
                    return;
                throttledSearchString = value;
                RaisePropertyChanged();
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                if (string.Equals(SearchText, value))
                    return;
                searchText = value;
                RaisePropertyChanged();
            }
        }
        public IFilteringHelperService FilteringHelperService
        {
            get => filteringHelperService;
            set
            {
                if (Equals(FilteringHelperService, value))
                    return;
                filteringHelperService = value;
                RaisePropertyChanged();
            }
        }

        public CategoryFilterSelections SelectedCategories
        {
            get => selectedCategories;
            set
            {
                if (Equals(SelectedCategories, value))
                    return;
                selectedCategories = value;
                RaisePropertyChanged();
            }
        }

        public FilteredState FilteredBrandFilterState
        {
            get => filteredBrandFilterState;
            set
            {
                if (FilteredBrandFilterState == value)
                    return;
                filteredBrandFilterState = value;
                RaisePropertyChanged();
            }
        }


        public LocationFilterSelections SelectedLocations
        {
            get => selectedLocations;
            set
            {
                if (Equals(SelectedLocations, value))
                    return;
                selectedLocations = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// The base receives the showroom service obtained with false, and the data service is also
        /// kept locally. Only commands and pill names are set up here; nothing is loaded and
        /// nothing is subscribed until Init runs.
        /// </summary>
        public BrandDirectoryViewModel(IExternalLoggingService externalLoggingService, IDataService dataService, IConnectivity connectivityService, IAppStateManager appStateManager, IFilteringHelperService filteringHelperService, IAnalyticsService analyticsService, ICameraService cameraService, IPhotoAlbumService photoAlbumService, IHapticsHelper hapticsHelper, IUserPreferences userPreferences, IInAppReviewService reviewService) : base(appStateManager, connectivityService, analyticsService, cameraService, photoAlbumService, dataService, dataService.GetShowroomService(false), hapticsHelper, externalLoggingService, userPreferences, reviewService)
        {
            this.dataService = dataService;

            FilteringHelperService = filteringHelperService;
            FilterPillNames = new string[] { "category", "location", "style", "product attributes", "price point", "showroom details", "visited", "new", "showroom specials" };

            ClearAllFiltersCommand = new Command(OnClearAllFiltersCommand);

            FilterPillTappedCommand = new AsyncCommand<FilterPillEventArgs>(OnTouchedPillAsync);
            FilterPillClearedCommand = new Command<FilterPillEventArgs>(OnFilterPillCleared);
            SearchTextDidChangeCommand = new Command<TextChangedEventArgs>(SearchText_Changed);

            BrandSelectedCommand = new AsyncCommand<VisitedBrand>(BrandSelectedAsync);
            TogglePlanForBrandCommand = new AsyncCommand<VisitedBrand>(OnTogglePlanForBrand);

            ScanAndSnapTappedCommand = new AsyncCommand(ShowScanAndSnapPopupAsync);

            ScanTappedCommand = new AsyncCommand(OnScanTappedCommandAsync);
            SearchEntryFocusedCommand = new Command(OnSearchEntryFocusedCommand);
            SearchTextDidClearCommand = new Command(OnSearchTextCleared);
            ListDidScroll = new Command(OnListDidScroll);
        }

        /// <summary>
        /// Setting the empty string feeds the throttle, and 0.4 seconds later
        /// HandleSearchStringChanged sees a length below 2 and rebuilds the full filtered list.
        /// </summary>
        private void OnSearchTextCleared()
        {
            searchStringThrottled = "";
        }

        /// <summary>
        /// A scroll means the user has moved on from the search entry, so the next brand tap should
        /// open the brand rather than be swallowed.
        /// </summary>
        void OnListDidScroll()
        {
            if (isKeyboardCloseEnabled)
                isKeyboardCloseEnabled = false;
        }

        void OnSearchEntryFocusedCommand()
        {
            isKeyboardCloseEnabled = true;
        }

        /// <summary>
        /// With no BuyerMarket the command still returns a finished task, so it completes without
        /// navigating and without sending the analytics event.
        /// </summary>
        Task ShowScanAndSnapPopupAsync()
        {
            if (BuyerMarket != null)
            {
                var analyticsEvent = new AnalyticsEvent { ScreenName = ScreenContext, EventName = "snap & scan button pressed" };
                return scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, analyticsEvent, null);
            }
            return Task.CompletedTask;
        }


        Task OnScanTappedCommandAsync()
        {
            if (BuyerMarket != null)
            {
                return scanAndSnapNavigationHelper.TryNavigateToQrScannerAsync(BuyerMarket, null);
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// Clears the helper's pill data first, so the following FilterBrands call rebuilds the
        /// list with no pill filters applied.
        /// </summary>
        void OnClearAllFiltersCommand()
        {
            FilteringHelperService.ClearFilterPillData();
            FilterBrands();
            AnalyticsService.TrackEvent(ScreenContext, "brand clear all filters pressed");
        }

        /// <summary>
        /// For pills that own selections, both the working selections and the saved copy in the
        /// helper are reset to empty. For "textSearch", "showroom specials" and "new" only
        /// analytics is sent. FilterBrands runs after the switch for every name, including names
        /// with no matching case.
        /// </summary>
        void OnFilterPillCleared(FilterPillEventArgs args)
        {
            switch (args.FilterPill.FilterName)
            {
                case "visited":
                    FilteringHelperService.FilteredBrandFilterState = FilteredState.NotSet;
                    AnalyticsService.TrackEvent(ScreenContext, "brand visited showroom filter removed");
                    break;
                case "location":
                    FilteringHelperService.SelectedLocations = new LocationFilterSelections();
                    FilteringHelperService.SavedSelectedLocations = new LocationFilterSelections();
                    AnalyticsService.TrackEvent(ScreenContext, "brand location filter removed");
                    break;
                case "category":
                    FilteringHelperService.SelectedCategories = new CategoryFilterSelections();
                    FilteringHelperService.SavedSelectedCategories = new CategoryFilterSelections();
                    AnalyticsService.TrackEvent(ScreenContext, "brand category filter removed");
                    break;
                case "style":
                    FilteringHelperService.SelectedStyles = new FilterSelections();
                    FilteringHelperService.SavedSelectedStyles = new FilterSelections();
                    AnalyticsService.TrackEvent(ScreenContext, "brand style filter removed");
                    break;
                case "showroom details":
                    FilteringHelperService.SelectedShowroomDetails = new FilterSelections();
                    FilteringHelperService.SavedSelectedShowroomDetails = new FilterSelections();
                    AnalyticsService.TrackEvent(ScreenContext, "brand showroom details filter removed");
                    break;
                case "price point":
                    FilteringHelperService.SelectedPricePoints = new FilterSelections();
                    FilteringHelperService.SavedSelectedPricePoints = new FilterSelections();
                    AnalyticsService.TrackEvent(ScreenContext, "brand price point filter removed");
                    break;
                case "product attributes":
                    FilteringHelperService.SelectedProductAttributes = new FilterSelections();
                    FilteringHelperService.SavedSelectedProductAttributes = new FilterSelections();
                    AnalyticsService.TrackEvent(ScreenContext, "brand product attributes filter removed");
                    break;
                case "textSearch":
                    AnalyticsService.TrackEvent(ScreenContext, "brand text filter removed");
                    break;
                case "showroom specials":
                    AnalyticsService.TrackEvent(ScreenContext, "brand showroom special filter removed");
                    break;
                case "new":
                    AnalyticsService.TrackEvent(ScreenContext, "brand is new filter removed");
                    break;
            }

            FilterBrands();
        }

        /// <summary>
        /// Called by the filter popups, and by OnTouchedPillAsync for the toggle pills. It flips
        /// the last tapped pill according to Deselect, rebuilds the list, then pops the popup. An
        /// exception from popping is written to the console and not rethrown, so the caller still
        /// continues and the rebuilt list remains.
        /// </summary>
        public async Task OnFilterActionCommand(FilterActionArgs actionArgs)
        {
            if (_filterPillArgs != null)
            {
                if (actionArgs.Deselect == false)
                    _filterPillArgs.FilterPillHandler.ActivateFilterPill(_filterPillArgs.FilterPill);
                else
                    _filterPillArgs.FilterPillHandler.DeActivateFilterPill(_filterPillArgs.FilterPill);
            }
            FilterBrands();
            try
            {
                await PopPopupPageModel(animate: true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// A tap that arrives while isKeyboardCloseEnabled is set only clears the flag, returning
        /// before any lookup or analytics. Otherwise the VisitedBrand is resolved to its Brand, and
        /// the detail popup opens only when both the service and that brand are non-null; "brand
        /// selected" is tracked in either case.
        /// </summary>
        async Task BrandSelectedAsync(VisitedBrand visitedBrand)
        {
            if (isKeyboardCloseEnabled)
            {
                isKeyboardCloseEnabled = false;
                return;
            }

            var visitedBrandService = dataService.GetVisitedBrandService();
            if (visitedBrandService != null)
            {
                var brand = visitedBrandService.BrandFromVisitedBrand(visitedBrand);
                if (brand != null)
                {
                    await PushPopupPageModel<BrandDetailPopupPageModel>(data: new BrandSelection() { BuyerMarket = this.BuyerMarket, Brand = brand, VisitedBrand = visitedBrand, MarketPlanStatusHelper = marketPlanStatusHelper }, animate: true);
                }
            }
            AnalyticsService.TrackEvent(ScreenContext, "brand selected");
        }

        /// <summary>
        /// The helper gets this view model and the data service for the toggle; the review prompt
        /// for market plan usage is awaited only after the toggle call returns.
        /// </summary>
        async Task OnTogglePlanForBrand(VisitedBrand visitedBrand)
        {
            marketPlanStatusHelper.TogglePlanForBrand(this, dataService, visitedBrand);
            await ShowReviewPrompt(ReviewPromptType.MarketPlanUsage);
        }

        /// <summary>
        /// Public entry point to the same scan-and-snap navigation the ScanAndSnapTappedCommand
        /// runs, including its BuyerMarket check.
        /// </summary>
        public Task OnScanSnapCommandAsync()
        {
            return ShowScanAndSnapPopupAsync();
        }

        /// <summary>
        /// base.Init runs first, because the screen tracking after it reads BuyerMarket. Pill data
        /// is cleared so each Init starts unfiltered. WhenAnyValue also emits the property's
        /// current value (null at first), which after 0.4 seconds reaches HandleSearchStringChanged
        /// and returns early. The throttle then passes a value only after 0.4 seconds without a
        /// newer one: typing "o", "oa", "oak" within that window yields one call with "oak". The
        /// final FilterBrands fills the list for the first time.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            AnalyticsService.TrackScreenMarketInfo(ScreenContext, BuyerMarket);

            FilteringHelperService.ClearFilterPillData();

            this.WhenAnyValue(x => x.searchStringThrottled)
                .Throttle(TimeSpan.FromSeconds(0.4), RxApp.MainThreadScheduler)
                .Subscribe(newSearchString =>
                {
                    HandleSearchStringChanged(newSearchString);
                });

            var visitedBrandService = dataService.GetVisitedBrandService();
            visitedBrandService.VisitedBrandsUpdated += VisitedBrandService_Updated;

            var marketPlanService = dataService.GetMarketPlanService();

            FilterBrands();
        }

        /// <summary>
        /// The tutorial is awaited only after the base handler has run.
        /// </summary>
        protected override async void ViewHasAppeared()
        {
            base.ViewHasAppeared();
            await ShowTutorial(TutorialType.BrandDirectory);
        }

        /// <summary>
        /// Both pending refreshes are checked independently, so when a deferred visited-brand
        /// update and pending market plans both exist, the list is rebuilt twice. The second
        /// rebuild uses the pending plans.
        /// </summary>
        protected override void ViewIsReappearing()
        {
            base.ViewIsReappearing();
            if (didReceiveVisitedBrandServiceUpdated == true)
            {
                didReceiveVisitedBrandServiceUpdated = false;
                FilterBrands();
            }

            if (updatedMarketPlanModels != null)
            {
                FilterBrands(marketPlanModels: updatedMarketPlanModels);
                updatedMarketPlanModels = null;
            }
        }

        /// <summary>
        /// Set by VisitedBrandService_Updated when an update arrives while the view has
        /// disappeared, and consumed by ViewIsReappearing.
        /// </summary>
        bool didReceiveVisitedBrandServiceUpdated = false;

        /// <summary>
        /// Only the brand detail popup is considered. Service-driven refreshes are blocked while
        /// that popup is appearing, and any other visibility state for it lifts the block.
        /// </summary>
        protected override void PageModelVisibilityChanging(Type pageModelType, PageVisibilityChangingState visibilityChangingState)
        {
            if (pageModelType == typeof(BrandDetailPopupPageModel))
            {
                shouldBlockServiceUpdates = visibilityChangingState == PageVisibilityChangingState.Appearing;
            }
        }

        /// <summary>
        /// Three outcomes: if the view has disappeared, the refresh is deferred to reappearance. If
        /// a plan toggle is in progress (suppression count above zero), the helper is notified
        /// instead of refreshing. Otherwise the list is rebuilt unless the detail popup has blocked
        /// updates.
        /// </summary>
        private void VisitedBrandService_Updated(object sender, DataUpdatedEventArgs<IList<VisitedBrand>> args)
        {
            if (ViewState == PageViewState.HasDisappeared)
            {
                didReceiveVisitedBrandServiceUpdated = true;
            }
            else
            {
            // The suppression check comes before the popup block, so while a toggle is in progress
            // the helper is notified even if the popup is showing.
            if ( marketPlanStatusHelper.InProgressVisitedBrandsSuppressionCount > 0)
            {
                marketPlanStatusHelper.VisitedBrandsUpdateReceived();
            }
            else if (!shouldBlockServiceUpdates)
            {
                FilterBrands();
            }
            }
        }

        /// <summary>
        /// The helper's SearchString is updated before the null check, so a null value (such as the
        /// initial emission) is stored too. Texts shorter than 2 characters rebuild the whole
        /// filtered list. Longer texts narrow the helper's already filtered brands by name without
        /// rebuilding: "oak" matches "Red Oak Co" because both sides are lowercased before
        /// Contains.
        /// </summary>
        private async void HandleSearchStringChanged(string newSearchString)
        {
            FilteringHelperService.SearchString = newSearchString;
            if (newSearchString == null)
            {
                return;
            }

            if (newSearchString.Length < 2)
            {
                FilterBrands();
            }
            else
            {
                var filtered = FilteringHelperService.filteredBrands.Where(x => x.Name.ToLower().Contains(FilteringHelperService.SearchString.ToLower()));
                Brands = new ObservableCollection<VisitedBrand>(filtered);
                await ShowReviewPrompt(ReviewPromptType.SearchUsage);
                // Empty strings return before this point and one-character strings go through the
                // FilterBrands branch, so this test skips strings that consist only of whitespace.
                if (!string.IsNullOrWhiteSpace(newSearchString))
                    AnalyticsService.TrackEvent(ScreenContext, $"quick search queried for: ", "searchstring", newSearchString);
            }
        }

        /// <summary>
        /// The pill is stored first so that OnFilterActionCommand, whether it is reached from a
        /// popup or called directly below, acts on this pill. Popup pills pass this view model as
        /// data, and analytics is sent only after the push has been awaited.
        /// </summary>
        async Task OnTouchedPillAsync(FilterPillEventArgs args)
        {
            _filterPillArgs = args;
            switch (args.FilterPill.FilterName)
            {
                case "visited":
                    await PushPopupPageModel<VisitedFilterBrandPageModel>(this, true);
                    AnalyticsService.TrackEvent(ScreenContext, "visited filter in brand directory pressed");
                    break;
                case "location":
                    await PushPopupPageModel<LocationFilterBrandPageModel>(this, true);
                    AnalyticsService.TrackEvent(ScreenContext, "location filter in brand directory pressed");
                    break;
                case "category":
                    await PushPopupPageModel<CategoryFilterBrandPageModel>(this, true);
                    AnalyticsService.TrackEvent(ScreenContext, "category filter in brand directory pressed");
                    break;
                case "style":
                    await PushPopupPageModel<StyleFilterBrandPageModel>(this, true);
                    AnalyticsService.TrackEvent(ScreenContext, "style filter is brand directory pressed");
                    break;
                case "showroom details":
                    await PushPopupPageModel<ShowroomDetailsFilterBrandPageModel>(this, true);
                    AnalyticsService.TrackEvent(ScreenContext, "showroom details filter in brand directory pressed");
                    break;
                case "price point":
                    await PushPopupPageModel<PricePointFilterBrandPageModel>(this, true);
                    AnalyticsService.TrackEvent(ScreenContext, "price point filter in brand directory pressed");
                    break;
                case "product attributes":
                    await PushPopupPageModel<ProductAttributesFilterBrandPageModel>(this, true);
                    // The product attributes pill sends the same event name as the price point
                    // pill.
                    AnalyticsService.TrackEvent(ScreenContext, "price point filter in brand directory pressed");
                    break;
                case "new":

                    // OnFilterActionCommand runs FilterBrands before the "is new" state is set
                    // here, so the list is only correct after ApplySelections runs with the
                    // updated state and replaces Brands.
                    if (args.FilterPill.Active == false)
                    {
                        await OnFilterActionCommand(new FilterActionArgs { FilterName = args.FilterPill.FilterName });
                        FilteringHelperService.FilteredBrandIsNewFilterState = FilteredState.True;
                        Brands = await FilteringHelperService.ApplySelections(BuyerMarket.MarketId);
                    }
                    else
                    {
                        await OnFilterActionCommand(new FilterActionArgs { FilterName = args.FilterPill.FilterName, Deselect = true });
                        FilteringHelperService.FilteredBrandIsNewFilterState = FilteredState.False;
                        Brands = await FilteringHelperService.ApplySelections(BuyerMarket.MarketId);
                    }
                    break;
                case "showroom specials":
                    // Follows the same order as the "new" pill: the pill is flipped and the list
                    // rebuilt first, then the specials state is set and ApplySelections supplies
                    // the final list.
                    if (args.FilterPill.Active == false)
                    {
                        await OnFilterActionCommand(new FilterActionArgs { FilterName = args.FilterPill.FilterName });
                        FilteringHelperService.FilteredShowroomSpecialsFilterState = FilteredState.True;
                        Brands = await FilteringHelperService.ApplySelections(BuyerMarket.MarketId);
                    }
                    else
                    {
                        await OnFilterActionCommand(new FilterActionArgs { FilterName = args.FilterPill.FilterName, Deselect = true });
                        FilteringHelperService.FilteredShowroomSpecialsFilterState = FilteredState.False;
                        Brands = await FilteringHelperService.ApplySelections(BuyerMarket.MarketId);
                    }
                    break;
                // Names with no case fall through to an alert that repeats the pill name.
                default:
                    await DisplayAlert("title", $"you tapped the {args.FilterPill.FilterName} filter pill!", "Cancel");

                    break;
            }
        }

        /// <summary>
        /// Null or empty text skips the throttle: the helper's search string is cleared and the
        /// list rebuilt at once. The throttled property keeps its previous value in that case. Any
        /// other text is passed on and handled 0.4 seconds after typing pauses.
        /// </summary>
        void SearchText_Changed(TextChangedEventArgs text)
        {
            if (string.IsNullOrEmpty(text.NewTextValue))
            {
                FilteringHelperService.SearchString = text.NewTextValue;
                FilterBrands();
            }
            else
            {
                searchStringThrottled = text.NewTextValue;
            }
        }

        #region filtering

        /// <summary>
        /// Filters the brands using the current filter selections and assigns their market plans.
        /// </summary>
        /// <param name="marketPlanModels">The market plans to assign; when null they are loaded for the current market.</param>
        void FilterBrands(IList<MarketPlanModel> marketPlanModels = null)
        {
            // The list is replaced first, so the plan assignment below walks the new collection.
            var filteredBrands = FilteringHelperService.FilterBrands(BuyerMarket.Market.MarketId);
            Brands = new ObservableCollection<VisitedBrand>(filteredBrands);
            // Plans are loaded for the current market only when the caller did not pass any, as in
            // the pending-plan path in ViewIsReappearing.
            if (marketPlanModels == null)
                marketPlanModels = dataService.GetMarketPlanService().GetMarketPlans(BuyerMarket.Market.MarketId);
            // Plans are only ever assigned, never cleared, so with an empty plan list each brand
            // keeps whatever MarketPlan it already had.
            SetMarketPlanModelForBrands(marketPlanModels);
        }

        /// <summary>
        /// Each brand is checked against each plan, so the work is brands times plans. When several
        /// plans match one brand, the last match in the plan list wins, because every match
        /// overwrites MarketPlan.
        /// </summary>
        private void SetMarketPlanModelForBrands(IList<MarketPlanModel> marketPlanModels)
        {
            foreach (var brand in Brands)
            {
                foreach (var marketPlan in marketPlanModels)
                {
                    SetMarketPlanModelForBrand(brand, marketPlan);
                }
            }
        }

        /// <summary>
        /// A plan whose ExhibitorId equals the brand's ExhibitorId is assigned directly. Otherwise
        /// it matches through a brand it shows: the VelvizaBrandId values must be equal, and the
        /// visited brand's ShownByVelvizaBrandId must equal that entry's ShownBy.MainBrand id. For
        /// example, brand 7 shown by 3 matches an entry for brand 7 whose ShownBy main brand is 3.
        /// An entry with a null ShownBy is skipped.
        /// </summary>
        private void SetMarketPlanModelForBrand(VisitedBrand visitedBrand, MarketPlanModel marketPlanModel)
        {
            if (visitedBrand.ExhibitorId == marketPlanModel.ExhibitorId)
                visitedBrand.MarketPlan = marketPlanModel;
            else
            {
                foreach (var brandBeingShown in marketPlanModel.BrandsBeingShown)
                {
                    if (brandBeingShown.VelvizaBrandId == visitedBrand.VelvizaBrandId && visitedBrand.ShownByVelvizaBrandId != null && brandBeingShown.ShownBy != null && visitedBrand.ShownByVelvizaBrandId == brandBeingShown.ShownBy.MainBrand.VelvizaBrandId)
                        visitedBrand.MarketPlan = marketPlanModel;
                }
            }
        }
        #endregion

        #region private properties
        ObservableCollection<VisitedBrand> brands;
        AsyncCommand scanAndSnapTappedCommand;
        AsyncCommand<VisitedBrand> brandSelectedCommand;
        AsyncCommand<VisitedBrand> togglePlanForBrandCommand;
        Command clearAllFiltersCommand;
        AsyncCommand scanTappedCommand;
        Command searchEntryFocusedCommand;
        Command listDidScroll;
        Command searchTextDidClearCommand;
        string[] filterPillNames;
        FilterPillEventArgs filterPillArgs;
        string throttledSearchString;
        string searchText;
        IFilteringHelperService filteringHelperService;
        CategoryFilterSelections selectedCategories;
        FilteredState filteredBrandFilterState;
        LocationFilterSelections selectedLocations;
        /// <summary>
        /// Kept in addition to the copy handed to the base, for the visited-brand and market-plan
        /// lookups in this class.
        /// </summary>
        private readonly IDataService dataService;
        /// <summary>
        /// Raised by PageModelVisibilityChanging while the brand detail popup is appearing, and
        /// read in VisitedBrandService_Updated to skip refreshes.
        /// </summary>
        bool shouldBlockServiceUpdates = false;
        #endregion
    }
}
