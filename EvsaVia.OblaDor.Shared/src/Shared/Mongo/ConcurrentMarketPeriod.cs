/*
 * Holds a from/to date pair stored as BSON dates. Both setters cut the value to whole milliseconds
 * so it reads back unchanged.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class ConcurrentMarketPeriod
    {
        private System.DateTimeOffset _fromdate;
        private System.DateTimeOffset _todate;
        [BsonElement("fromDate")]
        [BsonRepresentation(MongoDB.Bson.BsonType.DateTime)]
        public System.DateTimeOffset FromDate
        {
            get => _fromdate;
            set
            {
                // Ticks ending in 9999 lose those 9999 ticks, which moves the value down to the
                // start of its millisecond.
                _fromdate = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
            }
        }
        [BsonElement("toDate")]
        [BsonRepresentation(MongoDB.Bson.BsonType.DateTime)]
        public System.DateTimeOffset ToDate
        {
            get => _todate;
            set
            {
                _todate = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerMillisecond));
            }
        }
    }
}
