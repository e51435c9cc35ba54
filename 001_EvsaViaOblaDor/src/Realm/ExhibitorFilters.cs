using Newtonsoft.Json.Serialization;
using Realms;
using Realms.Weaving;


namespace EvsaVia.OblaDor.Realm
{
    public partial class ExhibitorFilters : IRealmObject
    {
        /// <summary>
        /// The MapTo names are the field names in the synced document store, so renaming them
        /// breaks sync even though the C# property names can change freely.
        /// </summary>
        [MapTo("_id")]
        [PrimaryKey]
        public MongoDB.Bson.ObjectId Id { get; set; }

        /// <summary>
        /// Market this set of filter categories applies to.
        /// </summary>
        [MapTo("marketId")]
        public int MarketId { get; set; }

        [MapTo("specialProductServiceOfferings")]
        public FilterInfo SpecialProductServiceOfferings { get; set; }


        [MapTo("exhibitorBuyingPreferences")]
        public FilterInfo ExhibitorBuyingPreferences { get; set; }


        [MapTo("pricePoints")]
        public FilterInfo PricePoints { get; set; }

        [MapTo("styles")]
        public FilterInfo Styles { get; set; }
    }

}
