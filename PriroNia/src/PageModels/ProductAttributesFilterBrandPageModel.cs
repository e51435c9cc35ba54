/*
 * Drives a filter popup where the user picks product attributes to narrow the brand list of the
 * parent view model's market. Setup loads the market's attribute names into two sorted collections
 * that share the same item objects, and restores earlier choices when the filtering helper service
 * already holds an applied selection. Each toggle or clear flips IsSelected, reassigns both
 * collections to raise change notifications, and calls FilterSelections. FilterSelections
 * publishes the working selection to the service, asks it for matching brands and updates the
 * button text and enabled states. Applying copies the working selection into the service's saved
 * slot and pushes the brands to the parent, while closing or cancelling copies the saved slot back
 * over the working one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using EvsaVia.OblaDor.Realm;
using PriroNia.Collections;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
namespace PriroNia.PageModels
{
    /// <summary>
    /// Product Attributes Filter Brand Page Model
    /// </summary>
    public class ProductAttributesFilterBrandPageModel : BaseFilterBrandPageModel, IHasListViewModel
    {
        /// <summary>
        /// Kept beside the copy passed to the base class because SetupFiltersAsync uses it to fetch
        /// the market's attribute names through the filtering service.
        /// </summary>
        private readonly IDataService dataService;

        /// <summary>
        /// FilterPill details
        /// </summary>
        public override string FilterPillName => "product attributes";

        /// <summary>
        /// Screen Context
        /// </summary>
        public override string ScreenContext => "product attributes filter brand page";

        /// <summary>
        /// On Header Tapped Action
        /// </summary>
        private Action<ObservableGroupCollection<string, SelectableFilterItem>> m_onHeaderTappedAction;

        /// <summary>
        /// Gets or sets the on header tapped action.
        /// </summary>
        /// <value>The on header tapped action.</value>
        public Action<ObservableGroupCollection<string, SelectableFilterItem>> OnHeaderTappedAction
        {
            get => m_onHeaderTappedAction;
            set
            {
                if (Equals(OnHeaderTappedAction, value))
                {
                    return;
                }

                m_onHeaderTappedAction = value;
                RaisePropertyChanged(nameof(OnHeaderTappedAction));
            }
        }

        /// <summary>
        /// Header Selected Command
        /// </summary>
        private AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> m_headerSelectedCommand;

        /// <summary>
        /// Gets or sets the header selected command.
        /// </summary>
        /// <value>The header selected command.</value>
        public AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> HeaderSelectedCommand
        {
            get => m_headerSelectedCommand;
            set
            {
                if (Equals(HeaderSelectedCommand, value))
                {
                    return;
                }

                m_headerSelectedCommand = value;
                RaisePropertyChanged(nameof(HeaderSelectedCommand));
            }
        }

        /// <summary>
        /// Product Attributes Selected Command
        /// </summary>
        private Command<SelectableFilterItem> m_productAttributesSelectedCommand;

        /// <summary>
        /// Gets or sets the product attributes selected command.
        /// </summary>
        /// <value>The product attributes selected command.</value>
        public Command<SelectableFilterItem> ProductAttributesSelectedCommand
        {
            get => m_productAttributesSelectedCommand;
            set
            {
                if (Equals(ProductAttributesSelectedCommand, value))
                {
                    return;
                }

                m_productAttributesSelectedCommand = value;
                RaisePropertyChanged(nameof(ProductAttributesSelectedCommand));
            }
        }

        /// <summary>
        /// Clear All Selections Command
        /// </summary>
        private Command m_clearAllSelectionsCommand;

        /// <summary>
        /// Gets or sets the clear all selections command.
        /// </summary>
        /// <value>The clear all selections command.</value>
        public Command ClearAllSelectionsCommand
        {
            get => m_clearAllSelectionsCommand;
            set
            {
                if (Equals(m_clearAllSelectionsCommand, value))
                {
                    return;
                }

                m_clearAllSelectionsCommand = value;
                RaisePropertyChanged(nameof(ClearAllSelectionsCommand));
            }
        }

        /// <summary>
        /// SelectAllOrNone Command
        /// </summary>
        private Command<ObservableGroupCollection<string, SelectableFilterItem>> m_selectAllOrNoneCommand;

        /// <summary>
        /// Gets or sets the select all or none command.
        /// </summary>
        /// <value>The select all or none command.</value>
        public Command<ObservableGroupCollection<string, SelectableFilterItem>> SelectAllOrNoneCommand
        {
            get => m_selectAllOrNoneCommand;
            set
            {
                if (Equals(SelectAllOrNoneCommand, value))
                {
                    return;
                }

                m_selectAllOrNoneCommand = value;
                RaisePropertyChanged(nameof(SelectAllOrNoneCommand));
            }
        }

        /// <summary>
        /// Apply All Selections Command
        /// </summary>
        private AsyncCommand m_applySelectionsCommand;

        /// <summary>
        /// Gets or sets the apply selections command.
        /// </summary>
        /// <value>The apply selections command.</value>
        public AsyncCommand ApplySelectionsCommand
        {
            get => m_applySelectionsCommand;
            set
            {
                if (Equals(m_applySelectionsCommand, value))
                {
                    return;
                }

                m_applySelectionsCommand = value;
                RaisePropertyChanged(nameof(ApplySelectionsCommand));
            }
        }

        /// <summary>
        /// Product Attributes
        /// </summary>
        private ObservableCollection<SelectableFilterItem> m_productAttributes;

        /// <summary>
        /// Gets or sets list of product attributes
        /// </summary>
        public ObservableCollection<SelectableFilterItem> ProductAttributes
        {
            get => m_productAttributes;
            set
            {
                // ObservableCollection compares by reference here, so assigning the same instance
                // returns without notifying; code that changes items in place assigns a fresh
                // collection to force the notification.
                if (Equals(ProductAttributes, value))
                {
                    return;
                }

                m_productAttributes = value;
                RaisePropertyChanged(nameof(ProductAttributes));
            }
        }

        /// <summary>
        /// Reference to Product Attributes
        /// </summary>
        private ObservableCollection<SelectableFilterItem> m_productAttributesRef = new ObservableCollection<SelectableFilterItem>();

        /// <summary>
        /// Gets or sets list of product attributes Ref
        /// </summary>
        public ObservableCollection<SelectableFilterItem> ProductAttributesRef
        {
            // Holds the same item objects as ProductAttributes in a separate collection instance,
            // so an IsSelected change on an item shows in both; it is sent to the filtering helper
            // service as the Reference list.
            get => m_productAttributesRef;
            set
            {
                if (Equals(ProductAttributesRef, value))
                {
                    return;
                }

                m_productAttributesRef = value;
                RaisePropertyChanged(nameof(ProductAttributesRef));
            }
        }

        /// <summary>
        /// View results button text
        /// </summary>
        private string m_viewResultsButtonText;

        /// <summary>
        /// Gets the view results button text
        /// </summary>
        public string ViewResultsButtonText
        {
            get => m_viewResultsButtonText;
            set
            {
                // Ordinal comparison means text that differs only in letter case still counts as
                // new and raises a notification.
                if (string.Equals(m_viewResultsButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                m_viewResultsButtonText = value;
                RaisePropertyChanged(nameof(ViewResultsButtonText));
            }
        }

        #region IShowPage Introduction Implementations

        /// <summary>
        /// The list that this page is supporting
        /// </summary>
        private IHasListView m_theListView;
        /// <summary>
        /// Gets or sets the list that this page is supporting
        /// </summary>
        public IHasListView TheListView
        {
            get => m_theListView;
            set
            {
                if (Equals(m_theListView, value))
                {
                    return;
                }
                m_theListView = value;
                RaisePropertyChanged(nameof(TheListView));
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductAttributesFilterBrandPageModel"/> class.
        /// </summary>
        /// <param name="filteringHelperService">Filtering Helper service.</param>
        /// <param name="appStateManager">App state manager.</param>
        /// <param name="dataService">Data service.</param>
        /// <param name="externalLoggingService">External logging service.</param>
        /// <param name="connectivityService">Connectivity service.</param>
        /// <param name="appServices">App services.</param>
        /// <param name="analyticsService">Analytics service.</param>
        /// <param name="userPreferences">User preferences.</param>
        /// <param name="reviewService">In-app review service.</param>
        /// <param name="storageManager">Storage manager.</param>
        public ProductAttributesFilterBrandPageModel(
            IFilteringHelperService filteringHelperService,
            IAppStateManager appStateManager,
            IDataService dataService,
            IExternalLoggingService externalLoggingService,
            IConnectivity connectivityService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager)
            : base(filteringHelperService, appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // ProductAttributesSelected and ClearAllSelections read ProductAttributes, which stays
            // null until SetupFiltersAsync fills it.
            ProductAttributesSelectedCommand = new Command<SelectableFilterItem>(ProductAttributesSelected);
            ClearAllSelectionsCommand = new Command(ClearAllSelections);
            ApplySelectionsCommand = new AsyncCommand(ApplyAllSelections);

            // Both buttons start disabled, and FilterSelections sets their real state once the
            // attributes are loaded.
            SetActionButtonEnabledState(false);
            SetClearButtonEnabledState(false);

            this.dataService = dataService;
        }

        /// <summary>
        /// Clears all selections.
        /// </summary>
        private void ClearAllSelections()
        {
            // AllowClear is set true when setup restores earlier selections; otherwise
            // FilterSelections sets it from whether any item is selected.
            if (!AllowClear)
            {
                return;
            }

            // Every item is deselected in place; these are the same objects held by
            // ProductAttributesRef.
            foreach (var part in ProductAttributes)
            {
                part.IsSelected = false;
            }

            foreach (var part in ProductAttributesRef)
            {
                part.IsSelected = false;
            }

            // Fresh collection instances holding the same items make the setters see a new
            // reference and raise PropertyChanged, which reassigning the existing collections
            // would not do.
            ProductAttributes = new ObservableCollection<SelectableFilterItem>(ProductAttributes.ToList());
            ProductAttributesRef = new ObservableCollection<SelectableFilterItem>(ProductAttributesRef.ToList());
            // Recomputes the working selection, brand count and button states from the cleared
            // items; the saved selection is left alone until Apply.
            FilterSelections();
        }

        /// <summary>
        /// Products the attributes selected.
        /// </summary>
        private void ProductAttributesSelected(SelectableFilterItem selectedItem)
        {
            // First respond with a quick haptic feedback
            HapticResponse(HapticFeedbackType.Click);

            // Toggled in place; because the item object is shared by both lists, one flip updates
            // both.
            selectedItem.IsSelected = !selectedItem.IsSelected;

            // Reassigned as in ClearAllSelections so bound views are notified of the toggled
            // state.
            ProductAttributes = new ObservableCollection<SelectableFilterItem>(ProductAttributes.ToList());
            ProductAttributesRef = new ObservableCollection<SelectableFilterItem>(ProductAttributesRef.ToList());
            FilterSelections();
        }

        /// <summary>
        /// Init the specified initData.
        /// </summary>
        /// <param name="initData">Init data.</param>
        public override async void Init(object initData)
        {
            base.Init(initData);

            // IsBusy is flipped, and setup runs only when it was true on entry: true becomes false
            // and loads, while false becomes true and skips loading.
            IsBusy = !IsBusy;
            if (!IsBusy)
            {
                await SetupFiltersAsync();
            }
        }

        /// <summary>
        /// Setups the filters.
        /// </summary>
        private async Task SetupFiltersAsync()
        {
            // If filter tapped for 2nd+ time, then retain the selections set before. 
            try
            {
                // HasPreviousChanges is true when the service holds an applied selection with
                // items chosen; it decides whether choices are restored here and how
                // FilterSelections sets the button.
                HasPreviousChanges = filteringHelperService.SavedSelectedProductAttributes.HasSelections;
                if (HasPreviousChanges)
                {

                    // Names are read fresh from the data service each time, so names no longer
                    // returned drop out and new ones appear unselected.
                    var productAttributes = dataService.GetFilteringService().GetProductAttributes(ParentViewModel.BuyerMarket.Market.MarketId);

                    var list = new List<SelectableFilterItem>();

                    foreach (var style in productAttributes.Items)
                    {
                        // The saved item is looked up by display name; FirstOrDefault on the bool
                        // projection gives false when no saved item matches, and with duplicate
                        // names the first match wins. Example: saved A selected and B not, fresh
                        // names A and C give A selected and C unselected.
                        var select = new SelectableFilterItem
                        {
                            DisplayName = style,
                            IsSelected = filteringHelperService.SavedSelectedProductAttributes.Original
                                .Where(s => s.DisplayName == style).Select(s => s.IsSelected).FirstOrDefault()
                        };
                        list.Add(select);
                    }

                    // Sorting by DisplayName fixes the display order; both lists are filled from
                    // this sorted sequence as separate collections holding the same item objects.
                    var tmpPattributes = new ObservableCollection<SelectableFilterItem>(list.OrderBy(x => x.DisplayName));
                    ProductAttributesRef = new ObservableCollection<SelectableFilterItem>(tmpPattributes);
                    var tmpRef = new ObservableCollection<SelectableFilterItem>(tmpPattributes);
                    ProductAttributes = tmpRef;

                    // Set true here because FilterSelections leaves both flags alone when
                    // HasPreviousChanges is true, which lets the user apply an empty selection to
                    // drop the filter.
                    AllowClear = true;
                    AllowApply = true;
                }
                else
                {
                    IsBusy = true;
                    var productAttributes = dataService.GetFilteringService().GetProductAttributes(ParentViewModel.BuyerMarket.Market.MarketId);
                    var list = new List<SelectableFilterItem>();
                    foreach (var style in productAttributes.Items)
                    {
                        var select = new SelectableFilterItem
                        {
                            DisplayName = style,
                            IsSelected = false
                        };
                        list.Add(select);
                    }

                    var tmp = new ObservableCollection<SelectableFilterItem>(list.OrderBy(x => x.DisplayName));
                    ProductAttributesRef = new ObservableCollection<SelectableFilterItem>(tmp);
                    var tmpRef = new ObservableCollection<SelectableFilterItem>(tmp);
                    ProductAttributes = tmpRef;
                }

                // Reached by both branches; FilterSelections then publishes the loaded state and
                // sets the button text.
                IsBusy = false;
                FilterSelections();
            }
            catch (Exception ex)
            {
                // Any failure while loading, including a null in the parent's market chain, is
                // recorded, an open popup is closed and an alert is shown.
                RecordHandleException(ex);

                if (CoreMethods.HasPopupPageOpen(this))
                {
                    await CoreMethods.PopPopupPageModel(true);
                }
                await CoreMethods.DisplayAlert("Error", "Filter data failed to load",
                    "OK");
            }
        }

        /// <summary>
        /// Filters the selections.
        /// </summary>
        private void FilterSelections()
        {
            // The working selection, not the saved one, goes to the service before filtering, and
            // HasSelections below is read back from it.
            filteringHelperService.SelectedProductAttributes = new FilterSelections
            {
                Original = ProductAttributes.ToList(),
                Reference = ProductAttributesRef.ToList()
            };

            var filteredBrands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            // A null brand result returns before the button text and enabled states are touched,
            // so they keep their earlier values.
            if (filteredBrands == null)
            {
                return;
            }

            var hasSelections = filteringHelperService.SelectedProductAttributes.HasSelections;
            // Without an earlier applied selection, the count appears and Apply is enabled only
            // once something is picked. Example: nothing picked gives "view results" with Apply
            // disabled, while picks for which FilterBrands returns 7 brands give "view 7 results".
            if (!HasPreviousChanges)
            {
                if (hasSelections == false)
                {
                    ViewResultsButtonText = $"view results";
                }
                else
                {
                    ViewResultsButtonText = $"view {filteredBrands.Count().ToString()} results";

                }
                AllowClear = hasSelections;
                AllowApply = hasSelections;
                SetActionButtonEnabledState(hasSelections);
            }
            else
            {
                // With an earlier applied selection, the count is shown and the action stays
                // enabled even when nothing is picked, so clearing and then applying can remove
                // the filter.
                ViewResultsButtonText = $"view {filteredBrands.Count().ToString()} results";

                SetActionButtonEnabledState(true);

            }

            // The clear button follows the current selection in both cases.
            SetClearButtonEnabledState(hasSelections);
        }

        /// <summary>
        /// Applies the all selections.
        /// </summary>
        private async Task ApplyAllSelections()
        {

            // AllowApply stays false until something is picked, unless setup restored earlier
            // selections.
            if (!AllowApply)
            {
                return;
            }

            // Apply writes the saved slot here, and CancelFilter later copies it back into the
            // working slot, so closing after Apply keeps these choices.
            filteringHelperService.SavedSelectedProductAttributes = new FilterSelections
            {
                Original = ProductAttributes.ToList(),
                Reference = ProductAttributesRef.ToList()
            };

            var filteredBrands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            // Both branches push the filtered brands to the parent; an empty saved selection then
            // deselects the filter pill instead of running the action command.
            if (!filteringHelperService.SavedSelectedProductAttributes.HasSelections)
            {
                //If we have removed all selections on a second attempt we need to remove the filter pill.
                ParentViewModel.Brands = new ObservableCollection<VisitedBrand>(filteredBrands);
                await DeSelectFilterPillCommand.ExecuteAsync();
            }
            else
            {
                ParentViewModel.Brands = new ObservableCollection<VisitedBrand>(filteredBrands);
                await ActionCommand.ExecuteAsync();
            }

        }

        /// <summary>
        /// Called when [close button tapped command asynchronous].
        /// </summary>
        protected override Task OnCloseButtonTappedCommandAsync()
        {
            // Discards unapplied edits before the base close logic runs.
            CancelFilter();

            return base.OnCloseButtonTappedCommandAsync();
        }

        public override void CancelFilter()
        {
            base.CancelFilter();

            // The working selection is replaced by the saved one, so toggles made since the last
            // Apply are dropped; both slots then refer to the same object until FilterSelections
            // assigns a new one.
            filteringHelperService.SelectedProductAttributes = filteringHelperService.SavedSelectedProductAttributes;
        }

    }

}
