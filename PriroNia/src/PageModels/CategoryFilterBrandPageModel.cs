/*
 * Builds and edits a brand filter by product category, shown as collapsible groups of selectable
 * subcategories. Each category has two group objects with the same key: one in MarketCategories,
 * which the list shows, and one in MarketCategoriesRef. A collapsed category shows its empty
 * group, and tapping the header swaps the two objects. Every edit updates both lists where needed,
 * republishes them and calls FilterSelections, which stores pending selections on the filtering
 * helper and refreshes the result count and button states. ApplyAllSelectionsAsync copies the
 * pending selections to the saved ones, while closing or cancelling reverts the pending selections
 * to the saved ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PriroNia.Collections;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    /// <summary>
    /// Reuses the shared filter page behaviour from the base class (busy state, pills, action and
    /// clear buttons) and adds category grouping on top of it.
    /// </summary>
    public class CategoryFilterBrandPageModel : BaseFilterBrandPageModel, IHasListViewModel
    {
        /// <summary>
        /// Used only to read the market's channel category tree when no saved selections exist.
        /// </summary>
        private readonly IDataService dataService;

        public override string FilterPillName => "category";
        public override string ScreenContext => "category filter brand page";

        #region Properties

        private Action<ObservableGroupCollection<string, SelectableCategory>> onHeaderTappedAction;
        public Action<ObservableGroupCollection<string, SelectableCategory>> OnHeaderTappedAction
        {
            get { return onHeaderTappedAction; }
            set
            {
                if (Equals(OnHeaderTappedAction, value))
                    return;

                onHeaderTappedAction = value;
                RaisePropertyChanged(nameof(OnHeaderTappedAction));
            }
        }

        private Command<ObservableGroupCollection<string, SelectableCategory>> headerSelectedCommand;
        public Command<ObservableGroupCollection<string, SelectableCategory>> HeaderSelectedCommand
        {
            get { return headerSelectedCommand; }
            set
            {
                if (Equals(HeaderSelectedCommand, value))
                    return;

                headerSelectedCommand = value;
                RaisePropertyChanged(nameof(HeaderSelectedCommand));
            }
        }

        private Command<SelectableCategory> floorSelectedCommand;
        public Command<SelectableCategory> FloorSelectedCommand
        {
            get { return floorSelectedCommand; }
            set
            {
                if (Equals(FloorSelectedCommand, value))
                    return;

                floorSelectedCommand = value;
                RaisePropertyChanged(nameof(FloorSelectedCommand));
            }
        }

        private Command clearAllSelectionsCommand;
        public Command ClearAllSelectionsCommand
        {
            get { return clearAllSelectionsCommand; }
            set
            {
                if (Equals(clearAllSelectionsCommand, value))
                    return;

                clearAllSelectionsCommand = value;
                RaisePropertyChanged(nameof(ClearAllSelectionsCommand));
            }
        }

        private Command<ObservableGroupCollection<string, SelectableCategory>> selectAllOrNoneCommand;
        public Command<ObservableGroupCollection<string, SelectableCategory>> SelectAllOrNoneCommand
        {
            get { return selectAllOrNoneCommand; }
            set
            {
                if (Equals(SelectAllOrNoneCommand, value))
                    return;

                selectAllOrNoneCommand = value;
                RaisePropertyChanged(nameof(SelectAllOrNoneCommand));
            }
        }

        private AsyncCommand applySelectionsCommand;
        public AsyncCommand ApplySelectionsCommand
        {
            get { return applySelectionsCommand; }
            set
            {
                if (Equals(applySelectionsCommand, value))
                    return;

                applySelectionsCommand = value;
                RaisePropertyChanged(nameof(ApplySelectionsCommand));
            }
        }

        /// <summary>
        /// Groups bound to the list view, one per level-2 category name, ordered by key. A
        /// collapsed category's group here is empty, and its items sit in the matching group of
        /// MarketCategoriesRef.
        /// </summary>
        private ObservableCollection<ObservableGroupCollection<string, SelectableCategory>> marketCategories;
        public ObservableCollection<ObservableGroupCollection<string, SelectableCategory>> MarketCategories
        {
            get { return marketCategories; }
            set
            {
                if (Equals(MarketCategories, value))
                    return;

                marketCategories = value;
                RaisePropertyChanged(nameof(MarketCategories));
            }
        }

        /// <summary>
        /// Counterpart groups, in the same key order as MarketCategories. HeaderSelected swaps
        /// entries between the two lists, so for a given key each list holds one of the pair's two
        /// group objects.
        /// </summary>
        private List<ObservableGroupCollection<string, SelectableCategory>> marketCategoriesRef = new List<ObservableGroupCollection<string, SelectableCategory>>();
        public List<ObservableGroupCollection<string, SelectableCategory>> MarketCategoriesRef
        {
            get { return marketCategoriesRef; }
            set
            {
                if (Equals(MarketCategoriesRef, value))
                    return;

                marketCategoriesRef = value;
                RaisePropertyChanged(nameof(MarketCategoriesRef));
            }
        }

        private string viewResultsButtonText;
        public string ViewResultsButtonText
        {
            get { return viewResultsButtonText; }
            set
            {
                // Ordinal comparison, so only an exact text change raises a property change.
                if (string.Equals(viewResultsButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }
                viewResultsButtonText = value;
                RaisePropertyChanged(nameof(ViewResultsButtonText));
            }
        }

        /// <summary>
        /// List view supplied by the page; HeaderSelected needs it to scroll to a group after it
        /// expands or collapses.
        /// </summary>
        private IHasListView theListView;
        public IHasListView TheListView
        {
            get { return theListView; }
            set
            {
                if (Equals(TheListView, value))
                    return;

                theListView = value;
                RaisePropertyChanged(nameof(TheListView));
            }
        }

        #endregion

        public CategoryFilterBrandPageModel(IFilteringHelperService filteringHelperService, 
                                            IAppStateManager appStateManager, 
                                            IDataService dataService, 
                                            IExternalLoggingService externalLoggingService,
                                            IConnectivity connectivityService,
                                            IAppServices appServices,
                                            IAnalyticsService analyticsService,
                                            IUserPreferences userPreferences,
                                            IInAppReviewService reviewService,
                                            IStorageManager storageManager)
            : base(filteringHelperService,
                   appStateManager,
                   externalLoggingService,
                   connectivityService,
                   appServices,
                   analyticsService,
                   dataService,
                   userPreferences,
                   reviewService,
                   storageManager)
        {
            // Kept locally because SetupFiltersAsync builds the category tree from the channel
            // service.
            this.dataService = dataService;

            // Each command forwards to a private handler below, and every synchronous handler ends
            // by calling FilterSelections.
            HeaderSelectedCommand = new Command<ObservableGroupCollection<string, SelectableCategory>>(HeaderSelected);
            FloorSelectedCommand = new Command<SelectableCategory>(FloorSelected);
            ClearAllSelectionsCommand = new Command(ClearAllSelections);
            SelectAllOrNoneCommand = new Command<ObservableGroupCollection<string, SelectableCategory>>(SelectAllOrNoneItems);
            ApplySelectionsCommand = new AsyncCommand(ApplyAllSelectionsAsync);

            // Both buttons start disabled; FilterSelections enables them once selections or a
            // saved filter exist.
            SetActionButtonEnabledState(false);
            SetClearButtonEnabledState(false);
        }

        /// <summary>
        /// async void because it overrides a synchronous Init, so exceptions from setup are handled
        /// inside SetupFiltersAsync rather than by a caller.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            // IsBusy flips here, and filters load only when the flip leaves it false, which is
            // when IsBusy was true on entry.
            IsBusy = !IsBusy;

            if (!IsBusy)
            {
                await SetupFiltersAsync();
            }
        }

        /// <summary>
        /// Fills both group lists either from the saved filter or from the market channel, then
        /// runs FilterSelections once so the button text and enabled states match the loaded data.
        /// </summary>
        private async Task SetupFiltersAsync()
        {
            try
            {
                // A saved filter with selections makes this a restore, and it also makes
                // FilterSelections keep the action button enabled so an emptied filter can still
                // be applied.
                HasPreviousChanges = filteringHelperService.SavedSelectedCategories.HasSelections;

                if (HasPreviousChanges)
                {
                    // Items are copied from both saved lists into one flat list, so the restored
                    // groups hold new SelectableCategory objects rather than the saved ones.
                    var list = new List<SelectableCategory>();
                    
                    foreach (var market in filteringHelperService.SavedSelectedCategories.Markets)
                    {
                        foreach (var item in market)
                        {
                            var selCat = new SelectableCategory
                            {
                                CategoryName = item.CategoryName,
                                IsSelected = item.IsSelected,
                                SubCategory = item.SubCategory
                            };

                            list.Add(selCat);
                        }
                    }

                    foreach (var market in filteringHelperService.SavedSelectedCategories.MarketsRef)
                    {
                        foreach (var item in market)
                        {
                            var selCat = new SelectableCategory
                            {
                                CategoryName = item.CategoryName,
                                IsSelected = item.IsSelected,
                                SubCategory = item.SubCategory
                            };

                            list.Add(selCat);
                        }
                    }

                    // Items are sorted by subcategory name before grouping, so each group keeps
                    // that order. Groups are then sorted by category name. For example, Tees and
                    // Jackets under Apparel become group Apparel: Jackets, Tees.
                    var markets = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(list.OrderBy(x => x.SubCategory.DisplayName)
                                                                                                                       .GroupBy(x => x.CategoryName)
                                                                                                                       .Select(x => new ObservableGroupCollection<string, SelectableCategory>(x))
                                                                                                                       .OrderBy(x => x.Key));

                    // Built from the same flat list, so a restored display group and its
                    // counterpart share the same item instances.
                    var marketsRef = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(list.OrderBy(x => x.SubCategory.DisplayName)
                                                                                                                          .GroupBy(x => x.CategoryName)
                                                                                                                          .Select(x => new ObservableGroupCollection<string, SelectableCategory>(x))
                                                                                                                          .OrderBy(x => x.Key));

                    // Restores each saved group's selection state and empties the groups that were
                    // empty when saved, which re-creates the saved collapsed or expanded layout.
                    foreach (var grouping in filteringHelperService.SavedSelectedCategories.Markets)
                    {
                        var marketItem = markets.First(x => x.Key == grouping.Key);
                        marketItem.SelectedState = grouping.SelectedState;

                        if (grouping.Count() == 0)
                        {
                            marketItem.Clear();
                        }
                    }

                    foreach (var grouping in filteringHelperService.SavedSelectedCategories.MarketsRef)
                    {
                        // Throws if a saved key has no rebuilt group, and the catch block below
                        // then shows the load error.
                        var marketItem = marketsRef.First(x => x.Key == grouping.Key);
                        marketItem.SelectedState = grouping.SelectedState;

                        if (grouping.Count() == 0)
                        {
                            marketItem.Clear();
                        }
                    }

                    // Clear and apply start enabled because a saved filter is present.
                    AllowClear = true;
                    AllowApply = true;

                    // Copied into plain lists so the restored collections do not share list
                    // objects with the saved selections.
                    MarketCategoriesRef = marketsRef.ToList();
                    MarketCategories = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(markets);
                }
                else
                {
                    // The channel-based path does not finish synchronously in the loop above, so
                    // the busy indicator is set here and is cleared again after both branches.
                    IsBusy = true;

                    // A missing channel leaves both group lists unchanged, and FilterSelections
                    // still runs below.
                    var channel = dataService.GetChannelService().GetMarketChannel(ParentViewModel.BuyerMarket.Market.MarketId);

                    if (channel != null)
                    {
                        var list = new List<SelectableCategory>();

                        // Top-level categories are flattened away. Groups are keyed by the level-2
                        // display name, so level-2 categories with the same name under different
                        // parents merge into one group.
                        foreach (var category in channel.Categories)
                        {
                            foreach (var l2category in category.Categories)
                            {
                                // Some hierarchies only have one level, so we will add a static level 2 and
                                // populate it with a selectable category that doesn't actually filter.
                                if (l2category.Categories.Count == 0)
                                {
                                    var selCat = new SelectableCategory
                                    {
                                        CategoryName = l2category.DisplayName
                                    };

                                    selCat.SubCategory = new EvsaVia.OblaDor.Shared.Realm.Category.CategoryLevel3
                                    {
                                        DisplayName = l2category.DisplayName
                                    };

                                    list.Add(selCat);

                                    continue;

                                }

                                // Each level-3 category becomes one selectable item in its level-2
                                // group.
                                foreach (var l3category in l2category.Categories)
                                {
                                    var selCat = new SelectableCategory
                                    {
                                        CategoryName = l2category.DisplayName,
                                    };
                                    selCat.SubCategory = l3category;

                                    list.Add(selCat);
                                }

                            }

                        }

                        // markets and MarketCategoriesRef group the same items into separate group
                        // objects, one list for display and one for the counterpart.
                        var markets = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(list.OrderBy(x => x.SubCategory.DisplayName)
                                                                                                                           .GroupBy(x => x.CategoryName)
                                                                                                                           .Select(x => new ObservableGroupCollection<string, SelectableCategory>(x))
                                                                                                                           .OrderBy(x => x.Key));

                        MarketCategoriesRef = new List<ObservableGroupCollection<string, SelectableCategory>>(list.OrderBy(x => x.SubCategory.DisplayName)
                                                                                                                   .GroupBy(x => x.CategoryName)
                                                                                                                   .Select(x => new ObservableGroupCollection<string, SelectableCategory>(x))
                                                                                                                   .OrderBy(x => x.Key));

                        // The display groups are emptied so every category starts collapsed. This
                        // clears only the display-side groups, and the counterpart groups keep the
                        // items.
                        var displayMarkets = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(markets);

                        foreach (var li in displayMarkets)
                        {
                            li.Clear();
                        }

                        MarketCategories = displayMarkets;
                    }
                }

                // Cleared here for both branches, before filtering, so a restore that never set
                // IsBusy to true still ends with it false.
                IsBusy = false;

                // Computes the initial result count and button states from whatever was loaded.
                FilterSelections();
            }
            catch (Exception ex)
            {
                // A load failure is logged, any open popup is closed and the user gets an alert.
                // The lists stay as they were before the failure.
                RecordHandleException(ex);

                if (CoreMethods.HasPopupPageOpen(this))
                {
                    await CoreMethods.PopPopupPageModel(true);
                }

                await CoreMethods.DisplayAlert("Error", "Filter data failed to load", "OK");
            }
        }

        /// <summary>
        /// Toggles a whole category. If no item in either group of the pair is selected, all items
        /// become selected. Otherwise all items become deselected.
        /// </summary>
        private void SelectAllOrNoneItems(ObservableGroupCollection<string, SelectableCategory> groupItem)
        {
            HapticResponse(HapticFeedbackType.Click);

            var masterList = MarketCategories.Where(x => x.Key == groupItem.Key).FirstOrDefault();
            var shadowList = MarketCategoriesRef.Where(x => x.Key == groupItem.Key).FirstOrDefault();

            var masterSelected = masterList.Where(x => x.IsSelected);
            var shadowSelected = shadowList.Where(x => x.IsSelected);

            // Both groups are checked because only one of the pair may hold items. For example, a
            // collapsed category with 3 items and 1 selected in its counterpart gives counts 0 and
            // 1, so everything is deselected.
            var shouldSelect = false;
            if (masterSelected.Count() == 0 && shadowSelected.Count() == 0)
            {
                shouldSelect = true;
            }

            // The new value is written through both groups, so it reaches the items whichever side
            // currently holds them.
            foreach (var item in masterList)
            {
                item.IsSelected = shouldSelect;
            }

            foreach (var item in shadowList)
            {
                item.IsSelected = shouldSelect;
            }

            // The header state is set on both group objects, so the state is correct whichever one
            // is visible after the next swap.
            if (shouldSelect)
            {
                shadowList.SelectedState = SelectionState.AllSelected;
                masterList.SelectedState = SelectionState.AllSelected;
            }
            else
            {
                shadowList.SelectedState = SelectionState.NoneSelected;
                masterList.SelectedState = SelectionState.NoneSelected;
            }

            // New collection instances are assigned because the setters ignore the same instance,
            // and this forces bindings to refresh the item and header states.
            MarketCategories = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(MarketCategories.ToList());
            MarketCategoriesRef = new List<ObservableGroupCollection<string, SelectableCategory>>(MarketCategoriesRef.ToList());

            FilterSelections();
        }

        /// <summary>
        /// Publishes the current lists as the pending selection, asks the helper for the matching
        /// brands in the parent's market and updates the button text and enabled states. A null
        /// result leaves the buttons and text as they were.
        /// </summary>
        private void FilterSelections()
        {
            // Markets is a snapshot list, and MarketsRef is the current counterpart list object
            // itself.
            filteringHelperService.SelectedCategories = new CategoryFilterSelections
            {
                Markets = MarketCategories.ToList(),
                MarketsRef = MarketCategoriesRef
            };

            var result = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);

            if (result == null)
                return;

            // Taken from the pending selection just assigned, not from the saved one.
            var Filtered = filteringHelperService.SelectedCategories.HasSelections;

            // Without a saved filter, apply and clear are possible only while something is
            // selected, and the text shows a count only when filtered. For example, 12 matching
            // brands gives view 12 results.
            if (!HasPreviousChanges)
            {
                if (!Filtered)
                {
                    ViewResultsButtonText = $"view results";
                }
                else
                {
                    ViewResultsButtonText = $"view {result.Count().ToString()} results";
                }

                AllowClear = Filtered;
                AllowApply = Filtered;
                SetActionButtonEnabledState(Filtered);
            }
            else
            {
                // With a saved filter, the count is always shown and apply stays enabled, so
                // clearing everything and applying can remove the saved filter.
                ViewResultsButtonText = $"view {result.Count().ToString()} results";
                SetActionButtonEnabledState(true);
            }

            // Clear follows the pending selection in both cases.
            SetClearButtonEnabledState(Filtered);
        }

        /// <summary>
        /// Deselects every item in both lists and resets every header, then republishes the lists
        /// and refilters. Does nothing while AllowClear is false.
        /// </summary>
        private void ClearAllSelections()
        {
            if (!AllowClear)
                return;

            // Both lists are walked because, for each category, the items may sit in either the
            // display group or its counterpart.
            foreach (ObservableGroupCollection<string, SelectableCategory> groupItem in MarketCategories)
            {
                foreach (SelectableCategory item in groupItem)
                {
                    item.IsSelected = false;
                }

                groupItem.SelectedState = SelectionState.NoneSelected;
            }

            foreach (ObservableGroupCollection<string, SelectableCategory> groupItem in MarketCategoriesRef)
            {
                foreach (SelectableCategory item in groupItem)
                {
                    item.IsSelected = false;
                }

                groupItem.SelectedState = SelectionState.NoneSelected;
            }

            // New instances again force the bindings to redraw the cleared checkboxes and headers.
            MarketCategories = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(MarketCategories.ToList());
            MarketCategoriesRef = new List<ObservableGroupCollection<string, SelectableCategory>>(MarketCategoriesRef.ToList());

            FilterSelections();
        }

        /// <summary>
        /// Expands or collapses a category by swapping the tapped display group with its
        /// counterpart. The group that held items goes on screen and the empty one takes its place
        /// in MarketCategoriesRef, or the other way round.
        /// </summary>
        private void HeaderSelected(ObservableGroupCollection<string, SelectableCategory> groupItem)
        {
            var list = MarketCategories.Where(x => x.Key == groupItem.Key).FirstOrDefault();
            var shadowList = MarketCategoriesRef.Where(x => x.Key == groupItem.Key).FirstOrDefault();

            // Only the display-side group is updated when items are toggled, so its header state
            // is copied to the counterpart before the counterpart is shown.
            shadowList.SelectedState = list.SelectedState;

            // An empty display group means the category is collapsed, so this branch expands it.
            // The other branch collapses it.
            if (list.Count() == 0)
            {
                // The swap keeps the index in both lists, so the category order on screen does not
                // change.
                var memberIndex = MarketCategories.IndexOf(groupItem);

                MarketCategories.Remove(groupItem);

                MarketCategories.Insert(memberIndex, shadowList);

                var refIndex = MarketCategoriesRef.IndexOf(shadowList);

                MarketCategoriesRef.Remove(shadowList);

                MarketCategoriesRef.Insert(refIndex, groupItem);

                // After expanding, scrolls with animation so the first item of the opened category
                // is at the top.
                TheListView.ListView.ScrollTo(shadowList.First(), shadowList, Xamarin.Forms.ScrollToPosition.Start, true);
            }
            else
            {
                var memberIndex = MarketCategories.IndexOf(groupItem);

                MarketCategories.Remove(groupItem);

                MarketCategories.Insert(memberIndex, shadowList);

                var refIndex = MarketCategoriesRef.IndexOf(shadowList);

                MarketCategoriesRef.Remove(shadowList);

                MarketCategoriesRef.Insert(refIndex, groupItem);

                // After collapsing, scrolls to the now-empty group without animation.
                TheListView.ListView.ScrollTo(shadowList.FirstOrDefault(), shadowList, Xamarin.Forms.ScrollToPosition.Start, false);
            }
        }

        /// <summary>
        /// Toggles one subcategory and recomputes its group header: none, all or some selected. For
        /// example, 2 of 4 selected gives SomeSelected.
        /// </summary>
        private void FloorSelected(SelectableCategory groupItem)
        {
            HapticResponse(HapticFeedbackType.Click);

            groupItem.IsSelected = !groupItem.IsSelected;

            // Looks the group up by the item's category name in the displayed list, because only
            // items of an expanded, visible group can be tapped.
            var group = MarketCategories.Where(x => x.Key == groupItem.CategoryName).FirstOrDefault();

            var selected = group.Where(x => x.IsSelected);

            // Only the display-side group's state changes here, and HeaderSelected copies it to
            // the counterpart on the next collapse.
            if (selected.Count() == 0)
            {
                group.SelectedState = SelectionState.NoneSelected;
            }
            else if (selected.Count() == group.Count())
            {
                group.SelectedState = SelectionState.AllSelected;
            }
            else
            {
                group.SelectedState = SelectionState.SomeSelected;
            }

            // Republished so the header and item bindings refresh, then the result count is
            // recomputed.
            MarketCategories = new ObservableCollection<ObservableGroupCollection<string, SelectableCategory>>(MarketCategories.ToList());
            MarketCategoriesRef = new List<ObservableGroupCollection<string, SelectableCategory>>(MarketCategoriesRef.ToList());

            FilterSelections();
        }

        /// <summary>
        /// Commits the pending lists as the saved filter, pushes the matching brands to the parent
        /// and then either removes the filter pill or runs the shared action. Does nothing while
        /// AllowApply is false.
        /// </summary>
        private async Task ApplyAllSelectionsAsync()
        {
            if (!AllowApply)
                return;

            // Markets is a snapshot list, and MarketsRef is the same list object as
            // MarketCategoriesRef.
            filteringHelperService.SavedSelectedCategories = new CategoryFilterSelections
            {
                Markets = MarketCategories.ToList(),
                MarketsRef = MarketCategoriesRef
            };

            // Filters again against the saved selection. A null result leaves the parent's brand
            // list untouched.
            var result = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            if (result != null)
            {
                ParentViewModel.Brands = new ObservableCollection<PriroNia.DataStorage.Models.VisitedBrand>(result);
            }

            if (!filteringHelperService.SavedSelectedCategories.HasSelections)
            {
                // no selections - hide pill
                await DeSelectFilterPillCommand.ExecuteAsync();
            }
            else
            {
                // With selections present, the base action command handles showing the pill and
                // closing the filter.
                await ActionCommand.ExecuteAsync();
            }
        }

        /// <summary>
        /// Reverts unapplied edits before the base class closes the page.
        /// </summary>
        protected override Task OnCloseButtonTappedCommandAsync()
        {
            CancelFilter();

            return base.OnCloseButtonTappedCommandAsync();
        }

        /// <summary>
        /// After the base cancel, the pending selection is reset to the last saved one, so
        /// FilterBrands calls made later use the committed filter.
        /// </summary>
        public override void CancelFilter()
        {
            base.CancelFilter();

            filteringHelperService.SelectedCategories = filteringHelperService.SavedSelectedCategories;
        }
    }
}
