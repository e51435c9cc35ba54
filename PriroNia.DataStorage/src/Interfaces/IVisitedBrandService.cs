using System.Collections.Generic;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Models;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Brands the buyer has visited, per market. VisitedBrandsUpdated delivers the full list, not a
    /// delta.
    /// </summary>
    public interface IVisitedBrandService
    {
        /// <summary>
        /// Gets the visited brands.
        /// </summary>
        /// <returns>The visited brands.</returns>
        /// <param name="marketId">Market identifier.</param>
        IList<VisitedBrand> GetVisitedBrands(int marketId);


        /// <summary>
        /// Gets a list of visited brands within an exhibitor's showroom where brandId equals the provided exhibitingBrand
        /// </summary>
        /// <returns>Visited brands shown by brand</returns>
        /// <param name="exhibitingBrand">Exhibiting brand.</param>
        IList<VisitedBrand> GetVisitedBrandsShownByBrand(Brand exhibitingBrand);

        /// <summary>
        /// Gets the brand for the visited brand.
        /// </summary>
        /// <returns>The from visited brand.</returns>
        /// <param name="visitedBrand">Visited brand.</param>
        Brand BrandFromVisitedBrand(VisitedBrand visitedBrand);

        /// <summary>
        /// Occurs when visited brands updated.
        /// </summary>
        event DataUpdatedEventHandler<IList<VisitedBrand>> VisitedBrandsUpdated;

        /// <summary>
        /// Resets the service by clearing out all received documents from 
        /// the store.
        /// </summary>
        void Reset();
    }
}
