/*
 * Maps a MongoDB document of three version strings (appstore, testflight, android) to a class; Id
 * is a string stored as an ObjectId and omitted when null, and _partition defaults to "Everyone".
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo {
    public class AppVersion {
        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }
        [BsonElement("appstore")]
        public string AppStore { get; set; }
        [BsonElement("testflight")]
        public string TestFlight { get; set; }
        [BsonElement("android")]
        public string Android { get; set; }
        [BsonElement("_partition")]
        public string Partition { get; set; } = "Everyone";
    }
}
