/*
 * Realm object holding one version string per distribution channel, keyed by an ObjectId and
 * carrying a required partition value; each property reads and writes through Accessor.
 */
using MongoDB.Bson;
using PropertyChanged;
using Realms;

namespace EvsaVia.OblaDor.Shared.Realm
{
    public partial class AppVersion : IRealmObject
    {
        /// <summary>
        /// Realm keeps primary keys unique, so each Id identifies one record, stored under the _id
        /// field.
        /// </summary>
        [PrimaryKey]
        [MapTo("_id")]
        [DoNotNotify]
        public ObjectId Id { get => Accessor.Id; set => Accessor.Id = value; }

        /// <summary>
        /// Required makes the partition non-nullable in the schema.
        /// </summary>
        [MapTo("_partition")]
        [Required]
        [DoNotNotify]
        public string Partition { get => Accessor.Partition; set => Accessor.Partition = value; }

        [MapTo("appstore")]
        [DoNotNotify]
        public string AppStore { get => Accessor.AppStore; set => Accessor.AppStore = value; }

        [MapTo("testflight")]
        [DoNotNotify]
        public string TestFlight { get => Accessor.TestFlight; set => Accessor.TestFlight = value; }

        [MapTo("android")]
        [DoNotNotify]
        public string Android { get => Accessor.Android; set => Accessor.Android = value; }
    }
}
