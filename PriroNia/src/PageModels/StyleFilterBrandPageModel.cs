/*
 * Runs a popup where the user narrows the parent's brand list by style. It loads the market's
 * style names, tracks which ones are ticked, shows how many brands match, and on apply hands the
 * filtered brands back to the parent view model. Init may start SetupFiltersAsync, which builds
 * two sorted lists, Styles and StylesRef, and pre-ticks the names found in the saved selections.
 * Each toggle or clear writes the working selections to filteringHelperService.SelectedStyles
 * through FilterSelections, which reruns FilterBrands and refreshes the button text and enabled
 * states. Applying copies the working selections into SavedSelectedStyles, while cancelling or
 * closing copies the saved ones back over the working ones.
 */
using PriroNia.Collections;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

using PriroNia.Common.Interfaces;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using PriroNia.Extensions;

namespace PriroNia.PageModels
{
    /// <summary>
    /// Page model for the style step of brand filtering; FilterPillName and ScreenContext identify
    /// it to the shared filter base class.
    /// </summary>
    public class StyleFilterBrandPageModel : BaseFilterBrandPageModel, IHasListViewModel
    {
        /// <summary>
        /// Kept so SetupFiltersAsync can ask the filtering service for the market's style names.
        /// </summary>
        IDataService dataService;
        public override string FilterPillName => "style";
        public override string ScreenContext => "style filter brand page";

        Action<ObservableGroupCollection<string, SelectableFilterItem>> onHeaderTappedAction;
        public Action<ObservableGroupCollection<string, SelectableFilterItem>> OnHeaderTappedAction { get => onHeaderTappedAction; set { if (object.Equals(OnHeaderTappedAction, value)) return; onHeaderTappedAction = value; this.RaisePropertyChanged(); } }

        AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> headerSelectedCommand;
        public AsyncCommand<ObservableGroupCollection<string, SelectableFilterItem>> HeaderSelectedCommand { get => headerSelectedCommand; set { if (object.Equals(HeaderSelectedCommand, value)) return; headerSelectedCommand = value; this.RaisePropertyChanged(); } }

        Command<SelectableFilterItem> styleSelectedCommand;
        public Command<SelectableFilterItem> StyleSelectedCommand { get => styleSelectedCommand; set { if (object.Equals(StyleSelectedCommand, value)) return; styleSelectedCommand = value; this.RaisePropertyChanged(); } }

        Command clearAllSelectionsCommand;
        public Command ClearAllSelectionsCommand { get => clearAllSelectionsCommand; set { if (object.Equals(ClearAllSelectionsCommand, value)) return; clearAllSelectionsCommand = value; this.RaisePropertyChanged(); } }

        Command<ObservableGroupCollection<string, SelectableFilterItem>> selectAllOrNoneCommand;
        public Command<ObservableGroupCollection<string, SelectableFilterItem>> SelectAllOrNoneCommand { get => selectAllOrNoneCommand; set { if (object.Equals(SelectAllOrNoneCommand, value)) return; selectAllOrNoneCommand = value; this.RaisePropertyChanged(); } }

        AsyncCommand applySelectionsCommand;
        public AsyncCommand ApplySelectionsCommand { get => applySelectionsCommand; set { if (object.Equals(ApplySelectionsCommand, value)) return; applySelectionsCommand = value; this.RaisePropertyChanged(); } }

        /// <summary>
        /// Working list of style items bound to the view; it stays null until SetupFiltersAsync
        /// assigns it.
        /// </summary>
        ObservableCollection<SelectableFilterItem> styles;
        public ObservableCollection<SelectableFilterItem> Styles
        {
            get { return styles; }
            set { if (object.Equals(Styles, value)) return; styles = value; this.RaisePropertyChanged(); }
        }

        /// <summary>
        /// Second list built from the same sorted items as Styles; it is saved as the Reference
        /// half of each FilterSelections object.
        /// </summary>
        ObservableCollection<SelectableFilterItem> stylesRef = new ObservableCollection<SelectableFilterItem>();
        public ObservableCollection<SelectableFilterItem> StylesRef
        {
            get { return stylesRef; }
            set { if (object.Equals(StylesRef, value)) return; stylesRef = value; this.RaisePropertyChanged(); }
        }

        /// <summary>
        /// Either "view results" or "view N results", where N is the number of brands FilterBrands
        /// returned.
        /// </summary>
        string viewResultsButtonText;
        public string ViewResultsButtonText
        {
            get { return viewResultsButtonText; }
            set { if (string.Equals(viewResultsButtonText, value, StringComparison.Ordinal)) return; viewResultsButtonText = value; this.RaisePropertyChanged(); }
        }

        IHasListView theListView;
        public IHasListView TheListView { get => theListView; set { if (object.Equals(TheListView, value)) return; theListView = value; this.RaisePropertyChanged(); } }


        public StyleFilterBrandPageModel(IFilteringHelperService filteringHelperService,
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
            // Only these three commands are created here.
            StyleSelectedCommand = new Command<SelectableFilterItem>(StyleSelected);
            ClearAllSelectionsCommand = new Command(ClearAllSelections);
            
            ApplySelectionsCommand = new AsyncCommand(ApplyAllSelections);

            // Both buttons start disabled; FilterSelections enables them once the first selection
            // state is known.
            SetActionButtonEnabledState(false);
            SetClearButtonEnabledState(false);

            this.dataService = dataService;
        }

        /// <summary>
        /// Unticks every style in both lists and then recomputes the brand count and button states.
        /// </summary>
        void ClearAllSelections()
        {
            // AllowClear is false until setup or FilterSelections sets it, so a tap before the
            // lists exist does nothing.
            if (!AllowClear)
                return;

            foreach (var item in Styles)
            {
                item.IsSelected = false;
            }

            foreach (var item in StylesRef)
            {
                item.IsSelected = false;
            }

            // Reassigning new collections raises PropertyChanged for Styles and StylesRef, so
            // bound views read the lists again after the IsSelected changes.
            Styles = new ObservableCollection<SelectableFilterItem>(Styles.ToList());
            StylesRef = new ObservableCollection<SelectableFilterItem>(StylesRef.ToList());

            FilterSelections();
        }

        /// <summary>
        /// Handles a tap on one style row: it gives a click haptic, flips that item's selection,
        /// then recomputes the results.
        /// </summary>
        void StyleSelected(SelectableFilterItem selectedItem)
        {
            HapticResponse(HapticFeedbackType.Click);

            selectedItem.IsSelected = !selectedItem.IsSelected;

            // Builds fresh collections so the views get a property-changed notification, the same
            // way ClearAllSelections does.
            Styles = new ObservableCollection<SelectableFilterItem>(Styles.ToList());
            StylesRef = new ObservableCollection<SelectableFilterItem>(StylesRef.ToList());

            FilterSelections();
        }

        /// <summary>
        /// async void, so exceptions are not seen by the caller; SetupFiltersAsync catches its own.
        /// </summary>
        async public override void Init(object initData)
        {
            base.Init(initData);

            // Flips IsBusy, so setup runs only when IsBusy was true on entry. In that case IsBusy
            // ends false and the await starts. If IsBusy was false, it becomes true and nothing
            // loads.
            IsBusy = !IsBusy;

            if (!IsBusy)
                await SetupFiltersAsync();
        }

        /// <summary>
        /// Builds the style lists for the current market and then runs FilterSelections once to set
        /// the count and buttons. It has two branches: restoring saved selections, or starting with
        /// nothing ticked.
        /// </summary>
        async Task SetupFiltersAsync()
        {

            try
            {
                // HasPreviousChanges is taken from the saved, applied selections, not the working
                // ones. FilterSelections later reads it to choose how the buttons behave.
                HasPreviousChanges = filteringHelperService.SavedSelectedStyles.HasSelections;
                if (HasPreviousChanges)
                {
                    var filterInfo = dataService.GetFilteringService().GetStyles(ParentViewModel.BuyerMarket.Market.MarketId);
                    

                    var items = new List<SelectableFilterItem>();
                    foreach (var style in filterInfo.Items)
                    {
                        // Copies the saved tick state by matching DisplayName. A style missing
                        // from the saved list gets FirstOrDefault's false, and with duplicate
                        // names the first saved match wins.
                        var item = new SelectableFilterItem { DisplayName = style, IsSelected = filteringHelperService.SavedSelectedStyles.Original.Where(s => s.DisplayName == style)
                            .Select(s => s.IsSelected)
                            .FirstOrDefault() };
                        items.Add(item);
                    }

                    // Sorting by DisplayName gives both lists the same alphabetical order. For
                    // example, styles "Modern" and "Boho" come out as Boho, Modern.
                    ObservableCollection<SelectableFilterItem> temp = new ObservableCollection<SelectableFilterItem>(items.OrderBy(x => x.DisplayName));
                    StylesRef = new ObservableCollection<SelectableFilterItem>(temp);

                    ObservableCollection<SelectableFilterItem> returnTemp = new ObservableCollection<SelectableFilterItem>(temp);
                    Styles = returnTemp;

                    // Clear and apply start enabled because saved selections exist to be changed
                    // or removed.
                    AllowClear = true;
                    AllowApply = true;
                }
                else
                {
                    // With no saved selections every style starts unticked, and AllowClear and
                    // AllowApply are left for FilterSelections to set.
                    IsBusy = true;

                    var filterInfo = dataService.GetFilteringService().GetStyles(ParentViewModel.BuyerMarket.Market.MarketId);
                    var items = new List<SelectableFilterItem>();
                    foreach (var style in filterInfo.Items)
                    {
                        var item = new SelectableFilterItem { DisplayName = style, IsSelected = false };
                        items.Add(item);
                    }

                    ObservableCollection<SelectableFilterItem> temp = new ObservableCollection<SelectableFilterItem>(items.OrderBy(x => x.DisplayName));
                    StylesRef = new ObservableCollection<SelectableFilterItem>(temp);

                    ObservableCollection<SelectableFilterItem> returnTemp = new ObservableCollection<SelectableFilterItem>(temp);
                    Styles = returnTemp;
                }

                IsBusy = false;

                // Runs after either branch so the button text and enabled states match the freshly
                // built lists.
                FilterSelections();
            }
            catch (Exception ex)
            {
                // If the style lookup or list building throws, the error is recorded, any open
                // popup is closed and an alert is shown. Styles may then stay unset.
                RecordHandleException(ex);

                if (CoreMethods.HasPopupPageOpen(this))
                    await CoreMethods.PopPopupPageModel(true);

                await CoreMethods.DisplayAlert("Error", "Filter data failed to load", "OK");
            }
        }

        /// <summary>
        /// Publishes the working selections and recomputes the matching brands. It then updates the
        /// results text and the action and clear buttons.
        /// </summary>
        void FilterSelections()
        {
            // Only SelectedStyles, the working state, is written here. SavedSelectedStyles changes
            // only in ApplyAllSelections.
            filteringHelperService.SelectedStyles = new FilterSelections { Original = Styles.ToList(), Reference = StylesRef.ToList() };

            var temp = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);

            // If FilterBrands returns null, the previous button text and states stay as they were.
            if (temp is null)
                return;

            var selected = filteringHelperService.SelectedStyles.HasSelections;

            // Without saved selections the action follows the current ticks: with none ticked the
            // text is "view results" and both buttons are disabled. With saved selections the
            // action stays enabled even when nothing is ticked, so applying can clear a saved
            // style filter.
            if (!HasPreviousChanges)
            {
                if (!selected)
                {
                    ViewResultsButtonText = "view results";
                }
                else
                {
                    // For example, if FilterBrands returns 12 brands, the text becomes "view 12
                    // results".
                    ViewResultsButtonText = "view " + temp.Count().ToString() + " results";
                }

                AllowClear = selected;
                AllowApply = selected;

                SetActionButtonEnabledState(selected);
            }
            else
            {
                ViewResultsButtonText = "view " + temp.Count().ToString() + " results";

                SetActionButtonEnabledState(true);
            }

            // In both branches the clear button follows whether any style is currently ticked.
            SetClearButtonEnabledState(selected);
        }

        /// <summary>
        /// Commits the working selections and replaces the parent's Brands with the filtered
        /// result. It then closes through one of two base commands depending on whether anything is
        /// still selected.
        /// </summary>
        async Task ApplyAllSelections()
        {
            if (!AllowApply)
                return;

            // Saving first matters: FilterBrands and the HasSelections check below both see the
            // committed selections.
            filteringHelperService.SavedSelectedStyles = new FilterSelections { Original = Styles.ToList(), Reference = StylesRef.ToList() };

            var temp = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            ParentViewModel.Brands = new ObservableCollection<PriroNia.DataStorage.Models.VisitedBrand>(temp);

            // With no ticks left, the style pill is deselected; otherwise the base ActionCommand
            // runs.
            if (!filteringHelperService.SavedSelectedStyles.HasSelections)
                await DeSelectFilterPillCommand.ExecuteAsync();
            else
                await ActionCommand.ExecuteAsync();

            return;
        }

        /// <summary>
        /// Closing discards uncommitted changes by reverting to the saved selections before the
        /// base close runs.
        /// </summary>
        protected override Task OnCloseButtonTappedCommandAsync()
        {
            CancelFilter();

            return base.OnCloseButtonTappedCommandAsync();
        }

        public override void CancelFilter()
        {
            base.CancelFilter();

            // Makes the working selections the same object as the saved ones, so the next
            // FilterSelections starts from the last applied state.
            filteringHelperService.SelectedStyles = filteringHelperService.SavedSelectedStyles;
        }
    }
}
