/*
 * Declares the four string properties that both the in-memory and the database-backed Showroom
 * accessors must expose, so Showroom can forward its properties to either one.
 */
using System.ComponentModel;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Realm
{
    public partial class Showroom
    {
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal interface IShowroomAccessor : IRealmAccessor
        {
            string BuildingId { get; set; }

            string Floor { get; set; }

            string FloorMapId { get; set; }

            string RoomId { get; set; }
        }
    }
}
