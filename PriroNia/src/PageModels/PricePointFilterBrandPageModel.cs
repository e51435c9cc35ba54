/*
 * Drives the price-point step of the brand filter. It loads the price points for the parent's
 * buyer market, lets the user toggle them, and after every change pushes the working selection
 * into the filtering helper service to recount matching brands and refresh the result button and
 * clear/apply state. PricePoints and PricePointsRef are filled from the same item list and rebuilt
 * together. The helper holds a working selection (SelectedPricePoints) and a saved one
 * (SavedSelectedPricePoints). Applying copies working to saved and replaces the parent's brand
 * list, while cancelling or closing makes the saved selection the working one again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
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
    public class PricePointFilterBrandPageModel : BaseFilterBrandPageModel, IHasListViewModel
    {
        /// <summary>
        /// Used by SetupFiltersAsync to read the market's price points through its filtering
        /// service.
        /// </summary>
        private IDataService dataService;
        private Action<ObservableGroupCollection<string, SelectableFilterItem>> _onHeaderTappedAction;
        private AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> _headerSelectedCommand;
        private Command<SelectableFilterItem> _pricePointSelectedCommand;
        private Command _clearAllSelectionsCommand;
        private Command<ObservableGroupCollection<string, SelectableFilterItem>> _selectAllOrNoneCommand;
        private AsyncCommand _applySelectionsCommand;
        private ObservableCollection<SelectableFilterItem> _pricePoints;
        public override string FilterPillName => "price point";
        public override string ScreenContext => "price point filter brand page";

        public Action<ObservableGroupCollection<string, SelectableFilterItem>> OnHeaderTappedAction
        {
            get => _onHeaderTappedAction;
            set
            {
                if (Equals(OnHeaderTappedAction, value))
                {
                    return;
                }

                _onHeaderTappedAction = value;
                RaisePropertyChanged(nameof(OnHeaderTappedAction));
            }
        }

        public AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> HeaderSelectedCommand
        {
            get => _headerSelectedCommand;
            set
            {
                if (Equals(HeaderSelectedCommand, value))
                {
                    return;
                }

                _headerSelectedCommand = value;
                RaisePropertyChanged(nameof(HeaderSelectedCommand));
            }
        }

        public Command<SelectableFilterItem> PricePointSelectedCommand
        {
            get => _pricePointSelectedCommand;
            set
            {
                if (Equals(PricePointSelectedCommand, value))
                {
                    return;
                }

                _pricePointSelectedCommand = value;
                RaisePropertyChanged(nameof(PricePointSelectedCommand));
            }
        }

        public Command ClearAllSelectionsCommand
        {
            get => _clearAllSelectionsCommand;
            set
            {
                if (Equals(ClearAllSelectionsCommand, value))
                {
                    return;
                }

                _clearAllSelectionsCommand = value;
                RaisePropertyChanged(nameof(ClearAllSelectionsCommand));
            }
        }

        public Command<ObservableGroupCollection<string, SelectableFilterItem>> SelectAllOrNoneCommand
        {
            get => _selectAllOrNoneCommand;
            set
            {
                if (Equals(SelectAllOrNoneCommand, value))
                {
                    return;
                }

                _selectAllOrNoneCommand = value;
                RaisePropertyChanged(nameof(SelectAllOrNoneCommand));
            }
        }

        public AsyncCommand ApplySelectionsCommand
        {
            get => _applySelectionsCommand;
            set
            {
                if (Equals(ApplySelectionsCommand, value))
                {
                    return;
                }

                _applySelectionsCommand = value;
                RaisePropertyChanged(nameof(ApplySelectionsCommand));
            }
        }

        public ObservableCollection<SelectableFilterItem> PricePoints
        {
            get => _pricePoints;
            set
            {
                if (Equals(PricePoints, value))
                {
                    return;
                }

                _pricePoints = value;
                RaisePropertyChanged(nameof(PricePoints));
            }
        }

        /// <summary>
        /// Starts as an empty collection, unlike PricePoints, which stays null until
        /// SetupFiltersAsync assigns it.
        /// </summary>
        private ObservableCollection<SelectableFilterItem> _pricePointsRef = new ObservableCollection<SelectableFilterItem>();
        public ObservableCollection<SelectableFilterItem> PricePointsRef
        {
            get => _pricePointsRef;
            set
            {
                if (Equals(PricePointsRef, value))
                {
                    return;
                }

                _pricePointsRef = value;
                RaisePropertyChanged(nameof(PricePointsRef));
            }
        }

        private string _viewResultsButtonText;
        public string ViewResultsButtonText
        {
            get => _viewResultsButtonText;
            set
            {
                if (string.Equals(_viewResultsButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _viewResultsButtonText = value;
                RaisePropertyChanged(nameof(ViewResultsButtonText));
            }
        }

        private IHasListView _theListView;

        public IHasListView TheListView
        {
            get => _theListView;
            set
            {
                if (Equals(_theListView, value))
                {
                    return;
                }

                _theListView = value;
                RaisePropertyChanged(nameof(TheListView));
            }
        }

        public PricePointFilterBrandPageModel(IFilteringHelperService filteringHelperService, IAppStateManager appStateManager, IDataService dataService, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(filteringHelperService, appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            PricePointSelectedCommand = new Command<SelectableFilterItem>(PricePointSelected);
            ClearAllSelectionsCommand = new Command(ClearAllSelections);
            ApplySelectionsCommand = new AsyncCommand(ApplyAllSelections);

            // Action and clear buttons start disabled; FilterSelections is the first place that
            // can enable them, once setup has loaded the price points.
            SetActionButtonEnabledState(false);
            SetClearButtonEnabledState(false);
            this.dataService = dataService;
        }

        private void ClearAllSelections()
        {
            // AllowClear is set by SetupFiltersAsync when saved selections exist and by
            // FilterSelections otherwise, so this command is a no-op while nothing may be cleared.
            if (!AllowClear) return;

            foreach (var pp in PricePoints)
            {
                pp.IsSelected = false;
            }

            foreach (var pp in PricePointsRef)
            {
                pp.IsSelected = false;
            }

            // Each collection is rebuilt as a new instance so its setter sees a different
            // reference and raises PropertyChanged, letting bound lists redraw the changed
            // IsSelected values.
            PricePoints = new ObservableCollection<SelectableFilterItem>(PricePoints.ToList());
            PricePointsRef = new ObservableCollection<SelectableFilterItem>(PricePointsRef.ToList());
            FilterSelections();
        }

        private void PricePointSelected(SelectableFilterItem selectedItem)
        {
            // A tap flips the item's IsSelected, so tapping the same row twice returns it to its
            // earlier state.
            HapticResponse(HapticFeedbackType.Click);
            selectedItem.IsSelected = !selectedItem.IsSelected;

            // Same rebuild as in ClearAllSelections, needed so the toggled state reaches the bound
            // views before FilterSelections recounts brands.
            PricePoints = new ObservableCollection<SelectableFilterItem>(PricePoints.ToList());
            PricePointsRef = new ObservableCollection<SelectableFilterItem>(PricePointsRef.ToList());

            FilterSelections();
        }

        public override async void Init(object initData)
        {
            base.Init(initData);
            // Setup runs only when IsBusy reads false after being inverted; with a plain boolean
            // that means it was true on entry. Nothing awaits this async void method, and
            // SetupFiltersAsync handles its own exceptions.
            IsBusy = !IsBusy;
            if (!IsBusy)
            {
                await SetupFiltersAsync();
            }
        }

        private async Task SetupFiltersAsync()
        {
            try
            {
                // The saved (applied) selection decides the mode. If it has any selection, the
                // list is rebuilt with those choices restored and clear/apply are enabled at once.
                // Without one, every price point starts unselected.
                HasPreviousChanges = filteringHelperService.SavedSelectedPricePoints.HasSelections;

                if (HasPreviousChanges)
                {
                    var pricePoint = dataService.GetFilteringService().GetPricePoint(ParentViewModel.BuyerMarket.Market.MarketId);
                    var tempPricePointsList = new List<SelectableFilterItem>();
                    foreach (var filter in pricePoint.Items)
                    {
                        // A saved item is matched by DisplayName and the first match supplies
                        // IsSelected; a name absent from the saved list gets false from
                        // FirstOrDefault. Example: items A, B, C with saved Original holding A
                        // selected and B unselected give A true, B false, C false.
                        var pricePointFilter = new SelectableFilterItem
                        {
                            DisplayName = filter,

                            IsSelected = filteringHelperService.SavedSelectedPricePoints.Original
                                .Where(s => s.DisplayName == filter).Select(s => s.IsSelected).FirstOrDefault()
                        };

                        tempPricePointsList.Add(pricePointFilter);

                    }

                    // Both collections are sorted by DisplayName from the same list, so their
                    // order matches; the doubled ObservableCollection wrapping only copies the
                    // sequence twice.
                    PricePointsRef = new ObservableCollection<SelectableFilterItem>(new ObservableCollection<SelectableFilterItem>(tempPricePointsList.OrderBy(x => x.DisplayName)));
                    PricePoints = new ObservableCollection<SelectableFilterItem>(new ObservableCollection<SelectableFilterItem>(tempPricePointsList.OrderBy(x => x.DisplayName)));
                    // Enabled here because restored selections may be cleared or re-applied before
                    // any change is made; FilterSelections leaves these two flags alone in this
                    // mode.
                    AllowClear = true;
                    AllowApply = true;
                }
                else
                {
                    IsBusy = true;
                    var pricePoint = dataService.GetFilteringService().GetPricePoint(ParentViewModel.BuyerMarket.Market.MarketId);
                    var tmpPricePoints = new List<SelectableFilterItem>();
                    foreach (var filter in pricePoint.Items)
                    {
                        var pricePointFilter = new SelectableFilterItem
                        {
                            DisplayName = filter,
                            IsSelected = false
                        };

                        tmpPricePoints.Add(pricePointFilter);
                    }


                    PricePointsRef = new ObservableCollection<SelectableFilterItem>(new ObservableCollection<SelectableFilterItem>(tmpPricePoints.OrderBy(x => x.DisplayName)));
                    PricePoints = new ObservableCollection<SelectableFilterItem>(new ObservableCollection<SelectableFilterItem>(tmpPricePoints.OrderBy(x => x.DisplayName)));
                }

                IsBusy = false;
                FilterSelections();
            }
            catch (Exception e)
            {
                // On failure the error is recorded, an open popup for this page is closed, and an
                // alert is shown.
                RecordHandleException(e);
                if (PopupExtensions.HasPopupPageOpen(CoreMethods, this))
                {
                    await PopupExtensions.PopPopupPageModel(CoreMethods, true);
                }

                await CoreMethods.DisplayAlert("Error", "Filter data failed to load", "OK");
            }
        }

        private void FilterSelections()
        {
            // The helper's working selection is replaced on every call, so the following
            // FilterBrands call runs after the current toggles are stored; the saved selection is
            // untouched until ApplyAllSelections.
            filteringHelperService.SelectedPricePoints = new FilterSelections { Original = PricePoints.ToList(), Reference = PricePointsRef.ToList() };

            var brands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            // A null result leaves the button text and enabled states as they were.
            if (brands == null)
            {
                return;
            }

            var performButtonEnabling = filteringHelperService.SelectedPricePoints.HasSelections;

            // Without saved selections the buttons and count follow the working selection. With 2
            // toggles and 7 matching brands the text reads view 7 results and clear/apply are on;
            // with no toggles it reads view results and both are off.
            if (!HasPreviousChanges)
            {
                ViewResultsButtonText = performButtonEnabling ? $"view {brands.Count().ToString()} results" : "view results";

                AllowClear = performButtonEnabling;
                AllowApply = performButtonEnabling;
                SetActionButtonEnabledState(performButtonEnabling);
            }
            else
            {
                // With saved selections the count is always shown and the action button stays on,
                // so clearing every toggle can still be applied.
                ViewResultsButtonText = $"view {brands.Count().ToString()} results";
                SetActionButtonEnabledState(true);
            }

            // The clear button follows the working selection in both modes.
            SetClearButtonEnabledState(performButtonEnabling);
        }

        private async Task ApplyAllSelections()
        {
            // AllowApply comes from SetupFiltersAsync or FilterSelections; while it is false,
            // apply does nothing.
            if (!AllowApply) return;

            // Stores the current toggles as the saved selection, which SetupFiltersAsync reads on
            // the next open and CancelFilter restores.
            filteringHelperService.SavedSelectedPricePoints = new FilterSelections { Original = PricePoints.ToList(), Reference = PricePointsRef.ToList() };

            var brands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            // The parent's brand list is replaced with the result filtered by the selection just
            // saved.
            ParentViewModel.Brands = new ObservableCollection<VisitedBrand>(brands);

            // An empty saved selection deselects the filter pill; any selection runs the action
            // command instead.
            if (!filteringHelperService.SavedSelectedPricePoints.HasSelections)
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
            // Cancelling first restores the saved selection before the base close logic runs.
            CancelFilter();
            return base.OnCloseButtonTappedCommandAsync();
        }

        public override void CancelFilter()
        {
            base.CancelFilter();
            // Runs after base.CancelFilter and drops unapplied toggles by making the saved
            // selection the working one again.
            filteringHelperService.SelectedPricePoints = filteringHelperService.SavedSelectedPricePoints;
        }
    }
}
