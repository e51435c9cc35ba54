/*
 * Holds display data for one showroom or visit, built from a MarketPlanModel, from a Brand, or
 * from a Brand with an optional visit and showroom. The constructors compose Id from the source
 * ids, visit ids and location parts joined by underscores. They add only photos the photo album
 * service reports as existing, and PhotoCount follows the size of that list. The VisitedDate and
 * PhotoCount setters both run UpdateFormatting, which keeps FormattedVisitedDate and
 * FormattedPhotoCount current. Equality compares only the validity flag, the exhibitor core brand
 * id and the market id.
 */
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Interfaces;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Text;

namespace PriroNia.DataStorage.Models
{
    /// <summary>
    /// This class stores and formats information about a showroom that is useful when displaying showrooms.
    /// </summary>
    public class ShowroomInfo
    {
        public string Id { get; set; }

        public IList<ShowroomPhotoModel> ShowroomPhotos { get; set; }
        public bool IsValidShowroom { get; set; }
        public string ExhibitorCoreBrandId { get; set; }
        public ObjectId ExhibitorId { get; set; }
        public int VelvizaBrandId { get; set; }
        public string Location { get; set; }
        public string Building { get; set; }
        public string Floor { get; set; }
        public string Room { get; set; }
        public int MarketId { get; set; }
        public string ImageUrl { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Backing field; the setter reformats the display strings on every assignment.
        /// </summary>
        private DateTime visitedDate;
        public DateTime VisitedDate
        {
            get
            {
                return visitedDate;
            }
            set
            {
                visitedDate = value;
                UpdateFormatting();
            }
        }

        private int photoCount;
        public int PhotoCount
        {
            get
            {
                return photoCount;
            }
            set
            {
                photoCount = value;
                UpdateFormatting();
            }
        }

        /// <summary>
        /// Both strings depend on the visit date: with default(DateTime), which also equals
        /// DateTime.MinValue, both become five spaces even when photos exist. Otherwise the date
        /// shows as a lowercase weekday, month, day and year, and 2 photos show as "2 photos".
        /// </summary>
        private void UpdateFormatting()
        {
            var visitDateString = VisitedDate != default(DateTime) ? VisitedDate.ToString("dddd MMMM d, yyyy").ToLower() : "     ";
            FormattedVisitedDate = visitDateString;
            var photoCountString = VisitedDate != default(DateTime) ? $"{photoCount} {PhotoCountLabel}" : "     ";
            FormattedPhotoCount = photoCountString;
        }

        public int ProductCount { get; set; }

        public bool IsOnVelvizaMarket { get; set; }
        public bool ShouldShowProductInfo { get; set; }

        public ObjectId ShowroomVisitId { get; set; }

        /// <summary>
        /// Gives a random GUID Id, placeholder name and formatting, and empty location strings,
        /// unlike the Brand constructor, which leaves the location null.
        /// </summary>
        public ShowroomInfo()
        {
            Id = Guid.NewGuid().ToString();
            ShowroomPhotos = new List<ShowroomPhotoModel>();
            ShouldShowProductInfo = false;
            VisitedDate = default(DateTime);
            Name = "     ";
            PhotoCount = 0;
            Building = "";
            Floor = "";
            Room = "";
        }

        /// <summary>
        /// Builds the Id from the plan id, location and each visit id, so plan "p", building "B",
        /// floor "2", room "201" and visits v1 and v2 give "p_B_2_201_v1_v2". MarketId is read from
        /// marketPlan.MarketPlan, so the wrapped plan must be present.
        /// </summary>
        public ShowroomInfo(IPhotoAlbumService photoAlbumService, MarketPlanModel marketPlan)
        {
            var newId = new StringBuilder();
            newId.Append($"{marketPlan.MarketPlan?.Id}");
            ShowroomPhotos = new List<ShowroomPhotoModel>();
            IsValidShowroom = true;
            MarketId = marketPlan.MarketPlan.MarketId;
            Name = marketPlan.BrandName;
            ImageUrl = marketPlan.Logo;
            ProductCount = 0;
            ExhibitorCoreBrandId = marketPlan.ExhibitorCoreBrandId;
            ExhibitorId = marketPlan.ExhibitorId;
            // A missing last visit becomes MinValue, which formats as the blank placeholders.
            VisitedDate = marketPlan.DateLastVisited ?? DateTime.MinValue;

            Location = marketPlan.FloorMapId;
            Building = marketPlan.BuildingId;
            Floor = marketPlan.Floor;
            Room = marketPlan.RoomId;
            newId.Append("_" + marketPlan.BuildingId + "_" + marketPlan.Floor + "_" + marketPlan.RoomId);

            // A null visit list leaves the Id as plan plus location, with no photos.
            if (marketPlan.MarketPlan.ShowroomVisits != null)
            {
                foreach (var visit in marketPlan.MarketPlan.ShowroomVisits)
                {
                    newId.Append($"_{visit.Id}");
                    AddShowroomPhotos(photoAlbumService, visit.Photos);
                }
            }

            Id = newId.ToString();
        }

        /// <summary>
        /// Takes the Id from the brand id and the exhibitor data from brand.ShownBy, which must be
        /// set. Location fields stay null and the formatted strings are blank placeholders.
        /// </summary>
        public ShowroomInfo(Brand brand)
        {
            ShowroomPhotos = new List<ShowroomPhotoModel>();
            IsValidShowroom = true;
            VelvizaBrandId = brand.VelvizaBrandId;
            MarketId = brand.MarketId;
            Name = brand.Name;
            ImageUrl = brand.Logo;
            ProductCount = 0;
            IsOnVelvizaMarket = brand.IsVelvizaMarket;
            ExhibitorCoreBrandId = brand.ShownBy.ExhibitorCoreBrandId;
            VisitedDate = DateTime.MinValue;
            Id = brand.Id.ToString();
            ExhibitorId = brand.ShownBy.Id;
        }

        /// <summary>
        /// A visit appends its id to the brand id, sets the visit date and adds that visit's
        /// photos; a null visit leaves the brand-only values.
        /// </summary>
        public ShowroomInfo(IPhotoAlbumService photoAlbumService, Brand brand, ShowroomVisit showroomVisit)
            : this(brand)
        {
            if (showroomVisit != null)
            {
                Id = $"{Id}_{showroomVisit.Id}";
                ShowroomVisitId = showroomVisit.Id;
                VisitedDate = showroomVisit.Timestamp.DateTime;
                AddShowroomPhotos(photoAlbumService, showroomVisit.Photos);
            }
        }

        /// <summary>
        /// Only an explicit showroom extends the Id with location parts. The fallback to the
        /// exhibitor's first showroom fills Location, Building, Floor and Room but leaves the Id
        /// unchanged.
        /// </summary>
        public ShowroomInfo(IPhotoAlbumService photoAlbumService, Brand brand, ShowroomVisit showroomVisit, Showroom showroom)
            : this(photoAlbumService, brand, showroomVisit)
        {
            if (showroom != null)
            {
                Id = Id + "_" + showroom.BuildingId + "_" + showroom.Floor + "_" + showroom.RoomId;
                Location = showroom.FloorMapId;
                Building = showroom.BuildingId;
                Floor = showroom.Floor;
                Room = showroom.RoomId;
            }
            else
            {
                if (brand.ShownBy.Showrooms.Count > 0)
                {
                    showroom = brand.ShownBy.Showrooms[0];
                    Location = showroom.FloorMapId;
                    Building = showroom.BuildingId;
                    Floor = showroom.Floor;
                    Room = showroom.RoomId;
                }
            }
        }

        /// <summary>
        /// Copies the scalar fields but keeps this instance's ShowroomPhotos list and ExhibitorId.
        /// VisitedDate is assigned after PhotoCount, so the final formatting reflects both.
        /// </summary>
        public void UpdateShowroomInfo(ShowroomInfo showroomInfo)
        {
            Id = showroomInfo.Id;
            ShowroomVisitId = showroomInfo.ShowroomVisitId;
            PhotoCount = showroomInfo.PhotoCount;

            IsValidShowroom = showroomInfo.IsValidShowroom;
            VelvizaBrandId = showroomInfo.VelvizaBrandId;
            MarketId = showroomInfo.MarketId;
            Name = showroomInfo.Name;
            ImageUrl = showroomInfo.ImageUrl;
            PhotoCount = showroomInfo.PhotoCount;
            ProductCount = showroomInfo.ProductCount;

            IsOnVelvizaMarket = showroomInfo.IsOnVelvizaMarket;
            ExhibitorCoreBrandId = showroomInfo.ExhibitorCoreBrandId;
            VisitedDate = showroomInfo.VisitedDate;

            Location = showroomInfo.Location;
            Building = showroomInfo.Building;
            Floor = showroomInfo.Floor;
            Room = showroomInfo.Room;
        }

        /// <summary>
        /// Merges new ShowroomVisit information to an existing ShowroomInfo.
        /// </summary>
        public void MergeShowroomVisitIntoShowroomInfo(IPhotoAlbumService photoAlbumService, ShowroomVisit showroomVisit)
        {
            // Photos are appended to the existing list, and the visit date only moves forward: an
            // earlier visit leaves VisitedDate unchanged.
            if (showroomVisit != null)
            {
                AddShowroomPhotos(photoAlbumService, showroomVisit.Photos);

                if (showroomVisit.Timestamp.DateTime > VisitedDate)
                    VisitedDate = showroomVisit.Timestamp.DateTime;
            }
        }

        /// <summary>
        /// With a null service no photo is added, yet PhotoCount is still reset from the existing
        /// list. The photos argument is enumerated directly, so it must not be null.
        /// </summary>
        private void AddShowroomPhotos(IPhotoAlbumService photoAlbumService, IList<ShowroomPhoto> photos)
        {
            foreach (var photo in photos)
            {
                if (photoAlbumService != null && photoAlbumService.ImageExists(photo.PhotoUri))
                    ShowroomPhotos.Add(new ShowroomPhotoModel(photo));
            }
            PhotoCount = ShowroomPhotos.Count;
        }

        /// <summary>
        /// For example, brand 12, market 3 and location "X" give "12_3_X"; a null location gives
        /// "12_3_".
        /// </summary>
        public string UniqueId => $"{VelvizaBrandId}_{MarketId}_{Location}";
        public bool ShouldShowProductsScannedSection => false;

        public string PhotoCountLabel => PhotoCount != 1 ? "photos" : "photo";
        public string ProductCountLabel => ProductCount != 1 ? "products" : "product";
        public string FormattedVisitedDate { get; set; }
        public string FormattedPhotoCount { get; set; }
        public string FormattedPhotosAndProducts => "";

        /// <summary>
        /// Ignores Id, name, location and photos, so two visits to the same brand in the same
        /// market compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherAsShowroomInfo = obj as ShowroomInfo;
            return otherAsShowroomInfo != null && otherAsShowroomInfo.IsValidShowroom == IsValidShowroom && otherAsShowroomInfo.ExhibitorCoreBrandId == ExhibitorCoreBrandId && otherAsShowroomInfo.MarketId == MarketId;
        }

        /// <summary>
        /// Hashes the same three fields that Equals compares, skipping a null core brand id, so
        /// equal instances get equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            if (ExhibitorCoreBrandId != null)
                return IsValidShowroom.GetHashCode() + ExhibitorCoreBrandId.GetHashCode() + MarketId.GetHashCode();
            return IsValidShowroom.GetHashCode() + MarketId.GetHashCode();
        }

        /// <summary>
        /// Starts from the parameterless constructor. Fields not listed here, such as
        /// ShowroomPhotos, ShowroomVisitId and ExhibitorId, keep that constructor's defaults.
        /// </summary>
        public ShowroomInfo Copy()
        {
            return new ShowroomInfo
            {
                Id = Id,
                IsValidShowroom = IsValidShowroom,
                VelvizaBrandId = VelvizaBrandId,
                MarketId = MarketId,
                Name = Name,
                ImageUrl = ImageUrl,
                PhotoCount = PhotoCount,
                ProductCount = ProductCount,
                IsOnVelvizaMarket = IsOnVelvizaMarket,
                ExhibitorCoreBrandId = ExhibitorCoreBrandId,
                VisitedDate = VisitedDate,
                Location = Location,
                Building = Building,
                Floor = Floor,
                Room = Room,
            };
        }
    }
}
