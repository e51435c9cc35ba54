/*
 * Maps a sales rep subdocument, used for both assigned and scanning reps in BadgeScanData. Unknown
 * elements are skipped, and a missing salesRepId leaves SalesRepId at 0.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    [BsonIgnoreExtraElements]
    public class SalesRep
    {
        [BsonElement("salesRepId")]
        public int SalesRepId { get; set; }
        [BsonElement("repNumber")]
        public string? RepNumber { get; set; }
        [BsonElement("firstName")]
        public string? FirstName { get; set; }
        [BsonElement("lastName")]
        public string? LastName { get; set; }
        /// <summary>
        /// FullName is read as stored and is not built from FirstName and LastName.
        /// </summary>
        [BsonElement("fullName")]
        public string? FullName { get; set; }
        [BsonElement("email")]
        public string? Email { get; set; }
    }
}
