/*
 * Holds display data for one brand in a market, copied from a Brand in the constructor, and raises
 * PropertyChanged for values that change later. The photo count is computed lazily from
 * BrandVisits through BrandPhotoCountHelper and then cached. Assigning MarketPlan, as
 * MarketPlanStatusHelper does after adding, removing or visiting, updates MarketPlanId and
 * recomputes the status text and glyph through GetMarketPlanStatusForBrand. That check reads
 * BrandId and IsShownBy, so both must hold the brand's values before MarketPlan is assigned.
 */
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Extensions;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using MongoDB.Bson;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.DataStorage.Helpers;

namespace PriroNia.DataStorage.Models
{
    public class VisitedBrand : INotifyPropertyChanged
    {
        #region Properties
        public string Name { get; set; }

        public string Logo { get; set; }

        public int? ShownByVelvizaBrandId { get; set; }

        public string ShownByName { get; set; }

        public int VelvizaBrandId { get; set; }

        public string VelvizaUri { get; set; }

        public bool IsVelvizaMarket { get; set; }

        public string ExhibitorCoreBrandId { get; set; }

        public int MarketId { get; set; }

        public string RoomId { get; set; }

        public string ShowroomRoomIds { get; set; }

        public IList<ShowroomLocation> Showrooms { get; set; }

        public IList<string> Categories { get; set; }

        public IList<string> Styles { get; set; }

        public IList<string> ShowroomDetails { get; set; }

        public IList<string> PricePoints { get; set; }

        public IList<string> ProductAttributes { get; set; }

        public DateTimeOffset? VisitedDate { get; set; }

        /// <summary>
        /// The constructor does not set this, so PhotoCount stays 0 until it is assigned.
        /// </summary>
        public IEnumerable<ShowroomVisit> BrandVisits { get; set; }

        public IList<ShowSpecialInfo> ShowroomSpecials { get; set; }

        public bool IsNewToMarket { get; set; }
        #endregion

        #region Brand Photo Count
        private int? photoCount;
        public int PhotoCount
        {
            get
            {
                // With null BrandVisits the getter returns 0 without caching, so visits assigned
                // later are still counted. Once a count is cached, later changes to BrandVisits
                // are ignored until the internal setter runs.
                if (!photoCount.HasValue && BrandVisits != null)
                {
                    photoCount = BrandPhotoCountHelper.GetBrandPhotoCount(BrandVisits, photoAlbumService);
                }
                return photoCount ?? 0;
            }
            internal set
            {
                photoCount = value;
                // FormattedPhotoCount is derived from PhotoCount, so listeners of both are
                // notified.
                OnPropertyChanged(nameof(PhotoCount));
                OnPropertyChanged(nameof(FormattedPhotoCount));
            }
        }

        private readonly IPhotoAlbumService photoAlbumService;

        /// <summary>
        /// Example: 1 gives "1 photo", 0 gives "0 photos", 3 gives "3 photos".
        /// </summary>
        public string FormattedPhotoCount => PhotoCount == 1 ? $"{PhotoCount} photo" : $"{PhotoCount} photos";
        #endregion

        #region Market Plan Stuff
        private MarketPlanModel marketPlan;
        private string marketPlanStatusText;
        private string marketPlanStatusFont;

        public string MarketPlanStatusText
        {
            get => marketPlanStatusText;

            set
            {
                marketPlanStatusText = value;
                OnPropertyChanged(nameof(MarketPlanStatusText));
            }
        }

        public string MarketPlanStatusFont
        {
            get => marketPlanStatusFont;

            set
            {
                marketPlanStatusFont = value;
                OnPropertyChanged(nameof(MarketPlanStatusFont));
            }
        }

        public bool HasShowSpecials => ShowroomSpecials != null && ShowroomSpecials.Count > 0;

        private void SetPlanStatusProperties(MarketPlanModel marketPlanModel, ObjectId brandId, bool isShownBy)
        {
            var status = MarketPlanStatusHelper.GetMarketPlanStatusForBrand(marketPlanModel, brandId, isShownBy);
            // The date is read from the marketPlan field; from the MarketPlan setter, field and
            // parameter are the same object.
            UpdatePlanStatusProperties(status, marketPlan?.DateLastVisited);
        }

        /// <summary>
        /// The two on-plan states share one glyph string; any other status value leaves both
        /// properties unchanged.
        /// </summary>
        public void UpdatePlanStatusProperties(BrandMarketPlanStatus planStatus, DateTime? dateLastVisited)
        {
            if (planStatus == BrandMarketPlanStatus.NotOnPlan)
            {
                MarketPlanStatusText = string.Empty;
                MarketPlanStatusFont = "\uE9AB";
            }
            else if (planStatus == BrandMarketPlanStatus.OnPlan)
            {
                MarketPlanStatusText = "on plan";
                MarketPlanStatusFont = "\uE9B7";
            }
            else if (planStatus == BrandMarketPlanStatus.OnPlanAndVisited)
            {
                // Month name from the current culture, two-digit day, all lowercased; a null date
                // leaves only "visited ".
                MarketPlanStatusText = $"visited {dateLastVisited:MMMM dd, yyyy}".ToLower();
                MarketPlanStatusFont = "\uE9B7";
            }
        }

        public string MarketPlanId { get; set; }

        public MarketPlanModel MarketPlan
        {
            get => marketPlan;

            set
            {
                marketPlan = value;
                // A plan without an inner MarketPlan keeps the previous MarketPlanId; only a null
                // plan clears it.
                if (marketPlan != null && marketPlan.MarketPlan != null)
                {
                    MarketPlanId = marketPlan.MarketPlan.Id.ToString();
                }
                else if (marketPlan == null)
                {
                    MarketPlanId = null;
                }

                SetPlanStatusProperties(marketPlan, BrandId, IsShownBy);

                OnPropertyChanged(nameof(MarketPlan));
            }
        }
        #endregion

        #region Brand Specific Properties
        public bool IsShownBy { get; set; }
        public ObjectId BrandId { get; set; }
        public ObjectId ExhibitorId { get; set; }
        #endregion

        #region INotifyPropertyChanged Event Handler
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructor
        public VisitedBrand(Brand brand, IPhotoAlbumService photoAlbumService)
        {
            this.photoAlbumService = photoAlbumService;
            Name = string.Empty;
            if (brand == null)
            {
                // With a null brand only Name and the photo album service are set; the status
                // properties stay null.
                return;
            }
            MarketId = brand.MarketId;
            Name = brand.Name ?? "";
            Logo = brand.Logo == null ? null : brand.Logo ?? "";
            VelvizaBrandId = brand.VelvizaBrandId;
            VelvizaUri = brand.VelvizaUri == null ? null : brand.VelvizaUri ?? "";
            IsVelvizaMarket = brand.IsVelvizaMarket;
            ExhibitorCoreBrandId = brand.ShownBy.ExhibitorCoreBrandId == null ? null : brand.ShownBy.ExhibitorCoreBrandId ?? "";
            Categories = brand.Categories.ToList();

            ShownByVelvizaBrandId = null;
            ShownByName = null;

            // Starts from the brand's own flag; it is replaced below by the exhibitor's flag when
            // the brand is its exhibitor's own.
            IsNewToMarket = brand.NewToMarket.GetValueOrDefault();
            // Shown-by name, lists and specials are filled only when a main brand exists;
            // otherwise they stay null.
            if (brand?.ShownBy?.MainBrand != null)
            {
                ShownByVelvizaBrandId = brand.ShownBy.MainBrand.VelvizaBrandId;
                ShownByName = brand.ShownBy.MainBrand.Name ?? "";
                Styles = brand.ShownBy.Styles;
                PricePoints = brand.ShownBy.PricePoints;
                ProductAttributes = brand.ShownBy.SpecialProductServiceOfferings;
                ShowroomDetails = brand.ShownBy.ExhibitorBuyingPreferences;
                ShowroomSpecials = brand.ShownBy.ShowSpecials;
            }

            IsShownBy = brand.IsBrandShownbyAnyExhibitor();

            BrandId = brand.Id;
            ExhibitorId = brand.ShownBy.Id;

            if (!IsShownBy)
            {
                IsNewToMarket = brand.ShownBy.NewToMarket.GetValueOrDefault();
            }

            List<ShowroomLocation> showroomList = new List<ShowroomLocation>();
            foreach (Showroom showroom in brand.ShownBy.Showrooms)
            {
                showroomList.Add(new ShowroomLocation { BuildingId = showroom.BuildingId, Floor = showroom.Floor, RoomId = showroom.RoomId });
            }

            // The default string comparer sorts null RoomIds first, so RoomId becomes "" when any
            // showroom lacks one, or when there are none.
            Showrooms = showroomList.OrderBy(x => x.RoomId).ToList();

            var newRoomId = Showrooms.FirstOrDefault();
            RoomId = newRoomId?.RoomId ?? "";

            // Example: rooms B2, A1, C3, D4 sort to A1, B2, C3, D4, giving RoomId A1 and
            // ShowroomRoomIds "A1, B2, C3"; null room ids are skipped.
            List<string> firstThree = new List<string>();
            foreach (ShowroomLocation showroom in Showrooms)
            {
                if (showroom.RoomId != null)
                {
                    firstThree.Add(showroom.RoomId);
                    if (firstThree.Count == 3)
                    {
                        break;
                    }
                }
            }

            ShowroomRoomIds = firstThree.Count == 0 ? "" : string.Join(", ", firstThree);

            // The marketPlan field is still null here, so this always sets the not-on-plan text
            // and glyph.
            SetPlanStatusProperties(marketPlan, BrandId, IsShownBy);
        }
        #endregion
        #region Methods
        #region Text Formatting Methods
        /// <summary>
        /// A default DateTimeOffset counts as not visited, the same as null.
        /// </summary>
        public bool HasBeenVisited => VisitedDate != null && VisitedDate != default(DateTimeOffset);

        public string FormattedVisitedDate => VisitedDate?.ToString("dddd MMMM dd, yyyy");

        #endregion

        #region Property Update Methods

        #region On Property Changed
        /// <summary>
        /// Every caller shown passes nameof explicitly, so the caller-name default is not relied
        /// on.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion

        #endregion
    }
}
