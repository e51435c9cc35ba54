/*
 * Maps exhibitor documents together with their filter attributes. ExhibitorInfo holds a brand-like
 * profile plus the filter lists. ExhibitorFilters repeats four of those lists under the same
 * element names for one market. Showroom and ShowSpecialInfo are embedded items.
 * CompanyInformation and ContactInfo come from Brand.cs, so an exhibitor's company and contact
 * subdocuments have the same shape as a brand's.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ExhibitorInfo
    {
        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }

        /// <summary>
        /// Stored in _brand_id as an ObjectId, so a non-null MainBrandId must be a valid ObjectId
        /// string.
        /// </summary>
        [BsonElement("_brand_id"), BsonRepresentation(BsonType.ObjectId)]
        public string MainBrandId { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null, unlike the same field on Brand, so a new
        /// ExhibitorInfo writes "" for it.
        /// </summary>
        [BsonElement("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get; set; } = string.Empty;

        [BsonElement("exhibitorCoreUniversalBrandId")]
        public string ExhibitorCoreUniversalBrandId { get; set; } = string.Empty;

        [BsonElement("velvizaBrandId")]
        public int VelvizaBrandId { get; set; }

        [BsonElement("velvizaUri")]
        public string VelvizaUri { get; set; }

        [BsonElement("isVelvizaMarket")]
        public bool IsVelvizaMarket { get; set; }

        [BsonElement("name")]
        public string Name { get; set; } = string.Empty;

        [BsonElement("logo")]
        public string Logo { get; set; } = string.Empty;

        [BsonElement("exhibitorUri")]
        public string ExhibitorUri { get; set; } = string.Empty;

        [BsonElement("categories")]
        public IEnumerable<string> Categories { get; set; } = Enumerable.Empty<string>();

        /// <summary>
        /// An int here, while Brand, Channel and Location read marketId as long; a stored value
        /// outside the int range fails to read into this property.
        /// </summary>
        [BsonElement("marketId")]
        public int MarketId { get; set; }

        [BsonElement("companyInformation")]
        public CompanyInformation CompanyInformation { get; set; } = new CompanyInformation();

        [BsonElement("contactInfo")]
        public ContactInfo ContactInfo { get; set; } = new ContactInfo();

        [BsonElement("showrooms")]
        public IEnumerable<Showroom> Showrooms { get; set; } = Enumerable.Empty<Showroom>();

        [BsonElement("newToMarket")]
        public bool NewToMarket { get; set; }

        [BsonElement("_partition")]
        public string Partition { get; set; } = "Everyone";

        // Filter Attributes
        [BsonElement("specialProductServiceOfferings")]
        public List<string> SpecialProductServiceOfferings { get; set; } = new List<string>();

        /// <summary>
        /// Unlike the other filter lists, this one holds objects rather than strings, and
        /// ExhibitorFilters has no list to match it.
        /// </summary>
        [BsonElement("showSpecials")]
        public List<ShowSpecialInfo> ShowSpecials { get; set; } = new List<ShowSpecialInfo>();

        [BsonElement("exhibitorBuyingPreferences")]
        public List<string> ExhibitorBuyingPreferences { get; set; } = new List<string>();

        [BsonElement("pricePoints")]
        public List<string> PricePoints { get; set; } = new List<string>();

        [BsonElement("styles")]
        public List<string> Styles { get; set; } = new List<string>();
    }

    /// <summary>
    /// Uses the same element names as ExhibitorInfo's string filter lists. All its lists start
    /// empty, so a new instance writes empty arrays rather than nulls.
    /// </summary>
    public class ExhibitorFilters
    {
        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        // Filter Attributes
        [BsonElement("specialProductServiceOfferings")]
        public List<string> SpecialProductServiceOfferings { get; set; } = new List<string>();

        [BsonElement("exhibitorBuyingPreferences")]
        public List<string> ExhibitorBuyingPreferences { get; set; } = new List<string>();

        [BsonElement("pricePoints")]
        public List<string> PricePoints { get; set; } = new List<string>();

        [BsonElement("styles")]
        public List<string> Styles { get; set; } = new List<string>();
    }

    /// <summary>
    /// Embedded showroom location, shared by Brand and ExhibitorInfo; every part is kept as a
    /// string.
    /// </summary>
    public class Showroom
    {
        [BsonElement("buildingId")]
        public string BuildingId { get; set; }

        [BsonElement("floor")]
        public string Floor { get; set; }

        [BsonElement("floorMapId")]
        public string FloorMapId { get; set; }

        [BsonElement("roomId")]
        public string RoomId { get; set; }
    }

    public class ShowSpecialInfo
    {
        [BsonElement("showSpecialsId")]
        public string ShowSpecialsId { get; set; }

        /// <summary>
        /// Repeats the velvizaBrandId field that Brand and ExhibitorInfo also carry.
        /// </summary>
        [BsonElement("velvizaBrandId")]
        public int VelvizaBrandId { get; set; }

        [BsonElement("lineName")]
        public string LineName { get; set; }

        [BsonElement("description")]
        public string Description { get; set; }
    }
}
