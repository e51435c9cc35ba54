using PriroNia.Collections;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Services;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Realm;
using PropertyChanged;

namespace PriroNia.Services
{
    /// <summary>
    /// Service that is responsible for determining the active filters of the application
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class FilteringHelperService : BaseService, IFilteringHelperService
    {
        private IEnumerable<VisitedBrand> currentFilteredBrands;

        /// <summary>
        /// List of brands matching the currently selected filters
        /// </summary>
        public IEnumerable<VisitedBrand> filteredBrands
        {
            get => currentFilteredBrands;
            set
            {
                // Reference equality in practice, unless VisitedBrand collections override Equals.
                // Assigning the same instance is a no-op.
                if (Object.Equals(filteredBrands, value))
                    return;
                currentFilteredBrands = value;
            }
        }

        private FilterSelections selectedShowroomDetails;

        /// <summary>
        /// Current Selected Showroom Details 
        /// Actual selections
        /// </summary>
        public FilterSelections SelectedShowroomDetails
        {
            get => selectedShowroomDetails;
            set
            {
                if (Object.Equals(selectedShowroomDetails, value))
                    return;

                selectedShowroomDetails = value;
            }
        }

        /// <summary>
        /// The saved copies are written only by callers outside this class; filtering itself reads
        /// only the current selections.
        /// </summary>
        private FilterSelections savedSelectedShowroomDetails;

        /// <summary>
        /// The saved version of the current selected Showroom Details 
        /// for the purposes of cancellation
        /// </summary>
        public FilterSelections SavedSelectedShowroomDetails
        {
            get => savedSelectedShowroomDetails;
            set
            {
                if (Object.Equals(savedSelectedShowroomDetails, value))
                    return;

                savedSelectedShowroomDetails = value;
            }
        }

        private FilterSelections savedSelectedProductAttributes;

        /// <summary>
        /// The saved version of the current selected Product Attributes 
        /// for the purposes of cancellation
        /// </summary>
        public FilterSelections SavedSelectedProductAttributes
        {
            get => savedSelectedProductAttributes;
            set
            {
                if (Object.Equals(savedSelectedProductAttributes, value))
                    return;

                savedSelectedProductAttributes = value;
            }
        }

        private FilterSelections selectedProductAttributes;

        /// <summary>
        /// Current Selected Product Attributes 
        /// Actual selections 
        /// </summary>
        public FilterSelections SelectedProductAttributes
        {
            get => selectedProductAttributes;
            set
            {
                if (Object.Equals(selectedProductAttributes, value))
                    return;

                selectedProductAttributes = value;
            }
        }

        private CategoryFilterSelections selectedCategories;

        /// <summary>
        /// Current Selected Categories 
        /// Actual selections 
        /// </summary>
        public CategoryFilterSelections SelectedCategories
        {
            get => selectedCategories;
            set
            {
                if (Object.Equals(selectedCategories, value))
                    return;

                selectedCategories = value;
            }
        }

        private CategoryFilterSelections savedSelectedCategories;

        /// <summary>
        /// Saved version of Current Selected Categories 
        /// in case of cancellation 
        /// </summary>
        public CategoryFilterSelections SavedSelectedCategories
        {
            get => savedSelectedCategories;
            set
            {
                if (Object.Equals(savedSelectedCategories, value))
                    return;

                savedSelectedCategories = value;
            }
        }

        private FilteredState filteredBrandIsNewFilterState;

        /// <summary>
        /// Current state of filtering on brands related to whether they are new or not
        /// </summary>
        public FilteredState FilteredBrandIsNewFilterState
        {
            get => filteredBrandIsNewFilterState;
            set
            {
                if (filteredBrandIsNewFilterState == value)
                    return;

                filteredBrandIsNewFilterState = value;
            }
        }

        private FilterSelections selectedStyles;

        /// <summary>
        /// Current Selected Styles 
        /// Actual selections
        /// </summary>
        public FilterSelections SelectedStyles
        {
            get => selectedStyles;
            set
            {
                if (Object.Equals(selectedStyles, value))
                    return;

                selectedStyles = value;
            }
        }

        private FilterSelections savedSelectedStyles;

        /// <summary>
        /// The saved version of the current selected Styles 
        /// for the purposes of cancellation
        /// </summary>
        public FilterSelections SavedSelectedStyles
        {
            get => savedSelectedStyles;
            set
            {
                if (Object.Equals(savedSelectedStyles, value))
                    return;

                savedSelectedStyles = value;
            }
        }

        private FilterSelections selectedPricePoints;

        /// <summary>
        /// Current Selected style PricePoints 
        /// Actual selections
        /// </summary>
        public FilterSelections SelectedPricePoints
        {
            get => selectedPricePoints;
            set
            {
                if (Object.Equals(selectedPricePoints, value))
                    return;

                selectedPricePoints = value;
            }
        }

        private FilterSelections savedSelectedPricePoints;

        /// <summary>
        /// The saved version of the current selected 
        /// style PricePoints 
        /// for the purposes of cancellation
        /// </summary>
        public FilterSelections SavedSelectedPricePoints
        {
            get => savedSelectedPricePoints;
            set
            {
                if (Object.Equals(savedSelectedPricePoints, value))
                    return;

                savedSelectedPricePoints = value;
            }
        }
       
        private  FilteredState filteredBrandFilterState;

        /// <summary>
        /// Current state of filtering on brands related to whether they have been visited or not
        /// </summary>
        public FilteredState FilteredBrandFilterState
        {
            get => filteredBrandFilterState;
            set
            {
                if (FilteredBrandFilterState == value)
                    return;

                filteredBrandFilterState = value;
            }
        }

        private FilteredState filteredShowroomSpecialsFilterState;

        /// <summary>
        /// Current state of filtering on whether brand has
        /// special showrooms
        /// </summary>
        public FilteredState FilteredShowroomSpecialsFilterState
        {
            get => filteredShowroomSpecialsFilterState;
            set
            {
                if (FilteredShowroomSpecialsFilterState == value)
                    return;

                filteredShowroomSpecialsFilterState = value;
            }
        }

        private bool isVelvizaBrandFilterState;

        /// <summary>
        /// Current state of Velviza branding in Filter modal
        /// </summary>
        public bool IsVelvizaBrandFilterState
        {
            get => isVelvizaBrandFilterState;
            set
            {
                if (IsVelvizaBrandFilterState == value)
                    return;

                isVelvizaBrandFilterState = value;
            }
        }

        private LocationFilterSelections selectedLocations;

        /// <summary>
        /// Current State of Selections For Locations
        /// </summary>
        public LocationFilterSelections SelectedLocations
        {
            get => selectedLocations;
            set
            {
                if (Object.Equals(selectedLocations, value))
                    return;

                selectedLocations = value;
            }
        }

        private LocationFilterSelections savedSelectedLocations;

        /// <summary>
        /// Saved State of location values for the purpose 
        /// of cancelling values selected
        /// </summary>
        public LocationFilterSelections SavedSelectedLocations
        {
            get => savedSelectedLocations;
            set
            {
                if (Object.Equals(savedSelectedLocations, value))
                    return;

                savedSelectedLocations = value;
            }
        }

        /// <summary>
        /// Compared ordinally, so a change in case counts as a new value even though matching
        /// ignores case.
        /// </summary>
        private string searchString;

        public string SearchString
        {
              get => searchString;
            set
            {
                if (String.Equals(searchString, value, StringComparison.Ordinal))
                    return;

                searchString = value;
            }
        }

        public FilteringHelperService(IDataService dataService,
            IAnalyticsService analyticsService,
            IExternalLoggingService externalLoggingService) : base(externalLoggingService)
        {
            this.analyticsService = analyticsService;
            this.dataService = dataService;

            // Every selection starts out as an empty object rather than null, because the filter
            // steps read HasSelections without a null check.
            FilteredBrandFilterState = FilteredState.NotSet;
            SelectedCategories = new CategoryFilterSelections();
            SavedSelectedCategories = new CategoryFilterSelections();
            SelectedLocations = new LocationFilterSelections();
            SavedSelectedLocations = new LocationFilterSelections();
            SelectedStyles = new FilterSelections();
            SavedSelectedStyles = new FilterSelections();
            SelectedPricePoints = new FilterSelections();
            SavedSelectedPricePoints = new FilterSelections();
            SelectedShowroomDetails = new FilterSelections();
            SavedSelectedShowroomDetails = new FilterSelections();
            SelectedProductAttributes = new FilterSelections();
            SavedSelectedProductAttributes = new FilterSelections();
            FilteredShowroomSpecialsFilterState = FilteredState.NotSet;
            FilteredBrandIsNewFilterState = FilteredState.NotSet;

        }

        /// <summary>
        /// Resets every current and saved selection to empty and every tri-state to NotSet, which
        /// leaves the service as it was after construction. It also clears the Velviza branding
        /// flag. SearchString and the last filteredBrands are left unchanged.
        /// </summary>
        public void ClearFilterPillData()
        {
            FilteredBrandFilterState = FilteredState.NotSet;
            IsVelvizaBrandFilterState = false;
            SelectedCategories = new CategoryFilterSelections();
            SavedSelectedCategories = new CategoryFilterSelections();
            SelectedLocations = new LocationFilterSelections();
            SavedSelectedLocations = new LocationFilterSelections();
            SelectedStyles = new FilterSelections();
            SavedSelectedStyles = new FilterSelections();
            SelectedPricePoints = new FilterSelections();
            SavedSelectedPricePoints = new FilterSelections();
            SelectedShowroomDetails = new FilterSelections();
            SavedSelectedShowroomDetails = new FilterSelections();
            SelectedProductAttributes = new FilterSelections();
            SavedSelectedProductAttributes = new FilterSelections();
            FilteredShowroomSpecialsFilterState = FilteredState.NotSet;
            FilteredBrandIsNewFilterState = FilteredState.NotSet;
        }

        /// <summary>
        /// Apply Selections on Filter
        /// </summary>
        /// <param name="marketId">The current market id</param>
        /// <returns></returns>
        public async Task<ObservableCollection<VisitedBrand>> ApplySelections(int marketId)
        {
            // This runs synchronously even though the method is async; the ObservableCollection
            // wraps a copy of the list.
            var filteredBrands = FilterBrands(marketId);
            
            return new ObservableCollection<VisitedBrand>(filteredBrands);
        }

        private readonly IAnalyticsService analyticsService;

        private readonly IDataService dataService;

        /// <summary>
        /// Filters Brands according to standard behavior
        /// </summary>
        /// <param name="marketId">The current market id</param>
        public IList<VisitedBrand> FilterBrands(int marketId)
        {
            var shopService = dataService.GetVisitedBrandService();
            filteredBrands = Enumerable.Empty<VisitedBrand>();
            if (shopService != null) 
            {
                IList<VisitedBrand> brands =  shopService.GetVisitedBrands(marketId);
                filteredBrands = brands;

                //This logic is concerning locations...
                filteredBrands = CheckVelvizaFilterLocations(filteredBrands);

                //This logic is regarding the categories
                filteredBrands = CheckVelvizaFilterCategories(filteredBrands);

                //This logic is regarding the search string
                filteredBrands = CheckVelvizaFilterSearchText(filteredBrands);

                //This logic is regarding the visited state
                filteredBrands = CheckVelvizaFilterVisited(filteredBrands);

                //This logic is regarding the styles
                filteredBrands = CheckVelvizaFilterStyles(filteredBrands);

                //This logic is regarding the price points
                filteredBrands = CheckVelvizaFilterPricePoints(filteredBrands);

                //This logic is regarding the product attributes
                filteredBrands = CheckVelvizaFilterProductAttributes(filteredBrands);

                //This logic is regarding the showroom details
                filteredBrands = CheckVelvizaFilterShowroomDetails(filteredBrands);
                
                //This logic is regarding the showroom specials
                filteredBrands = CheckVelvizaFilterShowroomSpecials(filteredBrands);
                
                //This logic is regarding brands new to the market
                filteredBrands = CheckVelvizaFilterShowroomIsNew(filteredBrands);
            }

            // Each filter step narrows the previous result, so different dimensions combine with
            // AND, while choices inside one dimension combine with OR. Copying into a new list
            // runs the deferred Where chains once, against the current selections. If no visited
            // brand service is available, the result is empty.
            return new List<VisitedBrand>(filteredBrands);
        }

        private IEnumerable<VisitedBrand> CheckVelvizaFilterShowroomIsNew(IEnumerable<VisitedBrand> brands)
        {
            // Only True narrows the list. Both NotSet and False return every brand, so there is no
            // "not new" filter.
            if (FilteredBrandIsNewFilterState == FilteredState.True)
            {
                brands = brands.Where(x => x.IsNewToMarket == true);
            }
            return brands;
        }


        private IEnumerable<VisitedBrand> CheckVelvizaFilterShowroomSpecials(IEnumerable<VisitedBrand> brands)
        {
            // A brand passes only if it has at least one showroom special and IsShownBy is false.
            // Brands with IsShownBy set are excluded even when they have specials.
            if (FilteredShowroomSpecialsFilterState == FilteredState.True)
            {
                brands = brands.Where(x => 
                    x.ShowroomSpecials != null 
                    && x.ShowroomSpecials.Count > 0
                    && x.IsShownBy == false
                    );
            }
            return brands;
        }

        private IEnumerable<VisitedBrand> CheckVelvizaFilterShowroomDetails(IEnumerable<VisitedBrand> brands)
        {
            var filtered = new List<VisitedBrand>();
            // With no showroom details selected, the input passes through unchanged and is not
            // forced into a list. With selections, a brand is kept if its ShowroomDetails contains
            // any selected display name. Brands with null ShowroomDetails are dropped.
            if (!SelectedShowroomDetails.HasSelections)
                return brands;

            var selections = SelectedShowroomDetails.Original.Where(s => s.IsSelected)
                                                              .Select(s => s.DisplayName)
                                                              .ToList();
            foreach (var selection in selections)
            {
                var matches = brands.Where(x =>
                    x.ShowroomDetails != null
                    && selection != null
                    && x.ShowroomDetails.Contains(selection));
                filtered.AddRange(matches);
            }
            // A brand that matches several selected details would otherwise appear once per match.
            brands = filtered.Distinct();
            return brands;
        }

        private IEnumerable<VisitedBrand> CheckVelvizaFilterProductAttributes(IEnumerable<VisitedBrand> brands)
        {
            var filtered = new List<VisitedBrand>();
            // With no selections the input passes through. Otherwise this works as an OR over the
            // selected attribute display names, and brands with null ProductAttributes are
            // excluded.
            if (!SelectedProductAttributes.HasSelections)
                return brands;

            var selections = SelectedProductAttributes.Original.Where(s => s.IsSelected)
                                                              .Select(s => s.DisplayName)
                                                              .ToList();
            foreach (var selection in selections)
            {
                var matches = brands.Where(x => 
                    x.ProductAttributes != null
                    && selection != null 
                    && x.ProductAttributes.Contains(selection));
                filtered.AddRange(matches);
            }
            brands = filtered.Distinct();
            return brands;
        }


        /// <summary>
        /// Filters Brands according to price points
        /// </summary>
        /// <param name="brands"></param>
        /// <returns></returns>
        private IEnumerable<VisitedBrand> CheckVelvizaFilterPricePoints(IEnumerable<VisitedBrand> brands)
        {
            var filtered = new List<VisitedBrand>();
            // The selected price points combine with OR. For example, with "$" and "$$" both
            // selected, a brand listing either one is kept, and it appears only once after
            // Distinct.
            if (!SelectedPricePoints.HasSelections)
                return brands;

            var selections = SelectedPricePoints.Original.Where(s => s.IsSelected)
                                                              .Select(s => s.DisplayName)
                                                              .ToList();
            foreach (var selection in selections)
            {
                var matches = brands.Where(x => 
                    x.PricePoints != null 
                    && selection != null  
                    && x.PricePoints.Contains(selection));
                filtered.AddRange(matches);
            }
            brands = filtered.Distinct();
            return brands;
        }

        /// <summary>
        /// Filters locations from visited brand showrooms
        /// </summary>
        /// <param name="brands">Brands to filter</param>
        private IEnumerable<VisitedBrand> CheckVelvizaFilterLocations(IEnumerable<VisitedBrand> brands)
        {
            if (SelectedLocations.HasSelections)
            {
                var obs = SelectedLocations.Selections();
                // Analytics is sent every time brands are filtered while any location is selected,
                // not only when the choice changes.
                TrackLocationFiltering(obs);
                var buildingMatches = new List<VisitedBrand>();
                foreach (var group in obs)
                {
                    // Every brand is assumed to have a non-null Showrooms collection. A brand
                    // matches a building when any of its showrooms is in that building.
                    var locationMatches = brands.Where(x => x.Showrooms.Any(y => y.BuildingId == group.Key));
                    // When a building group is fully selected, every brand in the building matches
                    // and floors are not checked. Otherwise only brands with a showroom on one of
                    // the ticked floors match.
                    if (group.SelectedState == SelectionState.AllSelected)
                    {
                        buildingMatches.AddRange(locationMatches);
                    }
                    else
                    {
                        var floorMatches = new List<VisitedBrand>();
                        foreach (var item in group)
                        {
                            if (item.IsSelected)
                            {
                                // The floor test requires a single showroom that is both in this
                                // building and on the selected floor.
                                var floorMatch = locationMatches.Where(z => z.Showrooms.Any(q => q.BuildingId == group.Key && q.Floor == item.FloorInformation.Number));
                                floorMatches.AddRange(floorMatch);
                            }
                        }
                        buildingMatches.AddRange(floorMatches);
                    }
                }
                // A brand that matches several buildings or floors is added once per match, so
                // Distinct keeps one copy of each. Distinct uses VisitedBrand's own equality.
                brands = buildingMatches.Distinct();
            }

            return brands;
        }

        /// <summary>
        /// Filters brands by the selected sub categories
        /// </summary>
        /// <param name="brands">Brands to filter</param>
        private IEnumerable<VisitedBrand> CheckVelvizaFilterCategories(IEnumerable<VisitedBrand> brands)
        {
            if (SelectedCategories.HasSelections)
            {
                var obs = SelectedCategories.Selections();
                // The category analytics event is sent on each filtering run while any category is
                // selected.
                TrackCategoryFiltering(obs);
                var categoryMatches = new List<VisitedBrand>();
                foreach (var group in obs)
                {
                    var subCategoryMatches = new List<VisitedBrand>();
                    foreach (var item in group)
                    {
                        if (item.IsSelected)
                        {
                            var subCategoryName = item?.SubCategory?.DisplayName;
                            if (!String.IsNullOrEmpty(subCategoryName))
                            {
                                // Categories must be non-null on every brand. The lookup uses the
                                // subcategory display name, so a brand matches on name equality
                                // and not on any identifier.
                                var subCategoryMatch = brands.Where(x => x.Categories.Contains(subCategoryName));
                                subCategoryMatches.AddRange(subCategoryMatch);
                            }
                        }
                    }
                    categoryMatches.AddRange(subCategoryMatches);
                }
                // Subcategories from all groups combine with OR. Brands matching more than one
                // selected subcategory are de-duplicated here.
                brands = categoryMatches.Distinct();
            }

            return brands;
        }

        /// <summary>
        /// Filters brands that "contain" the supplied string
        /// </summary>
        /// <param name="brands">Brands to filter</param>
        private IEnumerable<VisitedBrand> CheckVelvizaFilterSearchText(IEnumerable<VisitedBrand> brands)
        {
            // A null or empty search leaves the list unchanged.
            if (!String.IsNullOrEmpty(SearchString))
            {
                // A one-character search is ignored and every brand passes. From two characters
                // up, the match is a case-insensitive substring test on Name, so for example "ab"
                // matches "Fabric Co". Name must not be null.
                if (SearchString?.Length >= 2)
                {
                    brands = brands.Where(x => x.Name.ToLower().Contains(SearchString.ToLower()));
                }
            }

            return brands;
        }

        /// <summary>
        /// Filters brands that have the selected styles
        /// </summary>
        /// <param name="brands">Brands to filter</param>
        private IEnumerable<VisitedBrand> CheckVelvizaFilterStyles(IEnumerable<VisitedBrand> brands)
        {
            var filtered = new List<VisitedBrand>();
            // The selected styles combine with OR by display name. Brands with null Styles cannot
            // match while any style is selected.
            if (!SelectedStyles.HasSelections)
                return brands;

            var selections = SelectedStyles.Original.Where(s => s.IsSelected)
                                                              .Select(s => s.DisplayName)
                                                              .ToList();
            foreach(var selection in selections)
            {
                var matches = brands.Where(x => 
                    x.Styles != null 
                    && selection != null 
                    && x.Styles.Contains(selection));
                filtered.AddRange(matches);
            }
            brands = filtered.Distinct();
            return brands;
        }

        /// <summary>
        /// Filters brands by whether they have been visited
        /// </summary>
        /// <param name="visitedBrands">Brands to filter</param>
        private IEnumerable<VisitedBrand> CheckVelvizaFilterVisited(IEnumerable<VisitedBrand> visitedBrands)
        {
            // NotSet applies no visited filter and sends no analytics. False keeps only brands
            // without a VisitedDate, and True keeps only brands with one.
            if (FilteredBrandFilterState == FilteredState.False)
            {
                visitedBrands = visitedBrands.Where(x => x.VisitedDate.HasValue == false);
                
                // This event is sent on every filtering run while this state is active.
                analyticsService.TrackEvent("brand is not visited filtering");
            }
            else if (FilteredBrandFilterState == FilteredState.True)
            {
                visitedBrands = visitedBrands.Where(x => x.VisitedDate.HasValue == true);

                analyticsService.TrackEvent("brand is visited filtering");
            }

            return visitedBrands;
        }

        private void TrackLocationFiltering(List<ObservableGroupCollection<string, SelectableLocationItem>> selectedLocations)
        {
            StringBuilder filterValues = new StringBuilder();
            foreach (var group in selectedLocations)
            {
                foreach (var item in group)
                {
                    if (item.IsSelected)
                    {
                        // Each selected floor adds one "building-floor N; " entry to a single
                        // string for the event value.
                        filterValues.Append(item.Building + "-floor " + item.FloorInformation.Number + "; ");
                    }
                }
            }
            var val = filterValues.ToString();
            analyticsService.TrackEvent(null, "brand location filtering", "location values", val);
        }

        private void TrackCategoryFiltering(List<ObservableGroupCollection<string, SelectableCategory>> selectedCategories)
        {
            StringBuilder filterValues = new StringBuilder();
            foreach (var group in selectedCategories)
            {
                foreach (var item in group)
                {
                    if (item.IsSelected)
                    {
                        // SubCategory is dereferenced without a null check here. The filtering
                        // step tolerates a null SubCategory, so that tolerance depends on this
                        // call running first.
                        filterValues.Append(item.SubCategory.CategoryName + "; ");
                    }
                }
            }

            var value = filterValues.ToString();
            analyticsService.TrackEvent(null, "brand category filtering", "category values", value);
        }
    }
}
