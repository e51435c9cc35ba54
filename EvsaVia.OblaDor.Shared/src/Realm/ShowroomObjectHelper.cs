/*
 * Supplies Realm with the factory hooks for Showroom: a new ShowroomManagedAccessor for stored
 * objects and a plain Showroom for new instances. CopyToRealm always throws rather than copying
 * fields. TryGetPrimaryKeyValue always returns false with a Null value, because an embedded object
 * has no primary key.
 */
using System;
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
        private class ShowroomObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor()
            {
                return new ShowroomManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new Showroom();
            }

            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }
    }
}
