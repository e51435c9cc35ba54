/*
 * Contract for a service that holds brand filter state: a search string, three filtered states, a
 * Velviza flag, and the current and saved selections for several filter kinds. FilterBrands
 * returns brands for a market id synchronously, while ApplySelections returns them asynchronously
 * as an ObservableCollection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PriroNia.DataStorage.Models;
using PriroNia.Models;

namespace PriroNia.Interfaces
{ 
    public interface IFilteringHelperService
    {
        string SearchString { get; set; }

        FilteredState FilteredBrandFilterState { get; set; }

        FilteredState FilteredShowroomSpecialsFilterState { get; set; }

        FilteredState FilteredBrandIsNewFilterState { get; set; }

        FilterSelections SelectedStyles { get; set; }

        /// <summary>
        /// Each Selected property has a Saved counterpart of the same selection type.
        /// </summary>
        FilterSelections SavedSelectedStyles { get; set; }

        FilterSelections SelectedPricePoints { get; set; }

        FilterSelections SavedSelectedPricePoints { get; set; }

        LocationFilterSelections SelectedLocations { get; set; }

        LocationFilterSelections SavedSelectedLocations { get; set; }

        CategoryFilterSelections SelectedCategories { get; set; }

        CategoryFilterSelections SavedSelectedCategories { get; set; }

        bool IsVelvizaBrandFilterState { get; set; }

        /// <summary>
        /// The lower-camel name stands as declared, and callers must use it exactly as written.
        /// </summary>
        IEnumerable<VisitedBrand> filteredBrands { get; set; }

        FilterSelections SelectedShowroomDetails { get; set; }

        FilterSelections SavedSelectedShowroomDetails { get; set; }

        FilterSelections SavedSelectedProductAttributes { get; set; }

        FilterSelections SelectedProductAttributes { get; set; }

        IList<VisitedBrand> FilterBrands(int marketId);

        void ClearFilterPillData();

        Task<ObservableCollection<VisitedBrand>> ApplySelections(int marketId);
    }
}
