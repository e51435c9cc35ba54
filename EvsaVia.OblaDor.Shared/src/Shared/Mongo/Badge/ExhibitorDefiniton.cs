/*
 * Maps the exhibitor subdocument of badge scan data, which has a nested contact and account. Only
 * the outer class ignores extra elements, so an unknown key inside the contact or account still
 * makes deserialization throw.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    [BsonIgnoreExtraElements]
    public class ExhibitorDefiniton
    {
        [BsonElement("contact")]
        public ExhibitorContact? Contact { get; set; }
        [BsonElement("account")]
        public ExhibitorAccount? Account { get; set; }
    }

    public class ExhibitorAccount
    {
        [BsonElement("accountDBAName")]
        public string? AccountDbaName { get; set; }
        [BsonElement("alternateAccountId")]
        public string? AlternateAccountId { get; set; }
        /// <summary>
        /// The attribute string is the exact stored key and is matched case-sensitively.
        /// </summary>
        [BsonElement("exhbibitorCoreBrandId")]
        public string? ExhbibitorCoreBrandId { get; set; }
    }

    public class ExhibitorContact
    {
        [BsonElement("firstName")]
        public string? FirstName { get; set; }
        [BsonElement("lastName")]
        public string? LastName { get; set; }
        [BsonElement("contactAlternativeId")]
        public string? ContactAlternativeId { get; set; }
    }
}
