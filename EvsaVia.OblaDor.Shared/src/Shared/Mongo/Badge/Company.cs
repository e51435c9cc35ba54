/*
 * Maps a company subdocument whose only mapped element is "name".
 */
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    public class Company
    {
        [BsonElement("name")]
        public string? Name { get; set; }
    }
}
