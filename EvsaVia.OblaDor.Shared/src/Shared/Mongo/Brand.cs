/*
 * Maps brand documents in MongoDB to C# objects through BSON attributes. Each property names its
 * stored element, and CompanyInformation, ContactInfo, Showroom and the obsolete Exhibitor are
 * stored as embedded subdocuments. The classes hold no logic beyond initial values and one
 * normalizing setter. The driver builds each object with its default constructor and then assigns
 * only the elements it finds, so an absent element keeps its initializer value, such as the
 * "Everyone" partition or an empty category list.
 */
using EvsaVia.OblaDor.Shared.Mongo.Extensions;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class Brand
    {
        /// <summary>
        /// The string is stored as an ObjectId, so a non-null value must be a valid ObjectId hex
        /// string; when Id is null the _id element is left out on write.
        /// </summary>
        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }

        [BsonElement("_partition")]
        public string Partition { get; set; } = "Everyone";

        [BsonElement("marketId")]
        public long MarketId { get; set; }

        [BsonElement("channelId")]
        public int ChannelId { get; set; }

        [BsonElement("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get; set; }

        [BsonElement("exhibitorCoreUniversalBrandId")]
        public string ExhibitorCoreUniversalBrandId { get; set; }

        [BsonElement("velvizaBrandId")]
        public int VelvizaBrandId { get; set; }

        [BsonElement("velvizaUri")]
        public string VelvizaUri { get; set; }

        [BsonElement("isVelvizaMarket")]
        public bool IsVelvizaMarket { get; set; }

        [BsonElement("name")]
        public string Name { get; set; }

        [BsonElement("logo")]
        public string Logo { get; set; }

        /// <summary>
        /// Starts empty, so a brand whose document has no categories element yields no items
        /// instead of null; an explicit null stored in the document still reads as null.
        /// </summary>
        [BsonElement("categories")]
        public IEnumerable<string> Categories { get; set; } = Enumerable.Empty<string>();

        /// <summary>
        /// Created eagerly, so code can assign a field such as CompanyInformation.BriefDescription
        /// on a new Brand without a null check; ContactInfo works the same way.
        /// </summary>
        [BsonElement("companyInformation")]
        public CompanyInformation CompanyInformation { get; set; } = new CompanyInformation();

        [BsonElement("contactInfo")]
        public ContactInfo ContactInfo { get; set; } = new ContactInfo();

        [BsonElement("showrooms")]
        public IEnumerable<Showroom> Showrooms { get; set; } = Enumerable.Empty<Showroom>();

        /// <summary>
        /// Held as an ObjectId like Id, so a non-null value must also be a valid ObjectId string.
        /// </summary>
        [BsonElement("_exhibitor_id"), BsonRepresentation(BsonType.ObjectId)]
        public string ExhibitorId { get; set; }

        /// <summary>
        /// Embeds the obsolete Exhibitor type, whose fields repeat Brand's own velviza, name, logo
        /// and categories fields.
        /// </summary>
        [BsonElement("shownBy")]
        public Exhibitor ShownBy { get; set; }

        [BsonElement("newToMarket")]
        public bool NewToMarket { get; set; }
    }

    public class CompanyInformation
    {
        [BsonElement("briefDescription")]
        public string BriefDescription { get; set; }

        [BsonElement("companyWebsiteUrl")]
        public string CompanyWebsiteUrl { get; set; }

        [BsonElement("completeDescription")]
        public string CompleteDescription { get; set; }
    }

    public class ContactInfo
    {
        [BsonElement("city")]
        public string City { get; set; }

        [BsonElement("contactName")]
        public string ContactName { get; set; }

        [BsonElement("country")]
        public string Country { get; set; }

        [BsonElement("email")]
        public string Email { get; set; }

        [BsonElement("facebookUrl")]
        public string FacebookUrl { get; set; }

        [BsonElement("instagramUrl")]
        public string InstagramUrl { get; set; }

        [BsonElement("pinterestUrl")]
        public string PinterestUrl { get; set; }

        [BsonElement("postalCode")]
        public string PostalCode { get; set; }

        [BsonElement("secondaryEmail")]
        public string SecondaryEmail { get; set; }

        [BsonElement("snapchatUrl")]
        public string SnapchatUrl { get; set; }

        [BsonElement("stateProvince")]
        public string StateProvince { get; set; }

        [BsonElement("streetAddress1")]
        public string StreetAddress1 { get; set; }

        [BsonElement("streetAddress2")]
        public string StreetAddress2 { get; set; }

        [BsonElement("telephone")]
        public string Telephone { get; set; }

        [BsonElement("twitterUrl")]
        public string TwitterUrl { get; set; }

        [BsonElement("youtubeUrl")]
        public string YoutubeUrl { get; set; }

        /// <summary>
        /// Only the SmsNumber setter writes this field, so every stored value has first passed
        /// through StripNonNumericCharacters.
        /// </summary>
        private string smsNumber;

        [BsonElement("smsNumber")]
        public string SmsNumber
        {
            get => smsNumber;
            // The ?. operator keeps null as null and skips the extension call. The driver also
            // uses this setter when reading, so numbers loaded from the database get the same
            // treatment as numbers set in code.
            set => smsNumber = value?.StripNonNumericCharacters();
        }
    }

    /// <summary>
    /// Marked Obsolete, yet still referenced by Brand.ShownBy.
    /// </summary>
    [System.Obsolete]
    public class Exhibitor
    {
        [BsonElement("velvizaBrandId")]
        public int VelvizaBrandId { get; set; }

        [BsonElement("velvizaUri")]
        public string VelvizaUri { get; set; }

        [BsonElement("isVelvizaMarket")]
        public bool IsVelvizaMarket { get; set; }

        [BsonElement("name")]
        public string Name { get; set; }

        [BsonElement("logo")]
        public string Logo { get; set; }

        [BsonElement("categories")]
        public IEnumerable<string> Categories { get; set; } = Enumerable.Empty<string>();
    }
}
