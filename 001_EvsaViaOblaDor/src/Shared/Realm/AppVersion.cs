using MongoDB.Bson;
using PropertyChanged;
using Realms;

namespace EvsaVia.OblaDor.Shared.Realm
{
    public partial class AppVersion : IRealmObject
    {
        [PrimaryKey]
        [MapTo("_id")]
        [DoNotNotify]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Required keeps the partition non-null in the Realm schema.
        /// </summary>
        [MapTo("_partition")]
        [Required]
        [DoNotNotify]
        public string Partition { get; set; }

        /// <summary>
        /// MapTo names are the stored field names; channel versions may be null.
        /// </summary>
        [MapTo("appstore")]
        [DoNotNotify]
        public string AppStore { get; set; }

        [MapTo("testflight")]
        [DoNotNotify]
        public string TestFlight { get; set; }

        [MapTo("android")]
        [DoNotNotify]
        public string Android { get; set; }
    }
}
