/*
 * Drives a filter screen where brands are narrowed by building and floor within the parent view
 * model's market. Each building has two groups with the same key: one in MarketLocations, which
 * the view binds to, and one in MarketLocationsRef. A displayed group that has been emptied lists
 * no floors, and tapping its header swaps it with its counterpart. The selection commands change
 * item and group states, rebuild both collections, then call FilterSelections, which publishes the
 * working selections to the filtering service and updates the buttons from the brand count.
 * ApplyAllSelections commits them as the saved selections, while CancelFilter puts the saved ones
 * back as the working selections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers.Commands;
using EvsaVia.OblaDor.Shared.Realm.Location;
using PriroNia.Common.Interfaces;
using PriroNia.Collections;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
	public class LocationFilterBrandPageModel : BaseFilterBrandPageModel
	{
		public override string FilterPillName => "location";

        public override string ScreenContext => "location filter brand page";

		/// <summary>
		/// Used by this class only to look up the market's buildings and floors when there are no
		/// saved selections.
		/// </summary>
		private readonly IDataService dataService;

        /// <summary>
        /// Groups bound to the view, one per building and keyed by building name; an empty group
        /// here means that building's floors are hidden.
        /// </summary>
        private ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>> marketLocations = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>();

		private AsyncCommand<ObservableGroupCollection<string, SelectableLocationItem>> headerSelectedCommand;
		private Command<SelectableLocationItem> floorSelectedCommand;
		private Command clearAllSelectionsCommand;
		private Command<ObservableGroupCollection<string, SelectableLocationItem>> selectAllOrNoneCommand;
		private AsyncCommand applySelectionsCommand;

        public AsyncCommand<ObservableGroupCollection<string, SelectableLocationItem>> HeaderSelectedCommand
        {
			get => headerSelectedCommand;
			set
			{
				if (Equals(HeaderSelectedCommand, value))
				{
					return;
				}

				headerSelectedCommand = value;
				RaisePropertyChanged();
			}
        }

		public Command<SelectableLocationItem> FloorSelectedCommand
		{
			get => floorSelectedCommand;
			set
			{
				if (Equals(FloorSelectedCommand, value))
				{
					return;
				}

				floorSelectedCommand = value;
				RaisePropertyChanged();
			}
		}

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
				RaisePropertyChanged();
			}
		}

		public Command<ObservableGroupCollection<string, SelectableLocationItem>> SelectAllOrNoneCommand
		{
			get => selectAllOrNoneCommand;
			set
			{
				if (Equals(SelectAllOrNoneCommand, value))
				{
					return;
				}

				selectAllOrNoneCommand = value;
				RaisePropertyChanged();
			}
		}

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
				RaisePropertyChanged();
			}
		}

		public ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>> MarketLocations
        {
			get => marketLocations;
			set
			{
				if (Equals(MarketLocations, value))
				{
					return;
				}

				marketLocations = value;
				RaisePropertyChanged();
			}
        }

		/// <summary>
		/// Holds the counterpart group for each building key in MarketLocations, so that collapsing
		/// or expanding a building is done by swapping group instances between the two lists.
		/// </summary>
		private List<ObservableGroupCollection<string, SelectableLocationItem>> marketLocationsRef = new List<ObservableGroupCollection<string, SelectableLocationItem>>();
		public List<ObservableGroupCollection<string, SelectableLocationItem>> MarketLocationsRef
		{
			get => marketLocationsRef;
			set
			{
				if (Equals(MarketLocationsRef, value))
				{
					return;
				}

				marketLocationsRef = value;
				RaisePropertyChanged();
			}
		}

		private MarketRegistration locations;
		public MarketRegistration Locations
		{
			get => locations;
			set
			{
				if (Equals(locations, value))
				{
					return;
				}

				locations = value;
				RaisePropertyChanged();
			}
		}

		private string viewResultsButtonText ;
		public string ViewResultsButtonText
		{
			get => viewResultsButtonText;
			set
			{
				if (String.Equals(viewResultsButtonText, value, StringComparison.Ordinal))
				{
					return;
				}

				viewResultsButtonText = value;
				RaisePropertyChanged();
			}
		}

        /// <summary>
        /// Wires each command to its handler and starts with the action and clear buttons disabled;
        /// FilterSelections turns them on once selections or saved changes exist.
        /// </summary>
        public LocationFilterBrandPageModel(IFilteringHelperService filteringHelperService, IAppStateManager appStateManager,
											IDataService dataService, IExternalLoggingService externalLoggingService, 
                                            IConnectivity connectivityService, IAppServices appServices, 
                                            IAnalyticsService analyticsService, IUserPreferences userPreferences, 
                                            IInAppReviewService reviewService, IStorageManager storageManager) 
			: base(filteringHelperService, appStateManager, externalLoggingService, connectivityService, 
			       appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
		{
			HeaderSelectedCommand = new AsyncCommand<ObservableGroupCollection<string, SelectableLocationItem>>(HeaderSelected);
			FloorSelectedCommand = new Command<SelectableLocationItem>(FloorSelected);
			ClearAllSelectionsCommand = new Command(ClearAllSelections);
			SelectAllOrNoneCommand = new Command<ObservableGroupCollection<string, SelectableLocationItem>>(SelectAllOrNoneItems);
			ApplySelectionsCommand = new AsyncCommand(ApplyAllSelections);

			SetActionButtonEnabledState(false);
			SetClearButtonEnabledState(false);
			this.dataService = dataService;
		}

        /// <summary>
        /// Toggles a whole building: if neither of its two groups has a selected floor, every floor
        /// in both is selected; otherwise every floor in both is deselected. Both groups are
        /// updated because either one may be the empty, collapsed copy.
        /// </summary>
        private void SelectAllOrNoneItems(ObservableGroupCollection<string, SelectableLocationItem> groupItem)
		{
			HapticResponse(HapticFeedbackType.Click);
			var marketViewModel = MarketLocations.Where(x => x.Key == groupItem.Key).FirstOrDefault();
			var marketRefViewModel = MarketLocationsRef.Where(x => x.Key == groupItem.Key).FirstOrDefault();
			var selectedItemsInMarketView = marketViewModel.Where(x => x.IsSelected);
			var selectedItemsInMarketRefView = marketRefViewModel.Where(x => x.IsSelected);

			var isSelected = false;

			// For example, a building with 3 floors and 1 selected counts as having selections, so
			// all 3 end up deselected; with 0 selected, all 3 become selected.
			if(selectedItemsInMarketView.Count() == 0 && selectedItemsInMarketRefView.Count() == 0)
			{
				isSelected = true;
			}

			foreach(var item in marketViewModel)
			{
				item.IsSelected = isSelected;
			}

			foreach(var item in marketRefViewModel)
			{
				item.IsSelected = isSelected;
			}

			if(isSelected)
			{
				marketRefViewModel.SelectedState = SelectionState.AllSelected;
				marketViewModel.SelectedState = SelectionState.AllSelected;
			}
			else
			{
				marketRefViewModel.SelectedState = SelectionState.NoneSelected;
				marketViewModel.SelectedState = SelectionState.NoneSelected;
			}

			// Assigning new collection instances makes the setters' Equals checks fail, so
			// PropertyChanged is raised and bound views refresh after the in-place item changes.
			MarketLocations = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(MarketLocations.ToList());
			MarketLocationsRef = new List<ObservableGroupCollection<string, SelectableLocationItem>>(MarketLocationsRef.ToList());
			FilterSelections();
		}

        /// <summary>
        /// Does nothing unless AllowClear is set. Otherwise it deselects every floor in both lists
        /// and marks every group as none selected before re-publishing the selections.
        /// </summary>
        private void ClearAllSelections()
        {
			if (!AllowClear)
			{
				return;
			}

			foreach (var group in MarketLocations)
			{
				foreach (var item in group)
				{
					item.IsSelected = false;
				}
				group.SelectedState = SelectionState.NoneSelected;
			}

			foreach (var group in MarketLocationsRef)
			{
				foreach (var item in group)
				{
					item.IsSelected = false;
				}
				group.SelectedState = SelectionState.NoneSelected;
			}

			MarketLocations = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(MarketLocations.ToList());
			MarketLocationsRef = new List<ObservableGroupCollection<string, SelectableLocationItem>>(MarketLocationsRef.ToList());
			FilterSelections();
		}

        /// <summary>
        /// Expands or collapses a building by swapping the tapped displayed group with the Ref
        /// group that has the same key, keeping each one at its original index. An empty displayed
        /// group is replaced by the full Ref group, and the full one is parked in the Ref list.
        /// </summary>
        private async Task HeaderSelected(ObservableGroupCollection<string, SelectableLocationItem> groupItem)
        {
			var marketViewModel = MarketLocations.Where(x => x.Key == groupItem.Key).FirstOrDefault();
			var marketRefViewModel = MarketLocationsRef.Where(x => x.Key == groupItem.Key).FirstOrDefault();

			// Copies the displayed group's selection state onto the counterpart first, so the
			// state shown on the header survives the swap.
			marketRefViewModel.SelectedState = marketViewModel.SelectedState;

			if(marketViewModel.Count() == 0)
			{
                var marketIndex = MarketLocations.IndexOf(groupItem);

                MarketLocations.Remove(groupItem);
                MarketLocations.Insert(marketIndex, marketRefViewModel);

                var marketRefIndex = MarketLocationsRef.IndexOf(marketRefViewModel);
                MarketLocationsRef.Remove(marketRefViewModel);
                MarketLocationsRef.Insert(marketRefIndex, groupItem);
			}
			else
			{
				var marketIndex = MarketLocations.IndexOf(groupItem);

				MarketLocations.Remove(groupItem);
				MarketLocations.Insert(marketIndex, marketRefViewModel);

				var marketRefIndex = MarketLocationsRef.IndexOf(marketRefViewModel);
				MarketLocationsRef.Remove(marketRefViewModel);
				MarketLocationsRef.Insert(marketRefIndex, groupItem);
            }
        }

		/// <summary>
		/// Toggles one floor and then recomputes its building's state from the displayed group
		/// matched by the item's Building key.
		/// </summary>
		private void FloorSelected(SelectableLocationItem groupItem)
		{
			HapticResponse(HapticFeedbackType.Click);
			groupItem.IsSelected = !groupItem.IsSelected;

			// Only the displayed group's state is recomputed here; the Ref counterpart picks it up
			// on the next header tap.
			var groupViewModel = MarketLocations.Where(x => x.Key == groupItem.Building).FirstOrDefault();
			var items = groupViewModel.Where(x => x.IsSelected);

			// For example, a building with 4 floors and 2 selected gets SomeSelected, 4 selected
			// gets AllSelected, and 0 gets NoneSelected.
			if (items.Count() == 0)
			{
				groupViewModel.SelectedState = SelectionState.NoneSelected;
			}
			else if (items.Count() == groupViewModel.Count)
			{
				groupViewModel.SelectedState = SelectionState.AllSelected;
			}
			else
			{
				groupViewModel.SelectedState = SelectionState.SomeSelected;
			}

			MarketLocations = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(MarketLocations.ToList());
			MarketLocationsRef = new List<ObservableGroupCollection<string, SelectableLocationItem>>(MarketLocationsRef.ToList());
			FilterSelections();
		}

		/// <summary>
		/// Setup runs only when IsBusy is true on entry, because it is flipped first and then
		/// tested for false.
		/// </summary>
		public override async void Init(object initData)
		{
			base.Init(initData);
			IsBusy = !IsBusy;
			if (!IsBusy)
			{
				await SetupFiltersAsync();
			}
		}

		/// <summary>
		/// Builds both group lists, either from the saved selections or from the market's location
		/// data. Any failure is logged, an open popup is closed, and an alert is shown.
		/// </summary>
		private async Task SetupFiltersAsync()
		{
			try
			{
				// Saved selections take precedence over fresh market data, and their presence also
				// changes how FilterSelections enables the buttons.
				HasPreviousChanges = filteringHelperService.SavedSelectedLocations.HasSelections;
				if (HasPreviousChanges)
				{
					var locationItems = new List<SelectableLocationItem>();

					// Items from Markets and MarketsRef are copied into one list. Because each
					// building's floors sit in only one of its two groups after swaps, merging the
					// two lists gives each building its full set of floors again.
					foreach (var marketInterval in filteringHelperService.SavedSelectedLocations.Markets)
					{
						foreach (var _item in marketInterval)
						{
							var item = new SelectableLocationItem
							{
								Building = _item.Building,
								IsSelected = _item.IsSelected,
								FloorInformation = _item.FloorInformation
							};
							locationItems.Add(item);
						}
					}

					foreach (var marketRefInterval in filteringHelperService.SavedSelectedLocations.MarketsRef)
					{
						foreach (var _item in marketRefInterval)
						{
							var item = new SelectableLocationItem
							{
								Building = _item.Building,
								IsSelected = _item.IsSelected,
								FloorInformation = _item.FloorInformation
							};
							locationItems.Add(item);
						}
					}

					// Floors are sorted by number length, then by the number string, so shorter
					// numbers come first; for example "10", "2" and "B1" become "2", "10", "B1".
					// Groups keep that floor order and are then sorted by building name.
					var marketData = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(
						(from x in locationItems
						orderby x.FloorInformation.Number.Length, x.FloorInformation.Number
						group x by x.Building into grouped
						select new ObservableGroupCollection<string, SelectableLocationItem>(grouped)
					).OrderBy(x => x.Key));

					var marketRefData = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(
						(from x in locationItems
						orderby x.FloorInformation.Number.Length, x.FloorInformation.Number
						group x by x.Building into grouped
						select new ObservableGroupCollection<string, SelectableLocationItem>(grouped)
					).OrderBy(x => x.Key));

					// Restores each building's saved state and re-empties the groups that were
					// collapsed when saved. First throws if a saved key has no group, and the
					// catch below handles that.
					foreach(var grouping in filteringHelperService.SavedSelectedLocations.Markets)
					{
						var rMarket = marketData.Where(x => x.Key == grouping.Key).First();

						rMarket.SelectedState = grouping.SelectedState;

						if (grouping.Count() == 0)
						{
							rMarket.Clear();
						}
					}

					foreach (var grouping in filteringHelperService.SavedSelectedLocations.MarketsRef)
					{
						var rMarket = marketRefData.Where(x => x.Key == grouping.Key).First();

						rMarket.SelectedState = grouping.SelectedState;

						if (grouping.Count() == 0)
						{
							rMarket.Clear();
						}
					}

					AllowClear = true;
					AllowApply = true;

					MarketLocationsRef = marketRefData.ToList();
					MarketLocations = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(marketData);
				}
				else
				{
					// On this path IsBusy is set to true before the lookup and is reset further
					// down.
					IsBusy = true;

					var marketId = ParentViewModel.BuyerMarket.Market.MarketId;
					EvsaVia.OblaDor.Shared.Realm.Location.Location marketLocation = dataService.GetLocationService().GetMarketLocation(marketId);

					if(marketLocation != null)
					{
						// Both group lists below are built from this one list, so the two groups
						// for a building hold the same item objects, and selecting a floor in one
						// is seen in the other.
						var locationItems = new List<SelectableLocationItem>();

						foreach (var building in marketLocation.Buildings)
						{
							foreach (var floor in building.Floors)
							{
								var item = new SelectableLocationItem
								{
									Building = building.Name,
									FloorInformation = floor
								};
								locationItems.Add(item);
							}
						}

						var locationsData = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(
							(from x in locationItems
							orderby x.FloorInformation.Number.Length, x.FloorInformation.Number
							group x by x.Building into grouped
							select new ObservableGroupCollection<string, SelectableLocationItem>(grouped)
						).OrderBy(x => x.Key));

						var marketRefLocationData = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(
							(from x in locationItems
							orderby x.FloorInformation.Number.Length, x.FloorInformation.Number
							group x by x.Building into grouped
							select new ObservableGroupCollection<string, SelectableLocationItem>(grouped)
						).OrderBy(x => x.Key));

						MarketLocationsRef = new List<ObservableGroupCollection<string, SelectableLocationItem>>(marketRefLocationData);

						// Every displayed group is emptied, so all buildings start collapsed while
						// the Ref list keeps their floors. If the market location is null, both
						// collections stay as they were.
						var emptyses = new ObservableCollection<ObservableGroupCollection<string, SelectableLocationItem>>(locationsData);
                        foreach(var items in emptyses)
                        {
							items.Clear();
                        }

						MarketLocations = emptyses;
					}
				}

				// FilterSelections also runs after the saved-selection path, so the button text
				// and enabled states match the loaded data.
				IsBusy = false;
				FilterSelections();
			}
			catch (Exception ex)
			{
				// The error is recorded before any popup is closed, so it is captured even if
				// closing the popup or showing the alert fails.
				RecordHandleException(ex);
				if(CoreMethods.HasPopupPageOpen(this))
				{
					await CoreMethods.PopPopupPageModel(true);
				}
				await CoreMethods.DisplayAlert("Error", "Filter data failed to load", "OK");
			}
		}

		/// <summary>
		/// Publishes the working selections and refreshes the result count and buttons. If
		/// FilterBrands returns null, the selections are still published but the button text and
		/// states are left unchanged.
		/// </summary>
		private void FilterSelections()
		{
			// Markets is a snapshot list of the current groups, while MarketsRef is the same List
			// instance this page keeps.
			filteringHelperService.SelectedLocations = new LocationFilterSelections
			{
				Markets = MarketLocations.ToList(),
				MarketsRef = MarketLocationsRef
			};
			var brands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
			if (brands == null)
			{
				return;
			}

			var hasSelections = filteringHelperService.SelectedLocations.HasSelections;

			// Without previously saved changes, the count is shown and apply, clear and action are
			// enabled only while something is selected.
			if (!HasPreviousChanges)
			{
				if (!hasSelections)
				{
					ViewResultsButtonText = $"view results";
				}
				else
				{
					ViewResultsButtonText = $"view {brands.Count().ToString()} results";
				}

				AllowClear = hasSelections;
				AllowApply = hasSelections;
				SetActionButtonEnabledState(hasSelections);
			}
			else
			{
				// With saved changes, the count is always shown and the action button stays
				// enabled, so an emptied selection can still be applied to remove the saved
				// filter.
				ViewResultsButtonText = $"view {brands.Count().ToString()} results";
				SetActionButtonEnabledState(true);
			}

			// In both cases the clear button follows whether anything is currently selected.
			SetClearButtonEnabledState(hasSelections);
		}

		/// <summary>
		/// Commits the working selections as the saved ones, pushes the filtered brands to the
		/// parent view model, then runs the deselect-pill command if nothing is selected, or the
		/// action command otherwise.
		/// </summary>
		private async Task ApplyAllSelections()
		{
			if (!AllowApply)
			{
				return;
			}

			filteringHelperService.SavedSelectedLocations = new LocationFilterSelections
			{
				Markets = MarketLocations.ToList(),
				MarketsRef = MarketLocationsRef
			};

			var brands = filteringHelperService.FilterBrands(ParentViewModel.BuyerMarket.Market.MarketId);
			if (brands != null)
			{
				ParentViewModel.Brands = new ObservableCollection<DataStorage.Models.VisitedBrand>(brands);
			}
			if (!filteringHelperService.SavedSelectedLocations.HasSelections)
			{
				await DeSelectFilterPillCommand.ExecuteAsync();
			}
			else
			{
				await ActionCommand.ExecuteAsync();
			}
		}

		/// <summary>
		/// Reverts the working selections before the base close handling runs.
		/// </summary>
		protected override Task OnCloseButtonTappedCommandAsync()
		{
			CancelFilter();
			return base.OnCloseButtonTappedCommandAsync();
		}

		public override void CancelFilter()
		{
			base.CancelFilter();
			// Drops the unapplied working selections by pointing SelectedLocations back at the
			// saved selection object.
			filteringHelperService.SelectedLocations = filteringHelperService.SavedSelectedLocations;
		}
	}
}
