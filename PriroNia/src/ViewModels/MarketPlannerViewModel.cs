/*
 * Backs a market planner screen: it loads the buyer's plan items for the current market from the
 * data service, groups them by their scheduled-date string, and exposes a filtered copy for
 * binding. AllMarketPlanItems holds the grouped source list, and FilterMarketPlanItems rebuilds
 * FilteredMarketPlanItems from it according to SelectedFilter, or shows everything while in edit
 * mode. A sort change reloads the grouped list from the service through
 * RefreshGroupedCollectionView and then refilters. Init subscribes to the market plan service's
 * added, updated, visit and removed events, and each handler ignores events for other markets.
 * Edit mode snapshots the group order into BackupMarketPlanItems so that cancel can put it back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.ViewModels
{
    // Inside the namespace, so that its Command types win over Xamarin.Forms'.
    using MvvmHelpers.Commands;

    /// <summary>
    /// BuyerMarket, AppStateManager, AnalyticsService and the navigation and popup helpers used
    /// below are not declared here; they come from the base class.
    /// </summary>
    public class MarketPlannerViewModel : BaseMarketViewModel
    {
        /// <summary>
        /// The same instance also goes to the base constructor, along with the showroom service it
        /// returns.
        /// </summary>
        private readonly IDataService dataService;
        /// <summary>
        /// Snapshot of the group order, taken by StartEditMode and copied back by
        /// OnCancelEditPlanTappedCommand.
        /// </summary>
        private List<GroupedScheduledMarketPlan> backupMarketPlanItems;
        /// <summary>
        /// Grouped source list; every filter and the edit-mode list are built from it.
        /// </summary>
        private List<GroupedScheduledMarketPlan> allMarketPlanItems;
        private List<GroupedScheduledMarketPlan> BackupMarketPlanItems
        {
            get => backupMarketPlanItems;
            set
            {
                // List equality here is by reference, so assigning the same list raises nothing,
                // and neither do Clear or Add on it.
                if (Equals(BackupMarketPlanItems, value)) return;

                backupMarketPlanItems = value;

                RaisePropertyChanged("BackupMarketPlanItems");
            }
        }

        private List<GroupedScheduledMarketPlan> AllMarketPlanItems
        {
            get => allMarketPlanItems;
            set
            {
                if (Equals(AllMarketPlanItems, value)) return;

                allMarketPlanItems = value;
                // AreAnyPlanItemsAvailable is computed from this list, so it is raised together
                // with it, but only when a different list is assigned.
                RaisePropertyChanged("AreAnyPlanItemsAvailable");
                RaisePropertyChanged("AllMarketPlanItems");
            }
        }

        public ICommand ItemDragStarting { get; private set; }
        public ICommand ItemDraggedOver { get; private set; }
        public ICommand ItemDragLeave { get; private set; }
        public ICommand ItemDropped { get; private set; }
        public ICommand ItemDropCompleted { get; private set; }
        /// <summary>
        /// This command and StartAddingBrandsTappedCommand both run NavigateToBrandDirectoryAsync.
        /// </summary>
        public AsyncCommand SearchForBrandsCommand { get; private set; }
        public AsyncCommand StartAddingBrandsTappedCommand { get; private set; }
        public Command ItemSwipedRightCommand { get; private set; }
        public Command SortButtonTappedCommand { get; private set; }
        public Command SavePlanTappedCommand { get; private set; }
        public Command CancelEditPlanTappedCommand { get; private set; }
        public Command<MarketPlanSortActions> SortActionTappedCommand { get; private set; }
        public Command<MarketPlanFilters> FilterSelectedCommand { get; private set; }
        public Command<MarketPlanModel> PlanItemTappedCommand { get; private set; }
        public Command<MarketPlanModel> MarkAsVisitedTappedCommand { get; private set; }
        private AsyncCommand<MarketPlanModel> selectDateCommand;

        public AsyncCommand<MarketPlanModel> SelectDateCommand
        {
            get => selectDateCommand;
            set
            {
                if (Equals(SelectDateCommand, value)) return;

                selectDateCommand = value;

                RaisePropertyChanged("SelectDateCommand");
            }
        }

        /// <summary>
        /// Usually replaced by a new collection on every filter pass, so bindings see a property
        /// change; StartEditMode is the exception and edits it in place.
        /// </summary>
        private ObservableCollection<GroupedScheduledMarketPlan> filteredMarketPlanItems;

        public ObservableCollection<GroupedScheduledMarketPlan> FilteredMarketPlanItems
        {
            get => filteredMarketPlanItems;
            set
            {
                if (Equals(FilteredMarketPlanItems, value)) return;

                filteredMarketPlanItems = value;

                RaisePropertyChanged("FilteredMarketPlanItems");
            }
        }
        
        private MarketPlanFilters selectedFilter;

        public MarketPlanFilters SelectedFilter
        {
            get => selectedFilter;
            set
            {
                if (selectedFilter == value) return;
                selectedFilter = value;
                // The empty-state text depends on the filter, so it is raised as well.
                RaisePropertyChanged("FilteredStateEmptyText");
                RaisePropertyChanged("SelectedFilter");
            }
        }

        private MarketPlanSortOrder sortOrder;

        public MarketPlanSortOrder SortOrder
        {
            get => sortOrder;
            set
            {
                if (sortOrder == value) return;

                sortOrder = value;
                RaisePropertyChanged("SortOrder");
            }
        }

        private bool isSortMenuVisible;

        public bool IsSortMenuVisible
        {
            get => isSortMenuVisible;
            set
            {
                if (isSortMenuVisible == value) return;

                isSortMenuVisible = value;
                // The sort button colour depends on whether the menu is open.
                RaisePropertyChanged("SortMenuButtonColor");
                RaisePropertyChanged("IsSortMenuVisible");
            }
        }

        private bool isInEditMode;

        public bool IsInEditMode
        {
            get => isInEditMode;
            set
            {
                if (isInEditMode == value) return;

                isInEditMode = value;
                // Each of the three colour properties reads IsInEditMode, so all of them are
                // raised.
                RaisePropertyChanged("MarketPlanSearchFontImageSourceColor");
                RaisePropertyChanged("SortMenuButtonColor");
                RaisePropertyChanged("SortMenuButtonBorderColor");
                RaisePropertyChanged("IsInEditMode");
            }
        }

        /// <summary>
        /// isInitComplete makes Init run its loading and event subscriptions only once;
        /// isInitTracked makes the screen analytics call happen only once.
        /// </summary>
        private bool isInitComplete = false;
        private bool isInitTracked = false;

        private bool isCustomSortAvailable;

        public bool IsCustomSortAvailable
        {
            get => isCustomSortAvailable;
            set
            {
                if (isCustomSortAvailable == value) return;

                isCustomSortAvailable = value;
                // The menu text changes between "edit" and "create" with this flag.
                RaisePropertyChanged("CustomSortMenuItemText");
                RaisePropertyChanged("IsCustomSortAvailable");
            }
        }

        /// <summary>
        /// Counts groups, not items; it is true as soon as one date group exists.
        /// </summary>
        public bool AreAnyPlanItemsAvailable => AllMarketPlanItems.Any();

        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        [SuppressMessage("ReSharper", "EventExceptionNotDocumented")]
        public MarketPlannerViewModel(IExternalLoggingService externalLoggingService, IDataService dataService, IAppStateManager appStateManager, IConnectivity connectivityService, IAnalyticsService analyticsService, ICameraService cameraService, IPhotoAlbumService photoAlbumService, IHapticsHelper hapticsHelper, IUserPreferences userPreferences, IInAppReviewService reviewService) : 
            base(appStateManager, connectivityService, analyticsService, cameraService, photoAlbumService, dataService, dataService.GetShowroomService(), hapticsHelper, externalLoggingService, userPreferences, reviewService)
        {
            this.dataService = dataService;

            SearchForBrandsCommand = new AsyncCommand(NavigateToBrandDirectoryAsync);
            PlanItemTappedCommand = new Command<MarketPlanModel>(OnPlanItemTapped);
            MarkAsVisitedTappedCommand = new Command<MarketPlanModel>(OnMarkAsVisitedTapped);
            ItemSwipedRightCommand = new Command<MarketPlanModel>(OnRightSwipeInvoked);
            FilterSelectedCommand = new Command<MarketPlanFilters>(OnFilterSelectedCommand);
            StartAddingBrandsTappedCommand = new AsyncCommand(NavigateToBrandDirectoryAsync);
            // All three collections are created before any filter or sort code runs, so none of
            // them is null when Init starts using them.
            FilteredMarketPlanItems = new ObservableCollection<GroupedScheduledMarketPlan>();
            BackupMarketPlanItems = new List<GroupedScheduledMarketPlan>();
            AllMarketPlanItems = new List<GroupedScheduledMarketPlan>();
            SortButtonTappedCommand = new Command(OnSortButtonTappedCommand);
            SortActionTappedCommand = new Command<MarketPlanSortActions>(OnSortActionTappedCommand);
            SavePlanTappedCommand = new Command(OnSavePlanTappedCommand);
            CancelEditPlanTappedCommand = new Command(OnCancelEditPlanTappedCommand);
            SelectDateCommand = new AsyncCommand<MarketPlanModel>(AddScheduledDateToPlanItem);

            // The initial filter is set explicitly; the setter skips the change notification if
            // the value is already ViewAll.
            SelectedFilter = MarketPlanFilters.ViewAll;

            IsSortMenuVisible = false;
            IsInEditMode = false;
        }

        /// <summary>
        /// Builds one DateTime per day from the market's start to its end, inclusive, and opens the
        /// scheduling popup for the tapped plan item.
        /// </summary>
        private async Task AddScheduledDateToPlanItem(MarketPlanModel obj)
        {
            // Both market dates are read through .Value, so each must have a value or the nullable
            // access throws.
            var fromDate = AppStateManager.CurrentMarketFromDate.Value.DateTime;
            var toDate = AppStateManager.CurrentMarketToDate.Value.DateTime;
            var dateTimes = new List<DateTime>();
            // The start's time of day is kept. For example, a start at 10:00 on day 3 and an end
            // at 09:00 on day 5 gives days 3 and 4 only, because day 5 at 10:00 is past the end. A
            // start after the end gives an empty list.
            for (var date = fromDate; date <= toDate; date = date.AddDays(1))
                dateTimes.Add(date);
            
            
            var viewModel = new SelectDateForBrandModel
            {
                Brand = obj,
                DateTimes = dateTimes
            };
            await this.PushPopupPageModel<ScheduleDatesPopupPageModel>(viewModel, true);
        }

        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        [SuppressMessage("ReSharper", "EventExceptionNotDocumented")]
        public override void Init(object initData)
        {
            if (isInitComplete || initData == null) return;
            base.Init(initData);
            
            // For any other init type, base.Init has already run but isInitComplete stays false,
            // so a later call can still do the full setup.
            if (!(initData is MarketPlanNavigation viewModel)) 
                return;
            
            var marketPlanService = dataService.GetMarketPlanService();

            // The first load is left in scheduled-time order within each group; the filter is
            // applied before any sort order is chosen.
            AllMarketPlanItems = RefreshGroupedCollectionView(MarketPlanSortOrder.NotSet);
            InitializeCustomSortStatus();
            FilterMarketPlanItems();

            // Custom sort is preferred when available, otherwise date added. SetSortOrder reloads
            // only if the order differs from the current SortOrder.
            if (IsCustomSortAvailable)
            {
                SetSortOrder(MarketPlanSortOrder.CustomSort);
            }
            else
            {
                SetSortOrder(MarketPlanSortOrder.DateAdded);
            }

            // These subscriptions sit behind the isInitComplete guard, so each handler is attached
            // once per view model.
            marketPlanService.MarketPlanModelAdded += MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated += MarketPlanService_ExistingMarketPlanModelUpdated;
            marketPlanService.ShowroomVisitAddedToMarketPlan += MarketPlanService_ShowroomVisitAddedToMarketPlan;
            marketPlanService.MarketPlanModelRemoved += MarketPlanService_MarketPlanModelRemoved;

            isInitComplete = true;
            if(!isInitTracked)
            {
                isInitTracked = true;
                AnalyticsService.TrackScreenMarketInfo(ScreenContext, BuyerMarket);
            }
        }
        
        /// <summary>
        /// A null model never counts as belonging to this market.
        /// </summary>
        private bool IsOurMarket(MarketPlanModel marketPlanModel)
        {
            if (marketPlanModel is null)
                return false;
            return IsOurMarket(marketPlanModel.MarketId);
        }

        /// <summary>
        /// With no BuyerMarket, every market id is treated as foreign.
        /// </summary>
        private bool IsOurMarket(int marketId) => 
            !(BuyerMarket is null) && BuyerMarket.MarketId == marketId;

        /// <summary>
        /// Any item added to this market triggers a full reload from the service, a refilter, and a
        /// re-sort by the current SortOrder. The sort step reloads the list once more.
        /// </summary>
        private void MarketPlanService_MarketPlanModelAdded(object sender, MarketPlanModelAddedEventArgs args)
        {
            if (!IsOurMarket(args.MarketId))
                return;
            
            AllMarketPlanItems = RefreshGroupedCollectionView(MarketPlanSortOrder.NotSet);
            InitializeCustomSortStatus();
            FilterMarketPlanItems();
            SortMarketPlanItems();
        }

        /// <summary>
        /// Copies the schedule, photo count and other data onto the matching loaded item, then
        /// rebuilds, refilters and re-sorts the whole list from the service.
        /// </summary>
        private void MarketPlanService_ExistingMarketPlanModelUpdated(object sender,
            DataUpdatedEventArgs<MarketPlanModel> args)
        {
            if (!IsOurMarket(args.DataUpdated))
                return;
            
            var newPlanItem = args.DataUpdated;
            if (!(newPlanItem is null))
                foreach (var groupedMarketPlan in AllMarketPlanItems)
                    foreach (var originalPlanItem in groupedMarketPlan.Select(x => x))
                        if (newPlanItem.ExhibitorCoreBrandId == originalPlanItem.ExhibitorCoreBrandId)
                        {
                            // If Schedule is null, the null-conditional chain gives null for both
                            // schedule fields; if Schedule exists, AppointmentDateTime must have a
                            // value.
                            originalPlanItem.ScheduledDate = newPlanItem.MarketPlan.Schedule?.AppointmentDateTime.Value.DateTime.ToString();
                            originalPlanItem.ScheduleDateTime = newPlanItem.MarketPlan.Schedule?.AppointmentDateTime.Value.DateTime;                            
                            originalPlanItem.PhotoCount = newPlanItem.PhotoCount;
                            originalPlanItem.Update(newPlanItem);
                            // Break ends only the scan of the current group; the outer loop goes
                            // on through the remaining groups.
                            break;
                        }
            AllMarketPlanItems = RefreshGroupedCollectionView(MarketPlanSortOrder.NotSet);
            InitializeCustomSortStatus();
            FilterMarketPlanItems();
            SortMarketPlanItems();
        }

        /// <summary>
        /// A visit only updates the matching item objects in place. Grouping, filtering and counts
        /// are not recomputed here.
        /// </summary>
        private void MarketPlanService_ShowroomVisitAddedToMarketPlan(object sender,
            DataUpdatedEventArgs<MarketPlanModel> args)
        {
            if (!IsOurMarket(args.DataUpdated))
                return;
            
            var newPlanItem = args.DataUpdated;
            if (!(newPlanItem is null))
                foreach (var groupedMarketPlan in AllMarketPlanItems)
                    foreach (var originalPlanItem in groupedMarketPlan.Select(x => x))
                        if (newPlanItem.ExhibitorCoreBrandId == originalPlanItem.ExhibitorCoreBrandId)
                        {
                            originalPlanItem.Update(newPlanItem);
                            break;
                        }
        }

        /// <summary>
        /// Regroups the remaining service items by their ScheduledDate string, in the order each
        /// date first appears, then refilters and re-sorts.
        /// </summary>
        private void MarketPlanService_MarketPlanModelRemoved(object sender, MarketPlanModelRemovedEventArgs args)
        {
            if (!IsOurMarket(args.MarketId))
                return;
            
            var currentMarketPlanModels = dataService.GetMarketPlanService().GetMarketPlans(BuyerMarket.MarketId);
            var groupedMarketPlans = currentMarketPlanModels.Select(mp => mp.ScheduledDate)
                .Distinct()
                .ToList()
                .Select(date => new GroupedScheduledMarketPlan(date, new List<MarketPlanModel>()))
                .ToList();
            foreach (var groupedMarketPlan in groupedMarketPlans)
            {
                foreach (var marketPlanModel in currentMarketPlanModels)
                    if (groupedMarketPlan.ScheduledDate == marketPlanModel.ScheduledDate)
                        groupedMarketPlan.Add(marketPlanModel);
                // Set to the number of remaining models once per group, always to the same value.
                // With no groups it is not set here, but SortMarketPlanItems below recalculates it
                // anyway.
                MarketPlanCount = currentMarketPlanModels.Count;
            }

            // Clearing the old list does not affect FilteredMarketPlanItems, because that
            // collection was built as a copy.
            AllMarketPlanItems.Clear();
            // This descending string order is temporary: SortMarketPlanItems below replaces the
            // list again using RefreshGroupedCollectionView's ordering.
            AllMarketPlanItems = groupedMarketPlans
                .OrderByDescending(x => x.ScheduledDate)
                .ToList();
            InitializeCustomSortStatus();
            FilterMarketPlanItems();
            SortMarketPlanItems();
        }

        /// <summary>
        /// The base class runs first, then the market-plan tutorial is shown.
        /// </summary>
        protected override async void ViewHasAppeared()
        {
            base.ViewHasAppeared();
            await ShowTutorial(TutorialType.MarketPlan);
        }

        private void InitializeCustomSortStatus()
        {
            foreach (var groupItem in AllMarketPlanItems)
            {
            }
        }

        /// <summary>
        /// Every sort change takes this path: a reload from the service in the current SortOrder,
        /// followed by a refilter.
        /// </summary>
        private void SortMarketPlanItems()
        {
            AllMarketPlanItems = RefreshGroupedCollectionView(SortOrder);
            FilterMarketPlanItems();
        }

        /// <summary>
        /// Passed with every analytics call this view model makes.
        /// </summary>
        public override string ScreenContext => "market planner view";

        private void OnSortButtonTappedCommand()
        {
            IsSortMenuVisible = !IsSortMenuVisible;
        }

        public string CustomSortMenuItemText
        {
            get
            {
                return IsCustomSortAvailable ? "edit custom sort" : "create custom sort";
            }
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void OnSortActionTappedCommand(MarketPlanSortActions action)
        {
            switch (action)
            {
                case MarketPlanSortActions.Alphabetical:
                    SetSortOrder(MarketPlanSortOrder.Alphabetical);
                    break;
                case MarketPlanSortActions.Building:
                    SetSortOrder(MarketPlanSortOrder.Building);
                    break;
                case MarketPlanSortActions.DateAdded:
                    SetSortOrder(MarketPlanSortOrder.DateAdded);
                    break;
                case MarketPlanSortActions.CustomSort:
                    SetSortOrder(MarketPlanSortOrder.CustomSort);
                    break;
                case MarketPlanSortActions.EditCustomSort:
                    StartEditMode();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("action");
            }

            IsSortMenuVisible = false;
        }

        /// <summary>
        /// Does nothing when the requested order is already current, so picking the active sort
        /// does not reload the list.
        /// </summary>
        private void SetSortOrder(MarketPlanSortOrder sortOrder)
        {
            if (sortOrder == SortOrder) return;

            SortOrder = sortOrder;
            SortMarketPlanItems();
        }
        
        /// <summary>
        /// The number shown on the "View All" button. A refresh sets it to the total, and the
        /// visited and not-visited filters set it to their own counts.
        /// </summary>
        int marketPlanCount;
        public int MarketPlanCount
        {
            get => marketPlanCount;
            set
            {
                if (marketPlanCount == value) return;

                marketPlanCount = value;

                RaisePropertyChanged("FormattedClearAllButtonText");
                RaisePropertyChanged("MarketPlanCount");
            }
        }

        /// <summary>
        /// The total from the last refresh, kept so that ShowAllMarketPlanItems can restore the
        /// count after a narrower filter.
        /// </summary>
        int defaultMarketPlanCount;

        int DefaultMarketPlanCount
        {
            get => defaultMarketPlanCount;
            set
            {
                if (defaultMarketPlanCount == value) return;

                defaultMarketPlanCount = value;

                RaisePropertyChanged("defaultMarketPlanCount");
            }
        }

        public string FormattedClearAllButtonText
        {
            get
            {
                // For example, a count of 0 gives "View All" and a count of 7 gives "View All 7".
                if (MarketPlanCount == 0)
                    return "View All";
                return $"View All {MarketPlanCount}";
            }
        }

        public string FormattedMarketSummary
        {
            get
            {
                // The checks run in order, so each later member access is reached only when the
                // objects before it are non-null.
                if (BuyerMarket == null || BuyerMarket.Market == null || BuyerMarket.Market.FromDate == null)
                    return "Unknown Market";
                return $"{BuyerMarket.ChannelName} | {BuyerMarket.Market.Season} {BuyerMarket.Market.FromDate.Value.Year}";
            }
        }

        public string FilteredStateEmptyText
        {
            get
            {
                // Each filter has its own empty-state wording; ViewAll falls through to the
                // generic text.
                if (SelectedFilter == MarketPlanFilters.ViewNotVisited)
                    return "Congratulations - you've visited all the Showrooms in your Market Plan!";
                if (SelectedFilter == MarketPlanFilters.ViewVisited)
                    return "None of the Showrooms in your Market Plan are marked as visited yet.";

                return "Based on your filter selection, we don't have any brands to show you";
            }
        }

        public string NoBrandsInPlanEmptyText
        {
            get
            {
                // The registration requirement is checked before registration status, so a market
                // without it always shows the unavailable message.
                if (!DoesMarketRequireRegistration)
                {
                    return "The Market Planner is not available for this market.";
                }
                
                if (BuyerMarket == null || !BuyerMarket.IsUserRegistered)
                {
                    return $"Register for {BuyerMarket?.ChannelName} to begin adding brands to your plan.";
                }

                return "You don't have any brands in your plan yet, add some to get started!";
            }
        }

        private async Task NavigateToBrandDirectoryAsync()
        {
            // Switches tabs and records the analytics event; nothing is awaited.
            NavigateToTab(TabbedViewIndices.BrandDirectoryViewIndex);
            AnalyticsService.TrackEvent(ScreenContext, "search for brands button pressed");
        }

        private async void OnPlanItemTapped(MarketPlanModel marketPlanModel)
        {
            // Nothing happens unless the model, its MarketPlan and the matching showroom lookup
            // are all non-null.
            if (!(marketPlanModel is null) && !(marketPlanModel.MarketPlan is null))
            {
                var showroom = dataService.GetShowroomService().GetExhibitor(marketPlanModel);
                if (showroom != null)
                {
                    var navArgs = new BaseMarketPageNavigationArgs { BuyerMarket = BuyerMarket, Brand = showroom };
                    await this.PushPageModel<ShowroomDetailsPageModel>(navArgs);
                }
            }
        }

        private void OnMarkAsVisitedTapped(MarketPlanModel marketPlanModel)
        {
            // Only items not yet visited are marked. BuyerMarket.UserRegistration is read for the
            // buyer id, so it must be set.
            if (!(marketPlanModel is null) && !(marketPlanModel.MarketPlan is null) && !marketPlanModel.HasBeenVisited)
            {
                dataService.GetShowroomService()
                    .SetShowroomToVisited(marketPlanModel.ExhibitorCoreBrandId, BuyerMarket.UserRegistration.BuyerId, BuyerMarket.MarketId);
                HapticResponse(HapticFeedbackType.Click);
            }
        }

        public Color MarketPlanSearchFontImageSourceColor
        {
            get
            {
                // Looks colours up by key in the application resources, so those keys must exist
                // there.
                return IsInEditMode? (Color)App.Current.Resources["TextColorLight"] : (Color)App.Current.Resources["AppDarkGreen"];
            }
        }

        public Color SortMenuButtonColor
        {
            get
            {
                // Green while editing or while the menu is open, otherwise dark text colour.
                if (IsInEditMode)
                    return (Color)App.Current.Resources["AppDarkGreen"];
                if (IsSortMenuVisible)
                    return (Color)App.Current.Resources["AppDarkGreen"];

                return (Color)App.Current.Resources["TextColorDark"];
            }
        }

        /// <summary>
        /// A border shows only in edit mode.
        /// </summary>
        public Color SortMenuButtonBorderColor =>
            IsInEditMode ? (Color)App.Current.Resources["ExtraLightGray"] : Color.Transparent;

        private void FilterMarketPlanItems()
        {
            // Edit mode always shows every group, so the reorderable list matches
            // AllMarketPlanItems, which save and cancel rebuild.
            if (IsInEditMode)
            {
                ShowAllMarketPlanItems();
                return;
            }

            switch (SelectedFilter)
            {
                case MarketPlanFilters.ViewAll:
                    ShowAllMarketPlanItems();
                    return;
                case MarketPlanFilters.ViewVisited:
                    ShowVisitedMarketPlanItems();
                    return;
                case MarketPlanFilters.ViewNotVisited:
                    ShowNotVisitedMarketPlanItems();
                    return;
                default:
                    throw new ArgumentOutOfRangeException("SelectedFilter");
            }
        }

        private void ShowAllMarketPlanItems()
        {
            // Restores the total recorded by the last refresh.
            MarketPlanCount = DefaultMarketPlanCount;
            FilteredMarketPlanItems = new ObservableCollection<GroupedScheduledMarketPlan>(AllMarketPlanItems);
        }

        /// <summary>
        /// Builds new groups with the same date keys, each holding only visited items, and drops
        /// groups that end up empty. For example, group A with 2 items (1 visited) and group B with
        /// 1 unvisited item gives one group A with 1 item and a count of 1.
        /// </summary>
        private void ShowVisitedMarketPlanItems()
        {
            var computedMarketPlan = new ObservableCollection<GroupedScheduledMarketPlan>();
            var count = 0;
            foreach (var groupItem in AllMarketPlanItems)
            {
                var visitedShowrooms = new List<MarketPlanModel>();
                foreach (var brandPlanItem in groupItem)
                {
                    // Items whose date string differs from their group's key are skipped, so each
                    // item can appear only under its own date.
                    if (brandPlanItem.ScheduledDate != groupItem.ScheduledDate)
                        continue;

                    if (brandPlanItem.HasBeenVisited)
                    {
                        visitedShowrooms.Add(brandPlanItem);
                        count++;
                    }
                }

                if (visitedShowrooms.Count != 0)
                    computedMarketPlan.Add(new GroupedScheduledMarketPlan(groupItem.ScheduledDate, visitedShowrooms));
            }
            MarketPlanCount = count;
            FilteredMarketPlanItems = new ObservableCollection<GroupedScheduledMarketPlan>(computedMarketPlan);
        }

        /// <summary>
        /// Mirror of ShowVisitedMarketPlanItems that keeps only unvisited items and drops groups
        /// left empty.
        /// </summary>
        private void ShowNotVisitedMarketPlanItems()
        {
            var computedMarketPlan = new ObservableCollection<GroupedScheduledMarketPlan>();
            var count = 0;
            foreach (var groupItem in AllMarketPlanItems)
            {
                var unvisitedShowrooms = new List<MarketPlanModel>();
                foreach (var brandPlanItem in groupItem)
                {
                    if (brandPlanItem.ScheduledDate != groupItem.ScheduledDate)
                        continue;

                    if (!brandPlanItem.HasBeenVisited)
                    {
                        unvisitedShowrooms.Add(brandPlanItem);
                        count++;
                    }
                }

                if (unvisitedShowrooms.Count != 0)
                    computedMarketPlan.Add(new GroupedScheduledMarketPlan(groupItem.ScheduledDate, unvisitedShowrooms));
            }
            MarketPlanCount = count;
            FilteredMarketPlanItems = new ObservableCollection<GroupedScheduledMarketPlan>(computedMarketPlan);
        }

        /// <summary>
        /// Reloads all plan items for BuyerMarket's market (so BuyerMarket must be set), groups
        /// them by date string and sorts within groups. It also sets MarketPlanCount and
        /// DefaultMarketPlanCount to the total.
        /// </summary>
        private List<GroupedScheduledMarketPlan> RefreshGroupedCollectionView(MarketPlanSortOrder sortOrder)
        {
            // Empties the current list object; callers assign the returned list in its place.
            AllMarketPlanItems.Clear();
            // Ordering by ScheduleDateTime first makes the distinct date strings, and so the
            // groups, come out in time order.
            var flatCollection = dataService.GetMarketPlanService().GetMarketPlans(BuyerMarket.MarketId)
                .OrderBy(x=>x.ScheduleDateTime);
            var grouped = flatCollection.Select(mp=>mp.ScheduledDate)
                .Distinct()
                .ToList()
                .Select(date => new GroupedScheduledMarketPlan(date, new List<MarketPlanModel>())).ToList();
            
            foreach (var groupedItem in grouped)
            foreach (var groupItem in flatCollection)
                if (groupedItem.ScheduledDate == groupItem.ScheduledDate)
                    groupedItem.Add(groupItem);
            MarketPlanCount = flatCollection.Count();
            DefaultMarketPlanCount = MarketPlanCount;

            // NotSet and CustomSort match no case, so those groups keep the scheduled-time order
            // from the query.
            switch (sortOrder)
            {
                case MarketPlanSortOrder.Alphabetical:
                    grouped.ForEach(x=> x.Sort(new MarketItineraryComparer(true, "BrandName")));
                    break;
                case MarketPlanSortOrder.Building:
                    grouped.ForEach(x => x.Sort(new BuildingSortComparer()));
                    break;
                case MarketPlanSortOrder.DateAdded:
                    grouped.ForEach(x=> x.Sort(new MarketItineraryComparer(true, "DateAdded")));
                    break;
            }
            // True sorts above false and OrderByDescending is stable, so every dated group keeps
            // its order and "Unscheduled" moves to the end. For example, [Unscheduled, D1, D2]
            // becomes [D1, D2, Unscheduled].
            return grouped.OrderByDescending(x => x.ScheduledDate != "Unscheduled").ToList();
        }

        /// <summary>
        /// Button command for the "unable to remove" popup; it only closes that popup.
        /// </summary>
        private async void OnUnableToRemoveDismiss()
        {
            await PopPopupPageModel(true);
        }

        /// <summary>
        /// Right swipe removes a plan item through the service. A visited item is refused with a
        /// popup, and a failed removal shows an alert.
        /// </summary>
        public async void OnRightSwipeInvoked(MarketPlanModel itemToRemove)
        {
            if (itemToRemove == null)
                return;

            if (itemToRemove.HasBeenVisited)
            {
                // Details of the refused item are passed to the popup as its extra info.
                var extraData = 
                    $"Showroom name: {itemToRemove.BrandName}; ExhibitorCoreBrandId: {itemToRemove.ExhibitorCoreBrandId}; Location: {itemToRemove.FormattedLocation}";

                await this.PushPopupPageModel<MessagePopupPageModel>(new PopupParams
                {
                    initData = new MessageParams
                    {
                        Title = "unable to remove",
                        Message = "sorry, you cannot remove this showroom!",
                        SubMessage = "any showroom with activity associated with it cannot be removed from your plan.",
                        ExtraInfo = extraData,
                        ButtonStartName = "got it",
                        ButtonStartCommand = OnUnableToRemoveDismiss,
                        FontIcon = "\uE932"
                    }
                }, true);
            }
            else if (dataService.GetMarketPlanService().RemoveMarketPlanItem(itemToRemove))
            {
                // After a successful removal only the current list is refiltered; within this
                // class, the grouped list is rebuilt only by
                // MarketPlanService_MarketPlanModelRemoved.
                RaisePropertyChanged("FormattedClearAllButtonText");
                InitializeCustomSortStatus();
                FilterMarketPlanItems();
            }
            else
            {
                await DisplayAlert("Could not delete",
                    "We had trouble deleting your plan item - please try again.", "OK");
            }
        }

        private void StartEditMode()
        {
            // The backup holds the same group objects as AllMarketPlanItems, so it records the
            // order of the groups. The filtered collection is refilled in place, which raises
            // collection-change events rather than a property change.
            BackupMarketPlanItems.Clear();
            FilteredMarketPlanItems.Clear();
            foreach (var groupItem in AllMarketPlanItems)
            {
                BackupMarketPlanItems.Add(groupItem);
                FilteredMarketPlanItems.Add(groupItem);
            }

            IsInEditMode = true;
        }

        /// <summary>
        /// Makes the edited group order the new source list and switches to custom sort, without
        /// reloading from the service.
        /// </summary>
        private void OnSavePlanTappedCommand()
        {
            // Edit mode is turned off first so that FilterMarketPlanItems below applies
            // SelectedFilter again instead of showing everything.
            IsInEditMode = false;

            // Assigned through the property, not SetSortOrder, so no reload replaces the edited
            // order; a later SetSortOrder(CustomSort) is then a no-op.
            SortOrder = MarketPlanSortOrder.CustomSort;
            var count = 0;
            AllMarketPlanItems.Clear();
            foreach (var groupItem in FilteredMarketPlanItems)
            {
                count++;
                AllMarketPlanItems.Add(groupItem);
            }
            InitializeCustomSortStatus();
            FilterMarketPlanItems();

            var marketPlanService = dataService.GetMarketPlanService();
        }

        /// <summary>
        /// Leaves edit mode, copies the group order saved by StartEditMode back in place, and
        /// refilters.
        /// </summary>
        private void OnCancelEditPlanTappedCommand()
        {
            IsInEditMode = false;
            AllMarketPlanItems.Clear();
            foreach (var groupItem in BackupMarketPlanItems)
                AllMarketPlanItems.Add(groupItem);

            FilterMarketPlanItems();
        }

        private void OnItemDragStarting(MarketPlanModel itemBeingDragged)
        {
            if(itemBeingDragged != null) itemBeingDragged.IsBeingDragged = true;
        }

        /// <summary>
        /// The item being dragged never marks itself as dragged over, so only other items show the
        /// drop highlight.
        /// </summary>
        private void OnItemDraggedOver(MarketPlanModel itemBeingDraggedOver)
        {
            if (itemBeingDraggedOver != null)
                itemBeingDraggedOver.IsBeingDraggedOver = !itemBeingDraggedOver.IsBeingDragged;

        }

        private void OnItemDragLeave(MarketPlanModel itemNoLongerBeingDraggedOver)
        {
            if (itemNoLongerBeingDraggedOver != null)
                itemNoLongerBeingDraggedOver.IsBeingDraggedOver = false;
        }

        private void OnItemDropped(MarketPlanModel itemDroppedOnto)
        {

        }

        private void OnItemDropCompleted(MarketPlanModel itemNoLongerBeingDragged)
        {
            itemNoLongerBeingDragged.IsBeingDragged = false;
        }

        /// <summary>
        /// Filter taps are ignored while editing, so the full reorderable list is not replaced
        /// mid-edit.
        /// </summary>
        public void OnFilterSelectedCommand(MarketPlanFilters selectedFilter)
        {
            if (IsInEditMode)
                return;

            SelectedFilter = selectedFilter;
            FilterMarketPlanItems();
        }
    }
}
