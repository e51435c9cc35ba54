/*
 * Holds the nested data of a badge scan: the manufacturer, the scanned contact, the assigned and
 * scanning sales reps, and the exhibitor. Exhibitor is written to BSON under "exhibitor", but
 * JsonIgnore leaves it out of Newtonsoft JSON output.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    public class BadgeScanData
    {
        [BsonElement("manufacturerId")]
        public int ManufacturerId { get; set; }
        [BsonElement("contact")]
        public Contact? Contact { get; set; }
        [BsonElement("assignedSalesReps")]
        public IEnumerable<SalesRep>? AssignedSalesReps { get; set; }
        [BsonElement("scannedBySalesRep")]
        public SalesRep? ScannedBySalesRep { get; set; }
        [BsonElement("exhibitor")]
        [JsonIgnore]
        public ExhibitorDefiniton? Exhibitor { get; set; }
    }
}
