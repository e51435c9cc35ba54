/*
 * Records one buyer activity at an exhibitor brand in a market as a MongoDB document, with the
 * activity type, the channel and an optional ObjectId reference. SharesVisitWith compares these
 * records by ExhibitorCoreBrandId and the date of Timestamp. Timestamp is cut to whole
 * milliseconds on each set so it matches its BSON date after a round trip.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ShowroomActivity
    {
        private System.DateTimeOffset _timestamp;

        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfDefault]
        public string? Id { get; set; }

        [BsonElement("_partition")]
        public string BuyerId { get; set; } = string.Empty;

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        [BsonElement("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get; set; } = string.Empty;

        [BsonElement("applicationChannel")]
        public string ApplicationChannel { get; set; } = string.Empty;

        [BsonElement("activityType")]
        public string ActivityType { get; set; } = string.Empty;

        /// <summary>
        /// When ReferenceId is set, it must be a 24-digit hex ObjectId string, or serialization
        /// throws.
        /// </summary>
        [BsonElement("referenceId")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string? ReferenceId { get; set; }

        [BsonElement("timestamp")]
        [BsonRepresentation(MongoDB.Bson.BsonType.DateTime)]
        public System.DateTimeOffset Timestamp
        {
            get => _timestamp;
            set
            {
                _timestamp = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
            }
        }
    }
}
