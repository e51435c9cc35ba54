/*
 * Describes a photo taken during a showroom visit, stored as a MongoDB document keyed by app user.
 * It records the visit, brand, market, notes and the locations of the image. Timestamp is cut to
 * whole milliseconds on each set, while ModifiedOn is optional and stored as given.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ShowroomPhoto
    {
        private System.DateTimeOffset _timestamp;

        /// <summary>
        /// A null Id is left out of the written document.
        /// </summary>
        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        [BsonIgnoreIfNull]
        public string? Id { get; set; }

        [BsonElement("_showroomVisit_id")]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string? ShowroomVisitId { get; set; }

        [BsonElement("_partition")]
        public string? AppUserId { get; set; }

        [BsonElement("deviceId")]
        public string? DeviceId { get; set; }

        [BsonElement("exhibitorCoreBrandId")]
        public string? ExhibitorCoreBrandId { get; set; }

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        [BsonElement("photoUri")]
        public string? PhotoUri { get; set; }

        [BsonElement("photoBlobUrl")]
        public string? PhotoBlobUrl { get; set; }

        /// <summary>
        /// Defaults to an empty array rather than null, so it is written as empty BSON binary when
        /// no image bytes are held.
        /// </summary>
        [BsonElement("ephemeralPhotoData")]
        public byte[] EphemeralPhotoData { get; set; } = new byte[0];

        [BsonElement("notes")]
        public string? Notes { get; set; }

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

        [BsonElement("modifiedOn")]
        [BsonRepresentation(MongoDB.Bson.BsonType.DateTime)]
        public System.DateTimeOffset? ModifiedOn { get; set; }
    }
}
