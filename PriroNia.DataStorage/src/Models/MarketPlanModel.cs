/*
 * Wraps a stored MarketPlan as a bindable view model that keeps display fields (visit count, last
 * visit, sort order, location, brand name, logo) in step with the plan. The public constructor
 * copies exhibitor and showroom data once, then UpdateShowroomVisitInfo derives the visit fields;
 * AddShowroomVisit appends a visit and runs that derivation again. Only PhotoCount,
 * DateLastVisited and ScheduledDate raise PropertyChanged, together with the formatted properties
 * that depend on them. CopyFrom and Update move the same set of properties between instances,
 * sharing the MarketPlan and brand list references rather than cloning them.
 */
using PriroNia.DataStorage.Extensions;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using Velviza.Extensions.Realms;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PriroNia.DataStorage.Models
{
    public class MarketPlanModel : ILiveObject, IExhibitorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for MarketPlan; its setter also keeps MarketPlanId and MarketId in step.
        /// </summary>
        private MarketPlan marketPlan;
        private DateTime? dateLastVisited;
        private int photoCount = 0;
        private string scheduledDate = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used only by CopyFrom's object initializer, so copies start with an empty brand list and
        /// an empty core brand id before their values are assigned.
        /// </summary>
        private MarketPlanModel()
        {
            BrandsBeingShown = new List<Brand>();
            ExhibitorCoreBrandId = "";
        }

        /// <summary>
        /// Does nothing when no plan is attached, as with models built from a bare location;
        /// otherwise it appends to the plan's own visit list and refreshes the derived visit
        /// fields.
        /// </summary>
        public void AddShowroomVisit(ShowroomVisit showroomVisit)
        {
            if (MarketPlan == null)
                return;
            MarketPlan.ShowroomVisits.Add(showroomVisit);
            UpdateShowroomVisitInfo();
        }

        /// <summary>
        /// Recomputes the visit fields from the plan. DateLastVisited is reset to null first and
        /// then raised to the latest visit timestamp, so with no visits it stays null and
        /// HasBeenVisited is false. Each assignment raises three PropertyChanged events.
        /// </summary>
        private void UpdateShowroomVisitInfo()
        {
            if (MarketPlan != null)
            {
                DateAdded = MarketPlan.CreatedOn.DateTime;
                SortOrder = MarketPlan.CustomSort;
                VisitedCount = MarketPlan.ShowroomVisits.Count;
                DateLastVisited = null;
                foreach (var visit in MarketPlan.ShowroomVisits)
                {
                    // Skips any visit that is not strictly later than the current maximum, so ties
                    // keep the first one. For visits at t=3, t=5 and t=4, the value becomes 3,
                    // then 5, and 4 is skipped.
                    if (DateLastVisited != null && !(visit.Timestamp.DateTime > DateLastVisited))
                        continue;

                    DateLastVisited = visit.Timestamp.DateTime;
                }
            }
        }

        /// <summary>
        /// Dereferences marketPlan.Exhibitor, so the plan must carry an exhibitor. A missing main
        /// brand leaves BrandName and Logo empty instead of null.
        /// </summary>
        public MarketPlanModel(MarketPlan marketPlan)
        {
            BrandsBeingShown = new List<Brand>();
            ExhibitorId = marketPlan.Exhibitor.Id;
            ExhibitorCoreBrandId = marketPlan.Exhibitor.ExhibitorCoreBrandId;
            if (marketPlan.Exhibitor.MainBrand != null)
            {
                BrandName = marketPlan.Exhibitor.MainBrand.Name;
                Logo = marketPlan.Exhibitor.MainBrand.Logo;
            }
            else
            {
                BrandName = string.Empty;
                Logo = string.Empty;
            }

            // Must come before UpdateShowroomVisitInfo, which returns without changes while
            // MarketPlan is null.
            MarketPlan = marketPlan;

            UpdateShowroomVisitInfo();

            // Takes the location from the exhibitor showroom that sorts first by RoomId, so rooms
            // "B2" and "A10" give "A10". With no showrooms the location fields stay null, and
            // FormattedLocation then yields "--".
            var exhibitorRooms = marketPlan.Exhibitor.Showrooms.OrderBy(x => x.RoomId).ToList();
            if (exhibitorRooms.Count > 0)
            {
                var exhibitorRoom = exhibitorRooms.First();
                BuildingId = exhibitorRoom.BuildingId;
                Floor = exhibitorRoom.Floor;
                FloorMapId = exhibitorRoom.FloorMapId;
                RoomId = exhibitorRoom.RoomId;
            }
        }

        /// <summary>
        /// Builds a model for a bare location with no plan. MarketPlanId stays null and MarketId
        /// stays 0, because the MarketPlan setter never runs, and the core brand id is a new random
        /// GUID string on each call.
        /// </summary>
        public MarketPlanModel(string buildingId, string floor, string roomId)
        {
            BrandsBeingShown = new List<Brand>();
            BuildingId = buildingId;
            Floor = floor;
            RoomId = roomId;
            ExhibitorCoreBrandId = Guid.NewGuid().ToString();
        }

        public string MarketPlanId { get; set; }

        public ObjectId ExhibitorId { get; set; }

        public string ExhibitorCoreBrandId { get; set; }

        public IList<Brand> BrandsBeingShown { get; private set; }
        public string BrandName { get; set; }
        public string Logo { get; set; }
        public int SortOrder { get; set; }
        public string BuildingId { get; set; }
        public string Floor { get; set; }
        public string FloorMapId { get; set; }
        public string RoomId { get; set; }

        public MarketPlan MarketPlan
        {
            get
            {
                return marketPlan;
            }

            // A null plan gives an empty MarketPlanId and a MarketId of 0.
            private set
            {
                marketPlan = value;
                MarketPlanId = marketPlan == null ? string.Empty : marketPlan.Id.ToString();
                MarketId = marketPlan == null ? 0 : marketPlan.MarketId;
            }
        }

        public int MarketId { get; private set; }

        public int VisitedCount { get; set; }

        public int PhotoCount
        {
            get
            {
                return photoCount;
            }
            // Also notifies FormattedPhotoCount, because that text is computed from this value.
            set
            {
                photoCount = value;
                OnPropertyChanged(nameof(PhotoCount));
                OnPropertyChanged(nameof(FormattedPhotoCount));
            }
        }

        public bool IsBeingDragged { get; set; }
        public bool IsBeingDraggedOver { get; set; }

        public DateTime? DateAdded { get; set; }

        public DateTime? DateLastVisited
        {
            get
            {
                return dateLastVisited;
            }
            // Notifies the two properties derived from this value, so bound views refresh all
            // three together.
            set
            {
                dateLastVisited = value;
                OnPropertyChanged(nameof(DateLastVisited));
                OnPropertyChanged(nameof(FormattedLastVisited));
                OnPropertyChanged(nameof(HasBeenVisited));
            }
        }

        /// <summary>
        /// True once the list holds a single brand.
        /// </summary>
        public bool AreMultipleBrandsAvailable
        {
            get
            {
                return BrandsBeingShown.Count > 0;
            }
        }

        public string FormattedMultipleBrandsHeading
        {
            get
            {
                // For example, 0 brands give "", 1 gives "1 showroom brand" and 3 give "3 showroom
                // brands".
                if (BrandsBeingShown.Count == 0)
                    return "";
                else if (BrandsBeingShown.Count == 1)
                    return "1 showroom brand";
                else
                    return $"{BrandsBeingShown.Count} showroom brands";
            }
        }


        public string FormattedLocation
        {
            get
            {
                // Only null falls back to the joined parts, so an empty FloorMapId is returned as
                // is. Building "B", floor "2" and room "201" give "B-2-201".
                if (FloorMapId == null)
                    return BuildingId + "-" + Floor + "-" + RoomId;
                return FloorMapId;
            }
        }

        public string FormattedPhotoCount
        {
            get
            {
                var photoLabel = PhotoCount == 1 ? "photo" : "photos";
                return $"{PhotoCount} {photoLabel}";
            }
        }

        public string FormattedLastVisited
        {
            get
            {
                // Null and default(DateTime) both mean "not visited", matching HasBeenVisited.
                if (DateLastVisited == null || DateLastVisited == default(DateTime))
                    return "Mark as Visited";

                // ToLocalTime treats a value of Unspecified kind as UTC before converting.
                var dateLastVisited = DateLastVisited.Value.ToLocalTime();
                // A visit on the local current day shows as "Today" plus a 12-hour time; any other
                // day shows the full weekday and date.
                if (dateLastVisited.Date == DateTime.Today)
                {
                    var time = dateLastVisited.ToString("hh:mm tt");
                    return $"Today {time}";
                }

                return dateLastVisited.ToString("dddd, dd MMMM yyyy");
            }
        }

        public bool HasBeenVisited
        {
            get
            {
                if (DateLastVisited != null && DateLastVisited != default(DateTime))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The ScheduledDate setter only clears this when the text is empty or "Unscheduled"; it
        /// never sets it from parsed text.
        /// </summary>
        public DateTime? ScheduleDateTime { get; set; }
        public string ScheduledDate
        {
            get
            {
                // Stores the placeholder as well as returning it, so the getter never returns null
                // or empty.
                if (string.IsNullOrEmpty(scheduledDate))
                    scheduledDate = "Unscheduled";

                return scheduledDate;
            }
            set
            {
                // Reformats a parseable date, for example "2024-03-05" becomes "Tuesday, <short
                // month> 5"; text that does not parse is kept verbatim. The text "Unscheduled"
                // itself is not reformatted.
                if (!string.IsNullOrEmpty(value) && value != "Unscheduled")
                {
                    scheduledDate = DateTime.TryParse(value, out var date) ? $"{date.DayOfWeek.ToString()}, {date.ToShortMonthName()} {date.Day}" : value;
                }
                // This condition is the exact opposite of the one above, so exactly one of the two
                // branches runs.
                if (string.IsNullOrEmpty(value) || value == "Unscheduled")
                {
                    scheduledDate = "Unscheduled";
                    this.ScheduleDateTime = null;
                }

                OnPropertyChanged(nameof(ScheduledDate));
            }
        }

        /// <summary>
        /// Shallow copy. The new instance shares this one's MarketPlan and BrandsBeingShown list,
        /// its drag flags start false, and setting MarketPlan recomputes MarketPlanId and MarketId.
        /// </summary>
        public MarketPlanModel CopyFrom()
        {
            return new MarketPlanModel
            {
                DateLastVisited = DateLastVisited,
                DateAdded = DateAdded,
                BrandsBeingShown = BrandsBeingShown,
                ExhibitorId = ExhibitorId,
                ExhibitorCoreBrandId = ExhibitorCoreBrandId,
                BrandName = BrandName,
                Logo = Logo,
                MarketPlan = MarketPlan,
                SortOrder = SortOrder,
                BuildingId = BuildingId,
                Floor = Floor,
                FloorMapId = FloorMapId,
                RoomId = RoomId,
                VisitedCount = VisitedCount,
                PhotoCount = PhotoCount,
                ScheduledDate = ScheduledDate,
                ScheduleDateTime = ScheduleDateTime
            };
        }

        /// <summary>
        /// Copies the same properties as CopyFrom onto this instance. This raises PropertyChanged
        /// for DateLastVisited, PhotoCount and ScheduledDate, and leaves the brand list shared with
        /// other.
        /// </summary>
        public void Update(MarketPlanModel other)
        {
            DateLastVisited = other.DateLastVisited;
            DateAdded = other.DateAdded;
            BrandsBeingShown = other.BrandsBeingShown;
            ExhibitorId = other.ExhibitorId;
            ExhibitorCoreBrandId = other.ExhibitorCoreBrandId;
            BrandName = other.BrandName;
            Logo = other.Logo;
            MarketPlan = other.MarketPlan;
            SortOrder = other.SortOrder;
            BuildingId = other.BuildingId;
            Floor = other.Floor;
            FloorMapId = other.FloorMapId;
            RoomId = other.RoomId;
            VisitedCount = other.VisitedCount;
            PhotoCount = other.PhotoCount;
            ScheduledDate = other.ScheduledDate;
            ScheduleDateTime = other.ScheduleDateTime;
        }

        /// <summary>
        /// Every caller passes the property name explicitly, so the CallerMemberName default is not
        /// relied on.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Pairs a visited brand with a photo count in one object; both values are set in the
    /// constructor and stay mutable.
    /// </summary>
    public class PhotoUpdateProps
    {
        public PhotoUpdateProps(VisitedBrand visitedBrand, int photoCount)
        {
            PhotoCount = photoCount;
            VisitedBrand = visitedBrand;
        }

        public int PhotoCount { get; set; }
        public VisitedBrand VisitedBrand { get; set; }
    }
}
