/*
 * Maps location documents. A Location for one market and channel embeds a list of Building
 * subdocuments, and each Building embeds its own Floor list. Buildings and floors both carry a
 * meridianLocationId string alongside their display fields.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class Building
    {
        [BsonElement("meridianLocationId")]
        public string MeridianLocationId { get; set; }

        [BsonElement("name")]
        public string Name { get; set; }

        [BsonElement("address")]
        public string Address { get; set; }

        /// <summary>
        /// Nullable, so a building stored without hasWayFinding reads as null, which callers can
        /// tell apart from an explicit false.
        /// </summary>
        [BsonElement("hasWayFinding")]
        public bool? HasWayFinding { get; set; }

        /// <summary>
        /// Starts empty, so a building stored without floors yields an empty sequence instead of
        /// null.
        /// </summary>
        [BsonElement("floors")]
        public IEnumerable<Floor> Floors { get; set; } = Enumerable.Empty<Floor>();
    }

    public class Floor
    {
        [BsonElement("bgColor")]
        public string BgColor { get; set; }

        [BsonElement("fontColor ")]
        public string FontColor { get; set; }

        [BsonElement("meridianLocationId")]
        public string MeridianLocationId { get; set; }

        [BsonElement("name")]
        public string Name { get; set; }

        [BsonElement("number")]
        public string Number { get; set; }
    }

    public class Location
    {
        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }

        [BsonElement("_partition")]
        public string Partition { get; set; } = "Everyone";

        [BsonElement("marketId")]
        public long MarketId { get; set; }

        [BsonElement("channelId")]
        public int ChannelId { get; set; }

        [BsonElement("channelName")]
        public string ChannelName { get; set; }

        [BsonElement("shortChannelName")]
        public string ShortChannelName { get; set; }

        /// <summary>
        /// SiteCode is the only string field here that defaults to empty; ChannelName and
        /// ShortChannelName stay null when absent.
        /// </summary>
        [BsonElement("siteCode")]
        public string SiteCode { get; set; } = "";

        [BsonElement("buildings")]
        public IEnumerable<Building> Buildings { get; set; } = Enumerable.Empty<Building>();
    }
}
