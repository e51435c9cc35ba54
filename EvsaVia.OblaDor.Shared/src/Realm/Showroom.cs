/*
 * Defines Showroom, a Realm embedded object with four nullable string fields, whose public
 * properties all read and write through a swappable accessor. Until the object is managed, a
 * lazily created unmanaged accessor holds the values in fields. When Realm calls
 * SetManagedAccessor, a managed accessor replaces it, the earlier values are copied across, and
 * any existing change subscription is renewed on the new accessor. The static constructor builds
 * the schema and registers the BSON serializer once for the type, before any instance is used.
 * Equality, hashing and ToString defer to whichever accessor is current.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using PropertyChanged;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Realm
{
    [Generated]
    [Woven(typeof(ShowroomObjectHelper))]
    [Preserve(AllMembers = true)]
    public partial class Showroom : IEmbeddedObject, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built in the static constructor. The unmanaged accessor returns it as its ObjectSchema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// MapTo sets the stored field name buildingId, which the schema, both accessors and the
        /// serializer also use, so a rename has to change all of them together.
        /// </summary>
        [MapTo("buildingId")]
        [DoNotNotify]
        public string BuildingId
        {
            get { return Accessor.BuildingId; }
            set { Accessor.BuildingId = value; }
        }

        [MapTo("floor")]
        [DoNotNotify]
        public string Floor
        {
            get { return Accessor.Floor; }
            set { Accessor.Floor = value; }
        }

        [MapTo("floorMapId")]
        [DoNotNotify]
        public string FloorMapId
        {
            get { return Accessor.FloorMapId; }
            set { Accessor.FloorMapId = value; }
        }

        [MapTo("roomId")]
        [DoNotNotify]
        public string RoomId
        {
            get { return Accessor.RoomId; }
            set { Accessor.RoomId = value; }
        }

        [Preserve]
        static Showroom()
        {
            // EmbeddedObject means a Showroom is stored inside a parent object rather than
            // standing alone, which matches the helper reporting no primary key.
            var schemaBuilder = new ObjectSchema.Builder("Showroom", ObjectSchema.ObjectType.EmbeddedObject);
            
            // Each field is a nullable, unindexed, non-key string; the first argument is the
            // stored name and managedName ties it to the C# property.
            schemaBuilder.Add(Realms.Schema.Property.Primitive("buildingId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "BuildingId"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("floor", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Floor"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("floorMapId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "FloorMapId"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("roomId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "RoomId"));
            RealmSchema = schemaBuilder.Build();
            // Registering here makes the serializer available as soon as the type is first
            // touched, with no separate setup call.
            RealmObjectSerializer.Register(new ShowroomSerializer());
        }
        
        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        private IShowroomAccessor _accessor;
        /// <summary>
        /// Created on first access, so a new Showroom reads null for every field and keeps values
        /// in memory until Realm supplies a managed accessor.
        /// </summary>
        private IShowroomAccessor Accessor => _accessor ?? (_accessor = new ShowroomUnmanagedAccessor(typeof(Showroom)));

        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        [IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;

        [IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        [IgnoreDataMember, XmlIgnore]
        public IRealmObjectBase Parent => Accessor.GetParent();

        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            // The cast requires the managed accessor to implement IShowroomAccessor, which
            // ShowroomManagedAccessor does.
            var newAccessor = (IShowroomAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Nothing is copied when there is no helper or no earlier accessor. Otherwise all four
            // values move to the new accessor, so Floor = "2" set on an unmanaged Showroom is
            // still "2" after it becomes managed.
            if (helper != null && oldAccessor != null)
            {
                // Propagate the values just in case the user has set any before calling Add()
                newAccessor.BuildingId = oldAccessor.BuildingId;
                newAccessor.Floor = oldAccessor.Floor;
                newAccessor.FloorMapId = oldAccessor.FloorMapId;
                newAccessor.RoomId = oldAccessor.RoomId;
            }

            // Listeners attached before the switch were subscribed on the old accessor, so
            // subscribing again binds them to the new one.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler subscribes the accessor, and only removing the last one
                // unsubscribes it, so the accessor holds at most one subscription however many
                // handlers are attached.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }
        
        /// <summary>
        /// Passed to the accessor as its notification callback. CallerMemberName fills the name
        /// only when the caller gives none.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            Accessor.UnsubscribeFromNotifications();
        }

        public static explicit operator Showroom(RealmValue val)
        {
            // A Null RealmValue becomes a null Showroom. Any other type goes through
            // AsRealmObject.
            return val.Type == RealmValueType.Null ? null : val.AsRealmObject<Showroom>();
        }

        public static implicit operator RealmValue(Showroom val)
        {
            // Mirrors the explicit operator: null maps to RealmValue.Null rather than an object
            // value.
            return val == null ? RealmValue.Null : RealmValue.Object(val);
        }

        public static implicit operator QueryArgument(Showroom val) => (RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        #region Equality

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An InvalidObject equals this instance only when this instance's accessor reports it
            // as no longer valid.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            if (!(obj is IRealmObjectBase iro))
            {
                return false;
            }

            // Two distinct instances are equal only when their accessors compare equal.
            return Accessor.Equals(iro.Accessor);
        }

        public override int GetHashCode()
        {
            // Unmanaged objects hash by reference and managed ones take the accessor's hash, so an
            // instance's hash can change once it becomes managed.
            if (!IsManaged)
            {
                return base.GetHashCode();
            }

            return Accessor.GetHashCode();
        }

        #endregion

        public override string ToString() => Accessor.ToString();
   }
}
