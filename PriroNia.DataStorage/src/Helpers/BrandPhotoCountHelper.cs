using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using EvsaVia.OblaDor.Realm;
using System.Collections.Generic;
using System.Linq;

namespace PriroNia.DataStorage.Helpers
{
    /// <summary>
    /// Cached Brand Visits Helper class.
    /// 
    /// The main work for getting all of the ShowroomVisits requires a database access and
    /// we want to avoid doing that for each VisitedBrand model instance.
    /// 
    /// Create an instance of this class and call BrandPhotoCountHelper.GetBrandPhotoCount(exhibitorCoreBrandId)
    /// to get the count of photos taken by USER for the specified exhibitor core brand.  This helper class
    /// caches the results of the database access and uses that for subsequent calls for BrandPhotoCount.
    /// </summary>
    public class BrandPhotoCountHelper
    {
        /// <summary>
        /// Helper for photo counts; also owns the cached visit list for one market.
        /// </summary>
        private readonly IShowroomService showroomService;
        private readonly int marketId;
        private readonly IPhotoAlbumService photoAlbumService;
        /// <summary>
        /// Loaded on first use and kept for the life of this instance, so visits added afterwards
        /// are not seen.
        /// </summary>
        private IList<ShowroomVisit> showroomVisits;

        public BrandPhotoCountHelper(IDataService dataService, int marketId, IPhotoAlbumService photoAlbumService)
        {
            showroomService = dataService.GetShowroomService(false);
            this.marketId = marketId;
            this.photoAlbumService = photoAlbumService;
        }

        public int GetBrandPhotoCount(string exhibitorCoreBrandId)
        {
            // A null id returns 0 without touching the database.
            if (exhibitorCoreBrandId == null)
            {
                return 0;
            }
            if (showroomVisits == null)
            {
                showroomVisits = showroomService.GetShowroomVisits(marketId);
            }
            // Visits whose ExhibitorCoreBrandId is null never match a non-null id.
            return GetBrandPhotoCount(showroomVisits.Where(b => b.ExhibitorCoreBrandId == exhibitorCoreBrandId), photoAlbumService);
        }

        /// <summary>
        /// This method is where the actual determination of the number of photos taken by a buyer
        /// for a specific exhibitor (core) brand.  We base the count based on whether the photo
        /// images exist in the permanent photo album.
        /// </summary>
        /// <param name="brandVisits">Collection of ShowroomVisits for a brand</param>
        /// <param name="photoAlbumService">Photo Album service used to check if image file exists</param>
        /// <returns>Count of photos taken for the specified brand</returns>
        public static int GetBrandPhotoCount(IEnumerable<ShowroomVisit> brandVisits, IPhotoAlbumService photoAlbumService)
        {
            var count = 0;
            foreach (var visit in brandVisits)
            {
                // Only photos whose file still exists in the album are counted, so deleted images
                // drop out of the total.
                count += visit.Photos.Count(photo => photoAlbumService.ImageExists(photo.PhotoUri));
            }

            return count;
        }
    }
}
