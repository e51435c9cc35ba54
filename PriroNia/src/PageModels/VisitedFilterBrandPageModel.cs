/*
 * Drives the "visited" brand filter, whose state moves between visited (True), not visited (False)
 * and unset. Each toggle writes the state straight into the shared filtering service and reruns
 * FilterBrands to show a live result count and set the buttons. The state held by the service at
 * construction is kept, so cancelling or closing restores it. Applying writes the filtered brands
 * to the parent view model, then either deselects the filter pill or runs the action command.
 */
using System;
using System.Threading.Tasks;
using MvvmHelpers.Commands;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Models;
using PriroNia.Common.Interfaces;
using System.Collections.ObjectModel;

using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;

namespace PriroNia.PageModels
{
    public class VisitedFilterBrandPageModel : BaseFilterBrandPageModel
    {
        Command visitedCommand;
        /// <summary>
        /// Each property here raises PropertyChanged only when the value actually changes.
        /// </summary>
        public Command VisitedCommand
        {
            get => visitedCommand;
            set
            {
                if (Equals(visitedCommand, value))
                {
                    return;
                }

                visitedCommand = value;
                RaisePropertyChanged("VisitedCommand");
            }
        }

        Command notVisitedCommand;
        public Command NotVisitedCommand
        {
            get => notVisitedCommand;
            set
            {
                if (Equals(notVisitedCommand, value))
                {
                    return;
                }

                notVisitedCommand = value;
                RaisePropertyChanged("NotVisitedCommand");
            }
        }

        public override string ScreenContext => "visited filter brand page";

        public override string FilterPillName => "visited";

        string viewResultsButtonText;
        public string ViewResultsButtonText
        {
            get => viewResultsButtonText;
            set
            {
                if (string.Equals(viewResultsButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                viewResultsButtonText = value;
                RaisePropertyChanged("ViewResultsButtonText");
            }
        }

        Command clearAllSelectionsCommand;
        public Command ClearAllSelectionsCommand
        {
            get => clearAllSelectionsCommand;
            set
            {
                if (Equals(clearAllSelectionsCommand, value))
                {
                    return;
                }

                clearAllSelectionsCommand = value;
                RaisePropertyChanged("ClearAllSelectionsCommand");
            }
        }

        AsyncCommand applySelectionsCommand;
        public AsyncCommand ApplySelectionsCommand
        {
            get => applySelectionsCommand;
            set
            {
                if (Equals(applySelectionsCommand, value))
                {
                    return;
                }

                applySelectionsCommand = value;
                RaisePropertyChanged("ApplySelectionsCommand");
            }
        }

        /// <summary>
        /// The selection being edited on this page; SetCancelApplyButtons and
        /// ApplyAllSelectionsAsync push it into the filtering service.
        /// </summary>
        FilteredState brandFilteredState;
        public FilteredState BrandFilteredState
        {
            get => brandFilteredState;
            set
            {
                if (brandFilteredState == value)
                {
                    return;
                }

                brandFilteredState = value;
                RaisePropertyChanged("BrandFilteredState");
            }
        }

        /// <summary>
        /// Snapshot taken in the constructor, before Init. It restores the service on cancel and
        /// decides whether clearing counts as a change.
        /// </summary>
        readonly FilteredState previousBrandFilteredState;

        public VisitedFilterBrandPageModel(IFilteringHelperService filteringHelperService,
                                           IAppStateManager appStateManager,
                                           IExternalLoggingService externalLoggingService,
                                           IConnectivity connectivityService,
                                           IAppServices appServices,
                                           IAnalyticsService analyticsService,
                                           IDataService dataService,
                                           IUserPreferences userPreferences,
                                           IInAppReviewService reviewService,
                                           IStorageManager storageManager) : base(filteringHelperService, appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            VisitedCommand = new Command(OnVisitedCommand);
            NotVisitedCommand = new Command(OnNotVisitedCommand);
            ClearAllSelectionsCommand = new Command(ClearAllSelections);
            ApplySelectionsCommand = new AsyncCommand(ApplyAllSelectionsAsync);
            previousBrandFilteredState = filteringHelperService.FilteredBrandFilterState;
        }

        /// <summary>
        /// Starts from the service's current state. SetCancelApplyButtons reads ParentViewModel, so
        /// that must already be set when this runs.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            BrandFilteredState = filteringHelperService.FilteredBrandFilterState;
            SetCancelApplyButtons();
        }

        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);
        }

        /// <summary>
        /// Restores the previous state before closing, so changes made only for the preview are
        /// discarded.
        /// </summary>
        protected override Task OnCloseButtonTappedCommandAsync()
        {
            CancelFilter();
            return base.OnCloseButtonTappedCommandAsync();
        }

        /// <summary>
        /// Needed because each toggle already wrote into the shared service; putting back the
        /// snapshot undoes those writes.
        /// </summary>
        public override void CancelFilter()
        {
            base.CancelFilter();
            filteringHelperService.FilteredBrandFilterState = previousBrandFilteredState;
        }

        /// <summary>
        /// Resets to unset and refreshes the count and buttons; nothing reaches the parent list
        /// until Apply.
        /// </summary>
        void ClearAllSelections()
        {
            BrandFilteredState = FilteredState.NotSet;
            SetCancelApplyButtons();
        }

        /// <summary>
        /// Commits the state and replaces the parent's Brands with the filtered results, keeping
        /// the old list if FilterBrands returns null. An unset state deselects the filter pill; any
        /// other state runs the action command.
        /// </summary>
        async Task ApplyAllSelectionsAsync()
        {
            filteringHelperService.FilteredBrandFilterState = BrandFilteredState;

            var results = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            if (results != null)
            {
                ParentViewModel.Brands = new ObservableCollection<VisitedBrand>(results);
            }

            if (BrandFilteredState == FilteredState.NotSet)
            {
                await DeSelectFilterPillCommand.ExecuteAsync();
            }
            else
            {
                await ActionCommand.ExecuteAsync();
            }
        }

        void OnVisitedCommand()
        {
            // Toggle: True becomes NotSet, and NotSet or False becomes True.
            BrandFilteredState = BrandFilteredState == FilteredState.True ? FilteredState.NotSet : FilteredState.True;
            SetCancelApplyButtons();
        }

        void OnNotVisitedCommand()
        {
            // Mirror of OnVisitedCommand: False becomes NotSet, and anything else becomes False.
            BrandFilteredState = BrandFilteredState == FilteredState.False ? FilteredState.NotSet : FilteredState.False;
            SetCancelApplyButtons();
        }

        /// <summary>
        /// Previews the current state by writing it into the service and counting the FilterBrands
        /// results. Both buttons are enabled only when there are results. An unset state with an
        /// unset snapshot disables them, since applying would change nothing. Example: snapshot
        /// NotSet, state True and 12 matches gives "view 12 results"; snapshot True, state NotSet
        /// and 40 matches enables the buttons, so clearing can be applied.
        /// </summary>
        void SetCancelApplyButtons()
        {
            filteringHelperService.FilteredBrandFilterState = BrandFilteredState;
            var results = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
            var done = results.Count > 0;

            if (BrandFilteredState == FilteredState.NotSet && previousBrandFilteredState == FilteredState.NotSet)
            {
                done = false;
            }

            SetActionButtonEnabledState(done);
            SetClearButtonEnabledState(done);
            if (done == false)
            {
                ViewResultsButtonText = "view results";
            }
            else
            {
                ViewResultsButtonText = "view " + results.Count + " results";
            }
        }
    }
}
