/*
 * Gives a managed Showroom its four string properties by reading and writing named fields through
 * ManagedAccessor's GetValue and SetValue, casting each returned value to string. The field names
 * must match those registered in the Showroom schema, or reads and writes will address the wrong
 * field.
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
        private class ShowroomManagedAccessor : ManagedAccessor, IShowroomAccessor
        {
            public string BuildingId
            {
                get => (string)GetValue("buildingId");
                set => SetValue("buildingId", value);
            }

            public string Floor
            {
                get => (string)GetValue("floor");
                set => SetValue("floor", value);
            }

            public string FloorMapId
            {
                get => (string)GetValue("floorMapId");
                set => SetValue("floorMapId", value);
            }

            public string RoomId
            {
                get => (string)GetValue("roomId");
                set => SetValue("roomId", value);
            }
        }
    }
}
