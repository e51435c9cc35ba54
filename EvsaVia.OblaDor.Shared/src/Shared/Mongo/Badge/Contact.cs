/*
 * Maps the contact captured by a badge scan: identifiers, name, email, phones and a postal
 * address, plus nested Company and Account subdocuments. Every property is nullable, so absent
 * elements stay null. The class has no BsonIgnoreExtraElements, so an unmapped element in a stored
 * contact makes deserialization throw. Company and Account apply the same rule to their own
 * elements.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace EvsaVia.OblaDor.Shared.Mongo.Badge
{
    public class Contact
    {
        /// <summary>
        /// The stored key is "contactAlternateID", while ExhibitorContact reads
        /// "contactAlternativeId", so the two keys are not interchangeable.
        /// </summary>
        [BsonElement("contactAlternateID")]
        public string? ContactAlternateID { get; set; }
        [BsonElement("company")]
        public Company? Company { get; set; }
        [BsonElement("account")]
        public Account? Account { get; set; }
        [BsonElement("firstName")]
        public string? FirstName { get; set; }
        [BsonElement("lastName")]
        public string? LastName { get; set; }
        [BsonElement("type")]
        public string? Type { get; set; }
        [BsonElement("email")]
        public string? Email { get; set; }
        [BsonElement("emailAddress2")]
        public string? EmailAddress2 { get; set; }
        [BsonElement("businessPhone")]
        public string? BusinessPhone { get; set; }
        /// <summary>
        /// The phone extension is stored in its own element, separate from the number.
        /// </summary>
        [BsonElement("businessPhoneExt")]
        public string? BusinessPhoneExt { get; set; }
        [BsonElement("mobilePhone")]
        public string? MobilePhone { get; set; }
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
    }
}
