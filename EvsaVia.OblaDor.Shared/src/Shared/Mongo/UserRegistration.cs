/*
 * Maps a user's registration record, partitioned by buyer, with badge, contact, name, event and
 * address details. Some property names differ from their stored keys: City, for example, is read
 * from "userCity". Activity is a nullable bool, so a missing element stays null rather than false,
 * and a missing badgeId leaves BadgeId at 0. No BsonIgnoreExtraElements is set, so unmapped keys
 * make reading throw.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class UserRegistration
    {
        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfNull]
        public string? Id { get; set; }

        [BsonElement("_partition")]
        public string? BuyerId { get; set; }
        [BsonElement("accountName")]
        public string? AccountName { get; set; }
        [BsonElement("badgeId")]
        public int BadgeId { get; set; }
        [BsonElement("contactAltId")]
        public string? ContactAltId { get; set; }
        [BsonElement("firstName")]
        public string? FirstName { get; set; }
        [BsonElement("lastName")]
        public string? LastName { get; set; }
        [BsonElement("eventCode")]
        public string? EventCode { get; set; }
        [BsonElement("userCity")]
        public string? City { get; set; }
        [BsonElement("stateProvince")]
        public string? StateProvince { get; set; }
        [BsonElement("postalCode")]
        public string? PostalCode { get; set; }
        [BsonElement("activity")]
        public bool? Activity { get; set; }
    }
}
