/*
 * Drives the showroom-details filter popup for a brand list. It builds a sorted list of selectable
 * showroom-detail names for the parent page's market, tracks the user's toggles, and shows how
 * many brands the current choice would yield. Every change writes the working selections to the
 * filtering service's SelectedShowroomDetails. Apply copies them to SavedSelectedShowroomDetails
 * and pushes the filtered brands into the parent page model. Closing or cancelling puts the saved
 * selections back as the working ones. The select and clear commands read the two lists that setup
 * fills.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Realm;
using PriroNia.Collections;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Services;
using PriroNia.Components;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public class ShowroomDetailsFilterBrandPageModel : BaseFilterBrandPageModel, IHasListViewModel
    {
        /// <summary>
        /// Kept for the showroom-details lookup in SetupFiltersAsync.
        /// </summary>
        IDataService dataService;

        public override string FilterPillName => "showroom details";

        public override string ScreenContext => "showroom details page";

        System.Action<ObservableGroupCollection<string, SelectableFilterItem>> _onHeaderTappedAction;
        public System.Action<ObservableGroupCollection<string, SelectableFilterItem>> OnHeaderTappedAction
        {
            get => _onHeaderTappedAction;
            set
            {
                if (object.Equals(OnHeaderTappedAction, value)) return;
                _onHeaderTappedAction = value;
                RaisePropertyChanged(nameof(OnHeaderTappedAction));
            }
        }

        AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> _headerSelectedCommand;
        public AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> HeaderSelectedCommand
        {
            get => _headerSelectedCommand;
            set
            {
                if (object.Equals(HeaderSelectedCommand, value)) return;
                _headerSelectedCommand = value;
                RaisePropertyChanged(nameof(HeaderSelectedCommand));
            }
        }

        MvvmHelpers.Commands.Command<SelectableFilterItem> _showroomDetailsSelectedCommand;
        public MvvmHelpers.Commands.Command<SelectableFilterItem> ShowroomDetailsSelectedCommand
        {
            get => _showroomDetailsSelectedCommand;
            set
            {
                if (object.Equals(ShowroomDetailsSelectedCommand, value)) return;
                _showroomDetailsSelectedCommand = value;
                RaisePropertyChanged(nameof(ShowroomDetailsSelectedCommand));
            }
        }

        MvvmHelpers.Commands.Command _clearAllSelectionsCommand;
        public MvvmHelpers.Commands.Command ClearAllSelectionsCommand
        {
            get => _clearAllSelectionsCommand;
            set
            {
                if (object.Equals(_clearAllSelectionsCommand, value)) return;
                _clearAllSelectionsCommand = value;
                RaisePropertyChanged(nameof(ClearAllSelectionsCommand));
            }
        }

        MvvmHelpers.Commands.Command<ObservableGroupCollection<string, SelectableFilterItem>> _selectAllOrNoneCommand;
        public MvvmHelpers.Commands.Command<ObservableGroupCollection<string, SelectableFilterItem>> SelectAllOrNoneCommand
        {
            get => _selectAllOrNoneCommand;
            set
            {
                if (object.Equals(SelectAllOrNoneCommand, value)) return;
                _selectAllOrNoneCommand = value;
                RaisePropertyChanged(nameof(SelectAllOrNoneCommand));
            }
        }

        AsyncCommand _applySelectionsCommand;
        public AsyncCommand ApplySelectionsCommand
        {
            get => _applySelectionsCommand;
            set
            {
                if (object.Equals(_applySelectionsCommand, value)) return;
                _applySelectionsCommand = value;
                RaisePropertyChanged(nameof(ApplySelectionsCommand));
            }
        }

        /// <summary>
        /// Setup builds this list and ShowroomDetailsRef from the same ordered collection of item
        /// objects. Toggling an item's IsSelected therefore shows up in both lists.
        /// </summary>
        ObservableCollection<SelectableFilterItem> _showroomDetails;
        public ObservableCollection<SelectableFilterItem> ShowroomDetails
        {
            get => _showroomDetails;
            set
            {
                if (object.Equals(ShowroomDetails, value)) return;
                _showroomDetails = value;
                RaisePropertyChanged(nameof(ShowroomDetails));
            }
        }

        /// <summary>
        /// Starts as an empty collection, whereas ShowroomDetails stays null until setup assigns
        /// it.
        /// </summary>
        ObservableCollection<SelectableFilterItem> _showroomDetailsRef = new ObservableCollection<SelectableFilterItem>();
        public ObservableCollection<SelectableFilterItem> ShowroomDetailsRef
        {
            get => _showroomDetailsRef;
            set
            {
                if (object.Equals(ShowroomDetailsRef, value)) return;
                _showroomDetailsRef = value;
                RaisePropertyChanged(nameof(ShowroomDetailsRef));
            }
        }

        string _viewResultsButtonText;
        public string ViewResultsButtonText
        {
            get => _viewResultsButtonText;
            set
            {
                if (string.Equals(_viewResultsButtonText, value, System.StringComparison.Ordinal)) return;
                _viewResultsButtonText = value;
                RaisePropertyChanged(nameof(ViewResultsButtonText));
            }
        }

        IHasListView _theListView;
        public IHasListView TheListView
        {
            get => _theListView;
            set
            {
                if (object.Equals(_theListView, value)) return;
                _theListView = value;
                RaisePropertyChanged(nameof(TheListView));
            }
        }

        public ShowroomDetailsFilterBrandPageModel(
            IFilteringHelperService filteringHelperService,
            IAppStateManager appStateManager,
            IDataService dataService,
            IExternalLoggingService externalLoggingService,
            IConnectivity connectivityService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager
        )
            : base(filteringHelperService, appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            // The action and clear buttons start disabled, and FilterSelections enables them once
            // selections exist.
            ShowroomDetailsSelectedCommand = new MvvmHelpers.Commands.Command<SelectableFilterItem>(StyleSelected);
            ClearAllSelectionsCommand = new MvvmHelpers.Commands.Command(ClearAllSelections);
            ApplySelectionsCommand = new AsyncCommand(ApplyAllSelections);
            SetActionButtonEnabledState(false);
            SetClearButtonEnabledState(false);

            this.dataService = dataService;
        }

        void ClearAllSelections()
        {
            if (!AllowClear) return;

            // The two lists are reset one after the other. When they share item objects, as they
            // do after setup, the second loop finds those items already cleared.
            foreach (var item in ShowroomDetails)
            {
                item.IsSelected = false;
            }
            foreach (var item in ShowroomDetailsRef)
            {
                item.IsSelected = false;
            }

            // New collection instances differ by reference, so each setter's object.Equals check
            // fails. PropertyChanged then fires and the view rebinds with the changed IsSelected
            // values.
            ShowroomDetails = new ObservableCollection<SelectableFilterItem>(ShowroomDetails.ToList());
            ShowroomDetailsRef = new ObservableCollection<SelectableFilterItem>(ShowroomDetailsRef.ToList());

            // Recomputes the working selections, the result count text and the button states after
            // the reset.
            FilterSelections();
        }

        void StyleSelected(SelectableFilterItem selectedItem)
        {
            HapticResponse(HapticFeedbackType.Click);

            // Flips the tapped item. Because both lists share it, a single flip updates both.
            selectedItem.IsSelected = !selectedItem.IsSelected;

            ShowroomDetails = new ObservableCollection<SelectableFilterItem>(ShowroomDetails.ToList());
            ShowroomDetailsRef = new ObservableCollection<SelectableFilterItem>(ShowroomDetailsRef.ToList());

            FilterSelections();
        }

        public override async void Init(object initData)
        {
            base.Init(initData);

            // Setup runs only when this toggle leaves IsBusy false. If IsBusy was true on entry it
            // becomes false and the filters load. If it was false it becomes true and nothing
            // loads.
            IsBusy = !IsBusy;

            if (!IsBusy)
            {
                // SetupFiltersAsync catches its own exceptions, which matters because Init is
                // async void and cannot pass errors to its caller.
                await SetupFiltersAsync();
            }
        }

        async Task SetupFiltersAsync()
        {
            try
            {
                // Saved selections from an earlier Apply put the page in "previous changes" mode,
                // which affects how FilterSelections sets the buttons.
                HasPreviousChanges = filteringHelperService.SavedSelectedShowroomDetails.HasSelections;

                if (HasPreviousChanges)
                {
                    var sd = dataService.GetFilteringService().GetShowroomDetails(ParentViewModel.BuyerMarket.Market.MarketId);

                    var x = new List<SelectableFilterItem>();

                    foreach (var filter in sd.Items)
                    {
                        // The saved state is matched by DisplayName, and FirstOrDefault gives
                        // false when there is no match. For example, if only "Apparel" was saved
                        // as selected, the market items "Apparel" and "Shoes" come back as
                        // selected and unselected.
                        var ff = new SelectableFilterItem()
                        {
                            DisplayName = filter,
                            IsSelected = filteringHelperService.SavedSelectedShowroomDetails.Original.Where(s => s.DisplayName == filter).Select(s => s.IsSelected).FirstOrDefault()
                        };

                        x.Add(ff);
                    }

                    // Items are sorted by DisplayName so the list order stays stable whatever
                    // order the filtering service returns.
                    var ordered = new ObservableCollection<SelectableFilterItem>(x.OrderBy(x => x.DisplayName));

                    ShowroomDetailsRef = new ObservableCollection<SelectableFilterItem>(ordered);
                    ShowroomDetails = new ObservableCollection<SelectableFilterItem>(ordered);
                    // Clear and Apply are allowed at once so the user can remove or reapply saved
                    // filters. FilterSelections does not reset these flags in this mode.
                    AllowClear = true;
                    AllowApply = true;
                }
                else
                {
                    // IsBusy stays true while the list is built and is set back to false after
                    // both branches.
                    IsBusy = true;

                    var sd = dataService.GetFilteringService().GetShowroomDetails(ParentViewModel.BuyerMarket.Market.MarketId);

                    var x = new List<SelectableFilterItem>();

                    foreach (var filter in sd.Items)
                    {
                        var ff = new SelectableFilterItem()
                        {
                            DisplayName = filter,
                            IsSelected = false
                        };

                        x.Add(ff);
                    }

                    var ordered = new ObservableCollection<SelectableFilterItem>(x.OrderBy(x => x.DisplayName));

                    ShowroomDetailsRef = new ObservableCollection<SelectableFilterItem>(ordered);
                    ShowroomDetails = new ObservableCollection<SelectableFilterItem>(ordered);
                }

                IsBusy = false;

                // Runs after IsBusy is cleared to fill in the result count and the button states
                // for the freshly built list.
                FilterSelections();
            }
            catch (System.Exception e)
            {
                // Any failure while loading, including the market lookup, ends up here, so the
                // user sees an alert instead of an empty popup.
                RecordHandleException(e);

                // Close the filter popup so the alert can be visible to the user.
                if (CoreMethods.HasPopupPageOpen(this))
                {
                    await CoreMethods.PopPopupPageModel(true);
                }

                await CoreMethods.DisplayAlert("Error", "Filter data failed to load", "OK");
            }
        }

        void FilterSelections()
        {
            // Only the working selections are updated here. The saved ones change only in
            // ApplyAllSelections.
            filteringHelperService.SelectedShowroomDetails = new FilterSelections { Original = ShowroomDetails.ToList(), Reference = ShowroomDetailsRef.ToList() };

            var visitedBrands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);

            // With no result from FilterBrands, the button text and enabled states keep their
            // previous values.
            if (visitedBrands is null) return;

            var allowClearDefault = filteringHelperService.SelectedShowroomDetails.HasSelections;

            if (!HasPreviousChanges)
            {
                if (!allowClearDefault)
                {
                    ViewResultsButtonText = "view results";
                }
                else
                {
                    // With three matching brands the button reads "view 3 results".
                    ViewResultsButtonText = $"view {visitedBrands.Count()} results";
                }
                AllowClear = allowClearDefault;
                AllowApply = allowClearDefault;
                SetActionButtonEnabledState(allowClearDefault);
            }
            else
            {
                // In previous-changes mode the count is always shown and the action stays enabled,
                // even with nothing selected. This lets the user apply an empty selection, which
                // clears the saved filter through DeSelectFilterPillCommand.
                ViewResultsButtonText = $"view {visitedBrands.Count()} results";
                SetActionButtonEnabledState(true);
            }

            // In both modes the clear button follows whether the current working selections have
            // any item selected.
            SetClearButtonEnabledState(allowClearDefault);
        }

        async Task ApplyAllSelections()
        {
            if (!AllowApply) return;

            // Saving comes before FilterBrands so the filter and the pill decision below both use
            // the committed selections.
            filteringHelperService.SavedSelectedShowroomDetails = new FilterSelections { Original = ShowroomDetails.ToList(), Reference = ShowroomDetailsRef.ToList() };

            var visitedBrands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);

            // The parent page's Brands is replaced with a new collection holding the filtered
            // brands.
            ParentViewModel.Brands = new ObservableCollection<VisitedBrand>(visitedBrands);

            // With nothing selected the filter pill is deselected. Otherwise the base action
            // command runs.
            if (!filteringHelperService.SavedSelectedShowroomDetails.HasSelections)
            {
                await DeSelectFilterPillCommand.ExecuteAsync();
            }
            else
            {
                await ActionCommand.ExecuteAsync();
            }
        }

        protected override Task OnCloseButtonTappedCommandAsync()
        {
            // The working selections are restored before the base close runs, so discarded toggles
            // do not remain in the filtering service.
            CancelFilter();

            return base.OnCloseButtonTappedCommandAsync();
        }

        public override void CancelFilter()
        {
            base.CancelFilter();

            // The working selections now refer to the same FilterSelections object as the saved
            // ones, until FilterSelections next assigns a new one.
            filteringHelperService.SelectedShowroomDetails = filteringHelperService.SavedSelectedShowroomDetails;
        }
    }
}
