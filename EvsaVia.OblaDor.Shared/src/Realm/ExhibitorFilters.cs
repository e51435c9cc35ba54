/*
 * Holds exhibitor filter settings for a market id as a Realm object: an ObjectId primary key, an
 * int market id and four FilterInfo groups, each stored under the name given by MapTo, with every
 * read and write going through Accessor.
 */
using Newtonsoft.Json.Serialization;
using Realms;
using Realms.Weaving;


namespace EvsaVia.OblaDor.Realm
{
    public partial class ExhibitorFilters : IRealmObject
    {
        /// <summary>
        /// Stored as _id and used as the primary key, so each object needs a distinct ObjectId.
        /// </summary>
        [MapTo("_id")]
        [PrimaryKey]
        public MongoDB.Bson.ObjectId Id { get => Accessor.Id; set => Accessor.Id = value; }

        [MapTo("marketId")]
        public int MarketId { get => Accessor.MarketId; set => Accessor.MarketId = value; }

        [MapTo("specialProductServiceOfferings")]
        public FilterInfo SpecialProductServiceOfferings { get => Accessor.SpecialProductServiceOfferings; set => Accessor.SpecialProductServiceOfferings = value; }


        [MapTo("exhibitorBuyingPreferences")]
        public FilterInfo ExhibitorBuyingPreferences { get => Accessor.ExhibitorBuyingPreferences; set => Accessor.ExhibitorBuyingPreferences = value; }


        [MapTo("pricePoints")]
        public FilterInfo PricePoints { get => Accessor.PricePoints; set => Accessor.PricePoints = value; }

        /// <summary>
        /// The stored name is the lowercase styles, not the property name.
        /// </summary>
        [MapTo("styles")]
        public FilterInfo Styles { get => Accessor.Styles; set => Accessor.Styles = value; }
    }

}
