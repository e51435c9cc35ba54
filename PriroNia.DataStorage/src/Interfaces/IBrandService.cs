using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Events;
using System.Collections.Generic;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Brand lookups scoped by market. The BrandsForMarket events fire when the underlying lists
    /// change, so a held list should be refreshed on those events.
    /// </summary>
    public interface IBrandService
    {

        /// <summary>
        /// Gets the brands.
        /// </summary>
        /// <returns>The brands.</returns>
        /// <param name="marketId">Market identifier.</param>
        IList<Brand> GetBrands(int marketId);

        /// <summary>
        /// Gets the brands for market and exhibitor.
        /// </summary>
        /// <returns>The brands for market and exhibitor.</returns>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor core brand identifier.</param>
        IList<Brand> GetBrandsForMarketAndExhibitor(int marketId, string exhibitorCoreBrandId);

        /// <summary>
        /// Returns the ExhibitorInfo (from the internal ExhibitorInfoMapping Map) for the specified floorMapId.
        /// </summary>
        /// <returns>The exhibitor info by floor map identifier.</returns>
        /// <param name="floorMapId">Floor map identifier.</param>
        /// <param name="marketId">Market identifier.</param>
        ExhibitorInfo GetExhibitorInfoByFloorMapId(string floorMapId, int marketId);

        /// <summary>
        /// Gets the exibitor brand.
        /// </summary>
        /// <returns>The exibitor brand.</returns>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor core brand identifier.</param>
        Brand GetExibitorBrand(int marketId, string exhibitorCoreBrandId);

        /// <summary>
        /// Fires whenever the list of brands for the market has changed.
        /// </summary>
        event DataUpdatedExEventHandler<Brand> BrandsForMarketUpdated;

        /// <summary>
        /// Fires whenever the list of brands for the market and exhibitor has changed.
        /// </summary>
        event DataUpdatedExEventHandler<Brand> BrandsForMarketAndExhibitorUpdated;

        /// <summary>
        /// Resets the service by clearing out all received documents from 
        /// the store.
        /// </summary>
        void Reset();
    }
}
