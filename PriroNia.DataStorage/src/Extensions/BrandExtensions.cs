using EvsaVia.OblaDor.Shared.Realm.Brand;
using MongoDB.Bson;

namespace PriroNia.DataStorage.Extensions
{
    /// <summary>
    /// Helpers for the relationship between a brand, its ShownBy record and the main brand.
    /// </summary>
    public static class BrandExtensions
    {
        /// <summary>
        /// Determines whether the specified brand is being shown by any exhibitor
        /// </summary>
        /// <param name="brand">Brand information updated by the exhibitor core data service</param>
        /// <returns>true if it is being shown by an exhibitor; false if MainBrand is the brand that this exhibitor is showing</returns>
        public static bool IsBrandShownbyAnyExhibitor(this Brand brand)
        {
            // False when ShownBy or MainBrand is missing, or when the brand is its own main brand.
            return brand?.ShownBy?.MainBrand != null && brand.Id != brand.ShownBy.MainBrand.Id;
        }

        /// <summary>
        /// Determines whether the specified brand is being shown by an exhibitor.
        /// As an example, one brand (MainBrand) might be exhibited in another brand's booth (ExhibitingBrand),
        /// whereas a different brand (MainBrand) is its own booth (exhibiting brand)
        /// </summary>
        /// <param name="brand">The brand being tested to see if it is shown by an exhibitor</param>
        /// <param name="exhibitingBrand">Exhibitor core brand data</param>
        /// <returns>
        ///   <c>true</c> if the specified brand is being shown by an exhibitor; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBrandShownbyExhibitor(this Brand brand, Brand exhibitingBrand)
        {
            // Throws if exhibitingBrand is null while brand.ShownBy is present, because the
            // extension body dereferences it.
            return brand?.ShownBy != null && exhibitingBrand.DoesExhibitorShowBrand(brand.ShownBy.Id);
        }

        /// <summary>
        /// Determine whether specified exhibiting brand is a brand that is being shown by an exhibitor
        /// </summary>
        /// <param name="exhibitingBrand">Brand information updated by the exhibitor core data service</param>
        /// <param name="brandShownById">Id of the ShownBy brand</param>
        /// <returns>True if this exhibitor is showing the specified brand</returns>
        public static bool DoesExhibitorShowBrand(this Brand exhibitingBrand, ObjectId brandShownById)
        {
            // An exhibitor without a main brand never matches, whatever the id.
            if (exhibitingBrand?.ShownBy?.MainBrand == null) return false;
            return exhibitingBrand.ShownBy.Id == brandShownById;
        }
    }
}
