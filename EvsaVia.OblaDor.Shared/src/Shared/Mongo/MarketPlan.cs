/*
 * Maps market plan documents that link an exhibitor and a list of brands to a market. A plan also
 * holds notes, a sort value, a hidden flag, an optional schedule and showroom visit ids. Both
 * CreatedOn setters drop the part of the value below a millisecond. A BSON date keeps whole
 * milliseconds only, so after this a timestamp set in code equals the one read back.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class MarketPlan
    {
        private DateTimeOffset _createdOn;

        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }

        [BsonElement("_exhibitor_id"), BsonRepresentation(BsonType.ObjectId)]
        public string ExhibitorId { get; set; }

        /// <summary>
        /// BsonRepresentation on a list applies to each item, so every string in Brands must be a
        /// valid ObjectId string and is stored as an ObjectId.
        /// </summary>
        [BsonElement("_brand_ids"), BsonRepresentation(BsonType.ObjectId)]
        public List<string> Brands { get; set; } = new List<string>();

        [BsonElement("marketId")]
        public int MarketId { get; set; }

        /// <summary>
        /// Left out of the document when null instead of being written as a null element.
        /// </summary>
        [BsonElement("notes"), BsonIgnoreIfNull]
        public string Notes { get; set; }

        /// <summary>
        /// Defaults to empty, not to "Everyone" as the partition does in the other document
        /// classes.
        /// </summary>
        [BsonElement("_partition")]
        public string Partition { get; set; } = string.Empty;

        [BsonElement("customSort")]
        public int CustomSort { get; set; }

        [BsonElement("isHidden")]
        public bool IsHidden { get; set; }

        /// <summary>
        /// Stored as a BSON date, which keeps the UTC instant to the millisecond but not the
        /// offset.
        /// </summary>
        [BsonElement("createdOn"), BsonRepresentation(BsonType.DateTime)]
        public DateTimeOffset CreatedOn
        {
            get
            {
                return _createdOn;
            }
            set
            {
                // Subtracts the remainder of Ticks over TicksPerMillisecond (10000). For example,
                // Ticks ending in ...12345 leave a remainder of 2345 and become ...10000, the
                // whole millisecond below. A value already on a millisecond boundary has a
                // remainder of 0 and stays unchanged.
                _createdOn = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
            }
        }

        /// <summary>
        /// Has no initializer, so it stays null unless a schedule is set or stored.
        /// </summary>
        [BsonElement("schedule")]
        public MarketPlanSchedule Schedule { get; set; }

        /// <summary>
        /// As with Brands, each id in the list must be a valid ObjectId string.
        /// </summary>
        [BsonElement("showroomVisits"), BsonRepresentation(BsonType.ObjectId)]
        public List<string> ShowroomVisits { get; set; } = new List<string>();
    }

    public class MarketPlanSchedule
    {
        private DateTimeOffset _createdOn;

        /// <summary>
        /// Assigned as given, without the millisecond truncation that CreatedOn applies.
        /// </summary>
        [BsonElement("dateTime"), BsonRepresentation(BsonType.DateTime)]
        public DateTimeOffset DateTime { get; set; }

        [BsonElement("createdOn"), BsonRepresentation(BsonType.DateTime)]
        public DateTimeOffset CreatedOn
        {
            get
            {
                return _createdOn;
            }
            set
            {
                // Same truncation to whole milliseconds as MarketPlan.CreatedOn, for the same
                // round-trip reason.
                _createdOn = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
            }
        }
    }
}
