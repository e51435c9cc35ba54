/*
 * Models a badge scan as a MongoDB document partitioned by buyer. It links the scan to a showroom
 * visit, brand, market and badge, and holds contact and rep details in Data. The constructor sets
 * ApplicationChannel to ApplicationChannels.Cds and Data to an empty BadgeScanData. Property
 * initializers run before the constructor body, so this value replaces the empty-string
 * initializer. Timestamp is cut to whole milliseconds on every set.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    [BsonIgnoreExtraElements]
    public class BadgeScan
    {
        public BadgeScan()
        {
            ApplicationChannel = ApplicationChannels.Cds;
            Data = new BadgeScanData();
        }
        private System.DateTimeOffset _timestamp;

        /// <summary>
        /// A null Id is left out of the serialized document instead of being written as null.
        /// </summary>
        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfDefault]
        public string? Id { get; set; }

        [BsonElement("_partition")]
        public string BuyerId { get; set; } = string.Empty;

        [BsonElement("_showroomVisit_id")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string? ShowroomVisitId { get; set; }

        [BsonElement("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get; set; } = string.Empty;

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        [BsonElement("applicationChannel")]
        public string ApplicationChannel { get; set; } = string.Empty;

        [BsonElement("badgeId")]
        public int BadgeId { get; set; }

        [BsonElement("data")]
        public BadgeScanData Data { get; set; }

        [BsonElement("timestamp")]
        [BsonRepresentation(MongoDB.Bson.BsonType.DateTime)]
        public System.DateTimeOffset Timestamp
        {
            get => _timestamp;
            set
            {
                // BSON dates store whole milliseconds, so the sub-millisecond ticks are dropped.
                // For example, ticks ending in 12345 lose 2345 and end in 10000, and the value
                // reads back equal.
                _timestamp = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
            }
        }

        [BsonElement("eventcode")]
        public string? EventCode { get; set; }

        [BsonElement("deviceId")]
        public string? DeviceId { get; set; }
    }
}
