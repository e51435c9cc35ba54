/*
 * Building is an embedded Realm object holding a list of floors plus four nullable values: a
 * location id, a name, an address and a way-finding flag. Every public property forwards to an
 * accessor held in _accessor. A new instance lazily gets an unmanaged accessor that keeps values
 * in plain fields. SetManagedAccessor later swaps in a managed accessor and copies the old values
 * across. The static constructor builds the schema and registers a BSON serializer, and
 * PropertyChanged handlers are forwarded to whichever accessor is current, subscribing again after
 * each swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Linq.Expressions;
using Realms;
using Realms.Schema;
using Realms.Native;
using Realms.Exceptions;
using Realms.Dynamic;
using Realms.Weaving;
using RealmObject = Realms.RealmObject;
using SystemDateTimeOffset = System.DateTimeOffset;
using Realms.Helpers;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using PropertyChanged;
using Realms.Sync;
using EvsaVia.OblaDor.Shared.Realm.Location;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms.Serialization;
namespace EvsaVia.OblaDor.Shared.Realm.Location
{
    /// <summary>
    /// Declared as an embedded object, so it has no primary key and is reached through a parent,
    /// which the Parent property exposes.
    /// </summary>
    [Realms.Generated]
    [Realms.Woven(typeof(BuildingObjectHelper))]
    [Preserve(AllMembers = true)]
    public class Building : IEmbeddedObject, INotifyPropertyChanged, IReflectableType, ISettableManagedAccessor
    {
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class BuildingObjectHelper : IRealmObjectHelper
        {
            /// <summary>
            /// Always throws; values are carried into the managed accessor by SetManagedAccessor in
            /// this class instead.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");
            public ManagedAccessor CreateAccessor() => new BuildingManagedAccessor();
            public IRealmObjectBase CreateInstance() => new Building();
            /// <summary>
            /// No schema property is marked as a primary key, so this always reports none and
            /// yields RealmValue.Null.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }
        
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class BuildingManagedAccessor : Realms.ManagedAccessor, IBuildingAccessor
        {
            /// <summary>
            /// The list is fetched on the first read and cached, so repeated reads of Floors on one
            /// accessor return the same list object.
            /// </summary>
            IList<Floor> _floors;
            public IList<Floor> Floors
            {
                get
                {
                    if (_floors == null)
                    {
                        _floors = GetListValue<Floor>("floors");
                    }
                    return _floors;
                }
            }
            public string MeridianLocationId
            {
                get => (string)GetValue("meridianLocationId");
                set => SetValue("meridianLocationId", value);
            }
            public string Name
            {
                get => (string)GetValue("name");
                set => SetValue("name", value);
            }
            public string Address
            {
                get => (string)GetValue("address");
                set => SetValue("address", value);
            }
            /// <summary>
            /// Nullable to match isNullable: true in the schema, so an unset flag stays null rather
            /// than false.
            /// </summary>
            public bool? HasWayFinding
            {
                get => (bool?)GetValue("hasWayFinding");
                set => SetValue("hasWayFinding", value);
            }
        }
        
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        class BuildingUnmanagedAccessor : Realms.UnmanagedAccessor, IBuildingAccessor
        {
            /// <summary>
            /// Points at the static schema built in Building's static constructor.
            /// </summary>
            public override Realms.Schema.ObjectSchema ObjectSchema => RealmSchema;
            string _meridianLocationId;
            public string MeridianLocationId
            {
                get => _meridianLocationId;
                set
                {
                    _meridianLocationId = value;
                    // The event carries the C# property name, not the stored name
                    // "meridianLocationId".
                    RaisePropertyChanged("MeridianLocationId");
                }
            }
            string _name;
            public string Name
            {
                get => _name;
                set
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
            string _address;
            public string Address
            {
                get => _address;
                set
                {
                    _address = value;
                    RaisePropertyChanged("Address");
                }
            }
            bool? _hasWayFinding;
            public bool? HasWayFinding
            {
                get => _hasWayFinding;
                set
                {
                    _hasWayFinding = value;
                    RaisePropertyChanged("HasWayFinding");
                }
            }
            public BuildingUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }
            
            /// <summary>
            /// A plain list created with the accessor; it is reachable only through GetListValue,
            /// not GetValue.
            /// </summary>
            public IList<Floor> Floors { get; } = new List<Floor>();
            
            /// <summary>
            /// Keys are stored names, not C# names: GetValue("name") returns _name, while
            /// GetValue("Name") or GetValue("floors") throws MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "meridianLocationId" => _meridianLocationId,
                    "name" => _name,
                    "address" => _address,
                    "hasWayFinding" => _hasWayFinding,
                    _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
                };
            }
            /// <summary>
            /// Assigns through the properties rather than the fields, so each dynamic set also
            /// raises PropertyChanged.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "meridianLocationId":
                        MeridianLocationId = (string)val;
                        return;
                    case "name":
                        Name = (string)val;
                        return;
                    case "address":
                        Address = (string)val;
                        return;
                    case "hasWayFinding":
                        HasWayFinding = (bool?)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }
            /// <summary>
            /// Always throws, because no property of this type is a primary key.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }
            /// <summary>
            /// The cast succeeds only when T is Floor; asking for "floors" with any other element
            /// type throws InvalidCastException.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName)
            {
                return propertyName switch
                {
                    "floors" => (IList<T>)Floors,
                    _ => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName),
                };
            }
            /// <summary>
            /// The schema has no set properties, so any name throws; the same holds for
            /// dictionaries below.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }
            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }
        
        /// <summary>
        /// Defines the schema for the Building class.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema = null;
        
        /// <summary>
        /// No setter: callers change floors by editing the list the accessor returns.
        /// </summary>
        [MapTo("floors")]
        public IList<Floor> Floors => Accessor.Floors;
        
        /// <summary>
        /// DoNotNotify stops the PropertyChanged weaver from adding its own event raising here;
        /// change events come from the accessor instead.
        /// </summary>
        [MapTo("meridianLocationId")]
        [DoNotNotify]
        public string MeridianLocationId
        {
            get => Accessor.MeridianLocationId;
            set => Accessor.MeridianLocationId = value;
        }
        
        [MapTo("name")]
        [DoNotNotify]
        public string Name
        {
            get => Accessor.Name;
            set => Accessor.Name = value;
        }
        
        [MapTo("address")]
        [DoNotNotify]
        public string Address
        {
            get => Accessor.Address;
            set => Accessor.Address = value;
        }
        
        [MapTo("hasWayFinding")]
        [DoNotNotify]
        public bool? HasWayFinding
        {
            get => Accessor.HasWayFinding;
            set => Accessor.HasWayFinding = value;
        }
        
        [Preserve]
        static Building()
        {
            // The schema name "Building", the stored property names, the types and the nullability
            // here must agree with both accessors and the serializer.
            var objectSchema = new Realms.Schema.ObjectSchema.Builder("Building", ObjectSchema.ObjectType.EmbeddedObject);
            // Declares floors as a list of objects of the schema type "Floor", with "Floors" as
            // the managed name.
            objectSchema.Add(Realms.Schema.Property.ObjectList("floors", "Floor", "Floors"));
            objectSchema.Add(Realms.Schema.Property.Primitive("meridianLocationId", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "MeridianLocationId"));
            objectSchema.Add(Realms.Schema.Property.Primitive("name", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "Name"));
            objectSchema.Add(Realms.Schema.Property.Primitive("address", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "Address"));
            objectSchema.Add(Realms.Schema.Property.Primitive("hasWayFinding", Realms.RealmValueType.Bool, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "HasWayFinding"));
            RealmSchema = objectSchema.Build();
            // Registration sits in the static constructor, so it runs once, when the type is first
            // used.
            Realms.Serialization.RealmObjectSerializer.Register(new BuildingSerializer());
        }
        
        Realms.IRealmAccessor IRealmObjectBase.Accessor => Accessor;
        private IBuildingAccessor _accessor;
        /// <summary>
        /// Created on first use, so new Building() starts unmanaged with an empty floor list and
        /// null values until SetManagedAccessor replaces _accessor.
        /// </summary>
        private IBuildingAccessor Accessor => _accessor ?? (_accessor = new BuildingUnmanagedAccessor(typeof(Building)));
        
        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;
        
        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;
        
        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;
        
        [IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;
        
        [IgnoreDataMember, XmlIgnore]
        public Realms.Schema.ObjectSchema ObjectSchema => Accessor.ObjectSchema;
        
        [IgnoreDataMember, XmlIgnore]
        public Realms.DynamicObjectApi DynamicApi => Accessor.DynamicApi;
        
        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;
        
        [IgnoreDataMember, XmlIgnore]
        public Realms.IRealmObjectBase Parent => Accessor.GetParent();
        
        /// <summary>
        /// The new accessor is installed before copying, so the property reads below go to
        /// oldAccessor explicitly rather than through Building's own properties.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(Realms.IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IBuildingAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // With no helper, or with no earlier accessor because the object was never touched,
            // nothing is copied.
            if (helper != null && oldAccessor != null)
            {
                if (!skipDefaults)
                {
                    // Clearing first when skipDefaults is false leaves the new list holding only
                    // what PopulateCollection copies from the old one.
                    newAccessor.Floors.Clear();
                }
                oldAccessor.Floors.PopulateCollection(newAccessor.Floors, update, skipDefaults);
                // The three strings are copied even when null, so a null name overwrites whatever
                // the managed object held.
                newAccessor.MeridianLocationId = oldAccessor.MeridianLocationId;
                newAccessor.Name = oldAccessor.Name;
                newAccessor.Address = oldAccessor.Address;
                // With skipDefaults true and an old value of null, the new accessor keeps its
                // current flag; any non-null old value is always copied.
                if (!skipDefaults || oldAccessor.HasWayFinding.HasValue)
                {
                    newAccessor.HasWayFinding = oldAccessor.HasWayFinding;
                }
            }

            // Handlers attached while the object was unmanaged were subscribed on the old
            // accessor, so they are subscribed again on the new one to keep receiving events.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }
        
        private event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Only the first handler subscribes to the accessor and only removing the last one
        /// unsubscribes: adding two handlers makes one subscription, which stays after one is
        /// removed and ends when both are gone.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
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
        /// Passed to the accessor as the callback, so accessor-side changes reach this object's
        /// handlers with this object as the sender.
        /// </summary>
        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);
        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();
        
        /// <summary>
        /// A Null RealmValue converts to a null Building, and a null Building converts back to
        /// RealmValue.Null; QueryArgument reuses the RealmValue conversion.
        /// </summary>
        public static explicit operator Building(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<Building>();
        public static implicit operator RealmValue(Building val) => val == null ? RealmValue.Null : RealmValue.Object(val);
        public static implicit operator QueryArgument(Building val) => (RealmValue)val;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="Realms.RealmObject"/>.
        /// </summary>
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
            // A Building is equal to an InvalidObject only when the Building itself is no longer
            // valid.
            if (obj is Realms.InvalidObject)
            {
                return !IsValid;
            }
            if (!(obj is Realms.IRealmObjectBase other))
            {
                return false;
            }
            // Two distinct wrapper objects can be equal when their accessors compare equal.
            return Accessor.Equals(other.Accessor);
        }

        /// <summary>
        /// Returns a hash code for the current <see cref="Realms.RealmObject"/>.
        /// </summary>
        public override int GetHashCode()
        {
            // Unmanaged objects use the reference hash and managed ones the accessor's, so the
            // hash code can change when an object becomes managed.
            if (!IsManaged)
            {
                return base.GetHashCode();
            }
            return Accessor.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="Realms.RealmObject"/>.
        /// </summary>
        public override string ToString()
        {
            return Accessor.ToString();
        }
    
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class BuildingSerializer : RealmObjectSerializerBase<Building>
        {
            public override string SchemaName => "Building";
            
            protected override void SerializeValue(MongoDB.Bson.Serialization.BsonSerializationContext context, MongoDB.Bson.Serialization.BsonSerializationArgs args, Building value)
            {
                // Floors are written as a list, and the other four values follow in schema order.
                context.Writer.WriteStartDocument();
                WriteList(context, args, "floors", value.Floors);
                WriteValue(context, args, "meridianLocationId", value.MeridianLocationId);
                WriteValue(context, args, "name", value.Name);
                WriteValue(context, args, "address", value.Address);
                WriteValue(context, args, "hasWayFinding", value.HasWayFinding);
                context.Writer.WriteEndDocument();
            }
            
            protected override Building CreateInstance() => new Building();
            
            /// <summary>
            /// Unknown field names are skipped, so extra fields in the input are ignored; "floors"
            /// is handed to ReadArray, and ReadArrayElement below adds each element.
            /// </summary>
            protected override void ReadValue(Building instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "meridianLocationId":
                        instance.MeridianLocationId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        return;
                    case "name":
                        instance.Name = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        return;
                    case "address":
                        instance.Address = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        return;
                    case "hasWayFinding":
                        instance.HasWayFinding = BsonSerializer.LookupSerializer<bool?>().Deserialize(context);
                        return;
                    case "floors":
                        ReadArray(instance, name, context);
                        return;
                    default:
                        context.Reader.SkipValue();
                        return;
                }
            }
            
            /// <summary>
            /// Only "floors" is handled; elements under any other name are dropped without error.
            /// </summary>
            protected override void ReadArrayElement(Building instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "floors":
                        instance.Floors.Add(BsonSerializer.LookupSerializer<Floor>().Deserialize(context));
                        return;
                }
            }
            
            /// <summary>
            /// Building has no dictionary or embedded document fields, so there is nothing to read
            /// here.
            /// </summary>
            protected override void ReadDocumentField(Building instance, string name, string fieldName, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        internal interface IBuildingAccessor : Realms.IRealmAccessor
        {
            IList<Floor> Floors { get; }
            string MeridianLocationId
            {
                get;
                set;
            }
            string Name
            {
                get;
                set;
            }
            string Address
            {
                get;
                set;
            }
            bool? HasWayFinding
            {
                get;
                set;
            }
        }
    }
}
