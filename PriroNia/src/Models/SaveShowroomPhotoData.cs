/*
 * Bundles a showroom photo with the market id and exhibitor brand id it is saved under. It is
 * visible only inside this assembly, and all three values stay settable.
 */
using EvsaVia.OblaDor.Realm;

namespace PriroNia.Models
{
    internal class SaveShowroomPhotoData
    {
        public SaveShowroomPhotoData(int marketId, string exhibitorCoreBrandId, ShowroomPhoto showroomPhoto)
        {
            this.MarketId = marketId;
            this.ExhibitorCoreBrandId = exhibitorCoreBrandId;
            ShowroomPhoto = showroomPhoto;
        }

        public int MarketId { get; set; }

        public string ExhibitorCoreBrandId { get; set; }
        
        public ShowroomPhoto ShowroomPhoto { get; set; }
    }
}
