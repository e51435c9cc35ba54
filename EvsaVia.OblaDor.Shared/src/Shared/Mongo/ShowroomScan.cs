/*
 * Records a buyer's scan at a showroom, tied to a brand, a market and optionally a showroom visit.
 * Timestamp is cut to whole milliseconds on each set to match BSON date precision.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ShowroomScan
    {
        private System.DateTimeOffset _timestamp;

        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfDefault]
        public string? Id { get; set; }

        [BsonElement("_partition")]
        public string BuyerId { get; set; } = string.Empty;

        /// <summary>
        /// When set, this must parse as a 24-digit hex ObjectId; a null value is written as BSON
        /// null.
        /// </summary>
        [BsonElement("_showroomVisit_id")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string? ShowroomVisitId { get; set; }

        [BsonElement("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get; set; } = string.Empty;

        [BsonElement("marketId")]
        public int MarketId { get; set; }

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
