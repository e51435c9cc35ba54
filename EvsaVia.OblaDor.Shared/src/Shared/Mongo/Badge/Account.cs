/*
 * Maps the account subdocument of a badge-scan contact to and from BSON. Each nullable property is
 * bound to the element name in its BsonElement attribute, and a missing element leaves the
 * property null. The class has no BsonIgnoreExtraElements, so a stored account with an element
 * that is not mapped here makes deserialization throw.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    public class Account
    {
        /// <summary>
        /// The stored key keeps the upper-case DBA spelling, and renaming the property does not
        /// change that key.
        /// </summary>
        [BsonElement("accountDBAName")]
        public string? AccountDbaName { get; set; }
        [BsonElement("accountLegalName")]
        public string? AccountLegalName { get; set; }
        [BsonElement("accountAcronym")]
        public string? AccountAcronym { get; set; }
        [BsonElement("telephone1")]
        public string? Telephone1 { get; set; }
        [BsonElement("website")]
        public string? Website { get; set; }
        [BsonElement("type")]
        public string? Type { get; set; }
        /// <summary>
        /// Types is kept alongside the single Type value, and its entries may themselves be null.
        /// </summary>
        [BsonElement("types")]
        public IEnumerable<string?>? Types { get; set; }
        [BsonElement("address1Street1")]
        public string? Address1Street1 { get; set; }
        [BsonElement("address1Street2")]
        public string? Address1Street2 { get; set; }
        [BsonElement("address1Street3")]
        public string? Address1Street3 { get; set; }
        [BsonElement("address1City")]
        public string? Address1City { get; set; }
        [BsonElement("address1StateProvince")]
        public string? Address1StateProvince { get; set; }
        [BsonElement("address1ZipPostalCode")]
        public string? Address1ZipPostalCode { get; set; }
        [BsonElement("address1Country")]
        public string? Address1Country { get; set; }
        [BsonElement("region")]
        public string? Region { get; set; }
    }
}
