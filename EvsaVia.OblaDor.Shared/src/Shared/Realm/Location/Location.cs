/*
 * Defines a Realm-persisted Location record with an id, partition, market and channel numbers,
 * three optional strings and a list of Building objects, plus the plumbing that stores and
 * serializes it. Every public property forwards to an ILocationAccessor: an in-memory accessor is
 * created lazily while the object is standalone, and SetManagedAccessor swaps in a database-backed
 * accessor, copying the values across. The static constructor builds the schema and registers the
 * BSON serializer before any instance is used. Change notifications are wired to whichever
 * accessor is current, and they are re-subscribed when the accessor changes.
 */
using PropertyChanged;
using Realms;
using System.ComponentModel;
using System.Reflection;
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms.Weaving;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvsaVia.OblaDor.Shared.Realm.Location
{
#pragma warning disable CS8019
#pragma warning disable CS1591
#nullable enable
    /// <summary>
    /// The helper type named here supplies the factories and primary-key lookup that the Realm
    /// runtime uses for this class.
    /// </summary>
    [Realms.GeneratedAttribute]
    [Realms.WovenAttribute(typeof(LocationObjectHelper))]
    [Realms.PreserveAttribute(AllMembers = true)]
    public class Location : IRealmObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built once in the static constructor, and returned by the unmanaged accessor's
        /// ObjectSchema, so standalone objects report the same schema as stored ones.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema;
        /// <summary>
        /// Stays null until first use of Accessor or until SetManagedAccessor assigns it.
        /// </summary>
        ILocationAccessor _accessor;

        [MapTo("_id")]
        [PrimaryKey]
        [DoNotNotify]
        public ObjectId Id { get => Accessor.Id; set => Accessor.Id = value; }

        [MapTo("_partition")]
        [Required]
        [DoNotNotify]
        public string Partition { get => Accessor.Partition; set => Accessor.Partition = value; }

        [MapTo("marketId")]
        [DoNotNotify]
        public int MarketId { get => Accessor.MarketId; set => Accessor.MarketId = value; }

        [MapTo("channelId")]
        [DoNotNotify]
        public int ChannelId { get => Accessor.ChannelId; set => Accessor.ChannelId = value; }

        [MapTo("channelName")]
        [DoNotNotify]
        public string ChannelName { get => Accessor.ChannelName; set => Accessor.ChannelName = value; }

        [MapTo("shortChannelName")]
        [DoNotNotify]
        public string ShortChannelName { get => Accessor.ShortChannelName; set => Accessor.ShortChannelName = value; }

        [MapTo("siteCode")]
        [DoNotNotify]
        public string SiteCode { get => Accessor.SiteCode; set => Accessor.SiteCode = value; }

        /// <summary>
        /// Read-only reference: callers change the contents of the list, never the list itself, so
        /// the accessor can hand out either an in-memory list or a database-backed one.
        /// </summary>
        [MapTo("buildings")] public IList<Building> Buildings => Accessor.Buildings;
        /// <summary>
        /// Runs once before first use of the type, so RealmSchema and the serializer registration
        /// exist before any instance or accessor touches them.
        /// </summary>
        [Preserve]
        static Location()
        {
            // Property names given here are the stored names that match the MapTo attributes;
            // managedName links each one back to the C# property.
            var schemaBuilder = new Realms.Schema.ObjectSchema.Builder("Location", Realms.Schema.ObjectSchema.ObjectType.RealmObject);

            // Only the id is marked as primary key, which is why the accessors route its writes
            // through SetValueUnique instead of SetValue.
            schemaBuilder.Add(Realms.Schema.Property.Primitive("_id", Realms.RealmValueType.ObjectId, isPrimaryKey: true, indexType: Realms.IndexType.None, isNullable: false, managedName: "Id"));
            // Partition is non-nullable to match its Required attribute, while the channel names
            // and site code below are nullable.
            schemaBuilder.Add(Realms.Schema.Property.Primitive("_partition", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "Partition"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("marketId", Realms.RealmValueType.Int, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "MarketId"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("channelId", Realms.RealmValueType.Int, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "ChannelId"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("channelName", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "ChannelName"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("shortChannelName", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "ShortChannelName"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("siteCode", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "SiteCode"));
            // A list of links to Building objects rather than a primitive, so it has no
            // nullability or index settings.
            schemaBuilder.Add(Realms.Schema.Property.ObjectList("buildings", "Building", managedName: "Buildings"));

            RealmSchema = schemaBuilder.Build();

            // Makes this type's serializer the one used when a Location is written to or read from
            // BSON.
            Realms.Serialization.RealmObjectSerializer.Register(new LocationSerializer());
        }

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;
        /// <summary>
        /// Lazily creates a standalone accessor on first access, so a new Location keeps its values
        /// in memory until it is attached to a realm.
        /// </summary>
        ILocationAccessor Accessor => _accessor ?? (_accessor = new LocationUnmanagedAccessor(typeof(Location)));

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public Realms.Schema.ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public Realms.DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember]
        [System.Xml.Serialization.XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Called when the object becomes managed: the new accessor replaces the old one first, and
        /// then the old accessor's values are copied into it.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (ILocationAccessor)managedAccessor;
            var oldAccessor = _accessor;

            _accessor = newAccessor;
            // Values are copied only when a helper is given and an earlier accessor existed;
            // otherwise the managed accessor keeps the values it already holds.
            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults false the stored list is emptied first, so the copy below
                // replaces the list rather than appending to it.
                if (!skipDefaults)
                {
                    // Example: a stored list of three buildings plus a standalone list of two ends
                    // with two after the copy, not five.
                    newAccessor.Buildings.Clear();
                }

                // With skipDefaults true, value fields left at their default are not copied; for
                // example a MarketId of 0 keeps the stored value, while 7 overwrites it. String
                // fields are always copied.
                if (!skipDefaults || oldAccessor.Id != default(ObjectId)) { newAccessor.Id = oldAccessor.Id; }
                // Partition, ChannelName, ShortChannelName and SiteCode have no default check, so
                // even null values are written.
                newAccessor.Partition = oldAccessor.Partition;
                if (!skipDefaults || oldAccessor.MarketId != default(int)) { newAccessor.MarketId = oldAccessor.MarketId; }
                if (!skipDefaults || oldAccessor.ChannelId != default(int)) { newAccessor.ChannelId = oldAccessor.ChannelId; }
                newAccessor.ChannelName = oldAccessor.ChannelName;
                newAccessor.ShortChannelName = oldAccessor.ShortChannelName;
                newAccessor.SiteCode = oldAccessor.SiteCode;
                // Copies the standalone building list into the managed one, passing update and
                // skipDefaults through for the elements.
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.Buildings, newAccessor.Buildings, update, skipDefaults);
            }

            // Listeners attached before the swap were subscribed on the old accessor, so they are
            // subscribed again on the new one to keep receiving events.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Backing delegate for PropertyChanged; being null means no listeners, which the add and
        /// remove blocks use to subscribe and unsubscribe.
        /// </summary>
        event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Only the first listener subscribes to the accessor; later listeners just join the
            // delegate.
            add
            {
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }
                _propertyChanged += value;
            }
            // Once the last listener is removed, the accessor subscription is dropped.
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
        /// Passed to the accessor as its callback, so the accessor supplies the property name when
        /// it reports a change.
        /// </summary>
        void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") =>
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A RealmValue of type Null converts to null; any other value is read as a Location
        /// object.
        /// </summary>
        public static explicit operator Location(Realms.RealmValue val) => val.Type == Realms.RealmValueType.Null ? default : val.AsRealmObject<Location>();

        /// <summary>
        /// A null Location becomes RealmValue.Null, the reverse of the explicit conversion above.
        /// </summary>
        public static implicit operator Realms.RealmValue(Location val) => val != null ? Realms.RealmValue.Object(val) : Realms.RealmValue.Null;

        public static implicit operator Realms.QueryArgument(Location val) => (Realms.RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// Equality is decided by the accessors, so two Location instances for the same stored
        /// record can compare equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Compared with the invalid-object marker, a Location is equal only when it is no
            // longer valid.
            if (obj is Realms.InvalidObject)
            {
                return !this.IsValid;
            }

            return obj is IRealmObjectBase realmObject && Accessor.Equals(realmObject.Accessor);
        }

        /// <summary>
        /// Managed objects hash by their accessor, in step with Equals; standalone objects fall
        /// back to reference identity.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        /// <summary>
        /// Factory and key helper for the Realm runtime: it creates the managed accessor and empty
        /// instances and reads the primary key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class LocationObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Copying into the realm goes through SetManagedAccessor instead, so this entry
                // point only throws.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor() => new LocationManagedAccessor();

            public IRealmObjectBase CreateInstance() => new Location();

            /// <summary>
            /// Every Location has an ObjectId key, so this always succeeds and returns Id as the
            /// key value.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out Realms.RealmValue value)
            {
                value = (Realms.RealmValue)((ILocationAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// Database-backed accessor: each property reads and writes the stored field under its
        /// schema name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class LocationManagedAccessor : ManagedAccessor, ILocationAccessor
        {
            /// <summary>
            /// Id writes go through SetValueUnique, the only path allowed for the primary key.
            /// </summary>
            public ObjectId Id { get => (ObjectId)GetValue("_id"); set => SetValueUnique("_id", value); }

            public string Partition { get => (string)GetValue("_partition"); set => SetValue("_partition", value); }

            public int MarketId { get => (int)GetValue("marketId"); set => SetValue("marketId", value); }

            public int ChannelId { get => (int)GetValue("channelId"); set => SetValue("channelId", value); }

            public string ChannelName { get => (string)GetValue("channelName"); set => SetValue("channelName", value); }

            public string ShortChannelName { get => (string)GetValue("shortChannelName"); set => SetValue("shortChannelName", value); }

            public string SiteCode { get => (string)GetValue("siteCode"); set => SetValue("siteCode", value); }
#nullable restore

            /// <summary>
            /// Caches the database list on first read, so later reads return the same list object.
            /// </summary>
            IList<Building> _buildings = default!;
            public IList<Building> Buildings
            {
                get
                {
                    if (_buildings == null)
                    {
                        _buildings = ((IList<Building>)GetListValue<Building>("buildings"));
                    }
                    return _buildings;
                }
            }
#nullable disable
        }

        /// <summary>
        /// In-memory accessor used until the object is added to a realm; each setter stores the
        /// field and then reports the change.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class LocationUnmanagedAccessor : UnmanagedAccessor, ILocationAccessor
        {
            ObjectId _id;
            /// <summary>
            /// Reports the shared static schema, so standalone objects describe themselves the same
            /// way managed ones do.
            /// </summary>
            public override Realms.Schema.ObjectSchema ObjectSchema => Location.RealmSchema;

            public ObjectId Id { get => _id; set { _id = value; RaisePropertyChanged(); } }

            string _partition;
            public string Partition { get => _partition; set { _partition = value; RaisePropertyChanged(); } }

            int _marketId;
            public int MarketId { get => _marketId; set { _marketId = value; RaisePropertyChanged(); } }

            int _channelId;
            public int ChannelId { get => _channelId; set { _channelId = value; RaisePropertyChanged(); } }

            string _channelName;
            public string ChannelName { get => _channelName; set { _channelName = value; RaisePropertyChanged(); } }

            string _shortChannelName;
            public string ShortChannelName { get => _shortChannelName; set { _shortChannelName = value; RaisePropertyChanged(); } }

#nullable enable
            /// <summary>
            /// SiteCode starts as an empty string, unlike the other string fields, which start as
            /// null.
            /// </summary>
            string? _siteCode = "";
            public string? SiteCode { get => _siteCode; set { _siteCode = value; RaisePropertyChanged(); } }
#nullable restore

            /// <summary>
            /// A plain List created in the constructor; SetManagedAccessor copies its contents into
            /// the database list later.
            /// </summary>
            public IList<Building> Buildings { get; }

            public LocationUnmanagedAccessor(Type objectType) : base(objectType)
            {
                Buildings = new List<Building>();
            }

            /// <summary>
            /// Looks up fields by stored name, not C# name; for example "marketId" returns
            /// _marketId. The building list is not reachable here and throws like any unknown name.
            /// </summary>
            public override Realms.RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "_id" => _id,
                    "_partition" => _partition,
                    "marketId" => _marketId,
                    "channelId" => _channelId,
                    "channelName" => _channelName,
                    "shortChannelName" => _shortChannelName,
                    "siteCode" => _siteCode,
                    _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
                };
            }

            /// <summary>
            /// Writes go through the public setters so that each change raises a notification.
            /// </summary>
            public override void SetValue(string propertyName, Realms.RealmValue val)
            {
                switch (propertyName)
                {
                    // The primary key is refused here so that it is only ever written through
                    // SetValueUnique.
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        Partition = (string)val;
                        break;
                    case "marketId":
                        MarketId = (int)val;
                        break;
                    case "channelId":
                        ChannelId = (int)val;
                        break;
                    case "channelName":
                        ChannelName = (string)val;
                        break;
                    case "shortChannelName":
                        ShortChannelName = (string)val;
                        break;
                    case "siteCode":
                        SiteCode = (string)val;
                        break;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Accepts only the id; any other name throws, the mirror of the "_id" case in
            /// SetValue.
            /// </summary>
            public override void SetValueUnique(string propertyName, Realms.RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                Id = (ObjectId)val;
            }

            /// <summary>
            /// "buildings" is the only list property; the cast assumes T is Building.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) =>
                propertyName switch
                {
                    "buildings" => (IList<T>)Buildings,
                    _ => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName),
                };

            /// <summary>
            /// Location has no set or dictionary properties, so these lookups throw for any name.
            /// </summary>
            public override System.Collections.Generic.ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override System.Collections.Generic.IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        /// <summary>
        /// Converts a Location to and from a BSON document, using the stored field names from the
        /// schema.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class LocationSerializer : Realms.Serialization.RealmObjectSerializerBase<Location>
        {
            public override string SchemaName => "Location";

            /// <summary>
            /// Writes every field in schema order inside one document, with the buildings as an
            /// array.
            /// </summary>
            protected override void SerializeValue(MongoDB.Bson.Serialization.BsonSerializationContext context, MongoDB.Bson.Serialization.BsonSerializationArgs args, Location value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.Partition);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "channelId", value.ChannelId);
                WriteValue(context, args, "channelName", value.ChannelName);
                WriteValue(context, args, "shortChannelName", value.ShortChannelName);
                WriteValue(context, args, "siteCode", value.SiteCode);
                WriteList(context, args, "buildings", value.Buildings);
                context.Writer.WriteEndDocument();
            }

            protected override Location CreateInstance() => new Location();

            /// <summary>
            /// Called once per field read; each known name is decoded with the serializer
            /// registered for its C# type and assigned through the public property.
            /// </summary>
            protected override void ReadValue(Location instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "channelId":
                        instance.ChannelId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "channelName":
                        instance.ChannelName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "shortChannelName":
                        instance.ShortChannelName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "siteCode":
                        instance.SiteCode = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    // Arrays are read element by element, and ReadArrayElement below adds each one
                    // to the list.
                    case "buildings":
                        ReadArray(instance, name, context);
                        break;
                    // Unknown fields are skipped, so extra fields in the input do not stop the
                    // read.
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Deserializes one element and appends it, so the result keeps the array order; names
            /// other than "buildings" are ignored.
            /// </summary>
            protected override void ReadArrayElement(Location instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "buildings":
                        instance.Buildings.Add(BsonSerializer.LookupSerializer<Building>().Deserialize(context));
                        break;
                }
            }

            /// <summary>
            /// Location has no dictionary properties, so there are no embedded document fields to
            /// handle here.
            /// </summary>
            protected override void ReadDocumentField(Location instance, string name, string fieldName, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }
        }

        /// <summary>
        /// Contract shared by the managed and unmanaged accessors, which lets Location forward
        /// every property without knowing whether it is stored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        internal interface ILocationAccessor : IRealmAccessor
        {
            ObjectId Id { get; set; }

            string Partition { get; set; }

            int MarketId { get; set; }

            int ChannelId { get; set; }

            string? ChannelName { get; set; }

            string? ShortChannelName { get; set; }

            string? SiteCode { get; set; }

            IList<Building> Buildings { get; }
        }
    }
#pragma warning restore CS8019
#pragma warning restore CS1591
}
