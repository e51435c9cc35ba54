/*
 * Stores one string key/value pair as a Realm object, each property going through the Realm
 * accessor under the field name given in MapTo.
 */
using MongoDB.Bson;
using PropertyChanged;
using Realms;

namespace EvsaVia.OblaDor.Shared.Realm
{
    public partial class AppConfiguration : IRealmObject
    {
        [MapTo("_id"), PrimaryKey, DoNotNotify]
        public ObjectId Id { get => Accessor.Id; set => Accessor.Id = value; }
        /// <summary>
        /// Required makes the partition non-nullable in the schema, unlike Key and Value.
        /// </summary>
        [MapTo("_partition"), Required, DoNotNotify]
        public string Partition { get => Accessor.Partition; set => Accessor.Partition = value; }
        [MapTo("key"), DoNotNotify]
        public string Key { get => Accessor.Key; set => Accessor.Key = value; }
        [MapTo("value"), DoNotNotify]
        public string Value { get => Accessor.Value; set => Accessor.Value = value; }
    }
}
