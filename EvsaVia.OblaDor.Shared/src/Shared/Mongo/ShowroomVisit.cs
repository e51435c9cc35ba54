/*
 * Groups a buyer's activity at one exhibitor brand in a market into a visit document. BadgeScans,
 * Photos and ShowroomScans hold the ObjectId strings of the related records, each written as a
 * BSON ObjectId. The lists start empty, so they are not null unless a caller sets them to null.
 * ContactAltId and ApplicationChannel default to empty strings, and Timestamp is cut to whole
 * milliseconds on each set.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ShowroomVisit
    {
        private System.DateTimeOffset _timestamp;

        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfNull]
        public string? Id { get; set; }

        [BsonElement("_partition")]
        public string BuyerId { get; set; } = string.Empty;

        [BsonElement("exhibitorCoreBrandId")]
        public string ExhibitorCoreBrandId { get; set; } = string.Empty;

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        /// <summary>
        /// BsonRepresentation applies to each list item, so every entry must be a valid 24-digit
        /// hex ObjectId string.
        /// </summary>
        [BsonElement("badgeScans")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> BadgeScans { get; set; } = new List<string>();
        [BsonElement("photos")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> Photos { get; set; } = new List<string>();
        [BsonElement("showroomScans")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> ShowroomScans { get; set; } = new List<string>();

        [BsonElement("initialActivityType")]
        public string? InitialActivityType { get; set; }

        [BsonElement("contactAltId")]
        public string ContactAltId { get; set; } = string.Empty;

        [BsonElement("applicationChannel")]
        public string ApplicationChannel { get; set; } = string.Empty;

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
