/*
 * Maps market documents with their display strings, date ranges, ordered information entries and
 * an embedded concurrent market. Market is the only class in these files marked
 * BsonIgnoreExtraElements. Its documents may therefore carry fields the class does not declare,
 * while the other classes fail to read an unmapped element. Most strings default to empty and most
 * collections to empty lists, so a market read from a sparse document seldom holds nulls.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    /// <summary>
    /// Unknown elements in stored market documents are skipped when reading rather than raising an
    /// error.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Market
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
        public string ChannelName { get; set; } = "";

        [BsonElement("channelShortName")]
        public string ChannelShortName { get; set; } = "";

        [BsonElement("siteCode")]
        public string SiteCode { get; set; } = "";

        [BsonElement("name")]
        public string Name { get; set; } = "";

        /// <summary>
        /// The stored name differs in casing from the property, and element names match exactly.
        /// The default of true means a document without this element reads as
        /// IsSelvelixRegistration true.
        /// </summary>
        [BsonElement("isSELVELIXRegistration")]
        public bool IsSelvelixRegistration { get; set; } = true;

        [BsonElement("season")]
        public string Season { get; set; } = "";

        [BsonElement("eventCode")]
        public string EventCode { get; set; } = "";

        [BsonElement("categories")]
        public IEnumerable<string> Categories { get; set; } = new List<string>();

        /// <summary>
        /// By default the driver stores DateTime values as BSON dates in UTC, to the millisecond,
        /// and reads them back with Kind set to Utc; the same holds for the other five dates below.
        /// </summary>
        [BsonElement("fromDate")]
        public DateTime FromDate { get; set; }

        [BsonElement("toDate")]
        public DateTime ToDate { get; set; }

        [BsonElement("cycleFromDate")]
        public DateTime CycleFromDate { get; set; }

        [BsonElement("cycleToDate")]
        public DateTime CycleToDate { get; set; }

        [BsonElement("enrollmentStartDate")]
        public DateTime EnrollmentStartDate { get; set; }

        [BsonElement("enrollmentEndDate")]
        public DateTime EnrollmentEndDate { get; set; }

        [BsonElement("registrationLink")]
        public string RegistrationLink { get; set; } = "";

        [BsonElement("registeredBackgroundImageUrl")]
        public string RegisteredBackgroundImageUrl { get; set; } = "";

        [BsonElement("unRegisteredBackgroundImageUrl")]
        public string UnRegisteredBackgroundImageUrl { get; set; } = "";

        [BsonElement("channelImageUrl")]
        public string ChannelImageUrl { get; set; } = "";

        /// <summary>
        /// Each entry has a SortOrder, but nothing here sorts the list, so it keeps the order in
        /// which it was stored.
        /// </summary>
        [BsonElement("marketInformation")]
        public IEnumerable<MarketInformation> MarketInformation { get; set; } = new List<MarketInformation>();

        /// <summary>
        /// Created eagerly with an empty season, empty categories and a new period, so those nested
        /// fields can be read on a new Market without null checks.
        /// </summary>
        [BsonElement("concurrentMarket")]
        public ConcurrentMarket ConcurrentMarket { get; set; } = new ConcurrentMarket();
    }

    public class MarketInformation
    {
        [BsonElement("sortOrder")]
        public int SortOrder { get; set; }

        [BsonElement("text")]
        public string Text { get; set; } = "";

        [BsonElement("textUrl")]
        public string TextUrl { get; set; } = "";
    }

    public class ConcurrentMarket
    {
        /// <summary>
        /// The only string here without an empty default, so it reads as null when absent.
        /// </summary>
        [BsonElement("name")]
        public string Name { get; set; }

        [BsonElement("season")]
        public string Season { get; set; } = "";

        [BsonElement("categories")]
        public IEnumerable<string> Categories { get; set; } = new List<string>();

        [BsonElement("period")]
        public ConcurrentMarketPeriod Period { get; set; } = new ConcurrentMarketPeriod();
    }
}
