/*
 * Stores a buyer's text note on an exhibitor for a market. The constructor stamps LastModified
 * with the current local time. LastModified is not cut to milliseconds, so its sub-millisecond
 * ticks are lost after a BSON round trip. ExhibitorId is a raw ObjectId and stays empty unless
 * assigned.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ShowroomNote
    {
        public ShowroomNote()
        {
            LastModified = DateTimeOffset.Now;
        }

        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfNull]
        public string? Id { get; set; }

        [BsonElement("_partition")]
        public string? AppUserId { get; set; }

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        [BsonElement("message")]
        public string Message { get; set; } = string.Empty;

        [BsonElement("lastModified")]
        [BsonRepresentation(MongoDB.Bson.BsonType.DateTime)]
        public System.DateTimeOffset LastModified { get; set; }

        [BsonElement("_exhibitor_id")]
        public ObjectId ExhibitorId { get; set; }
    }
}
