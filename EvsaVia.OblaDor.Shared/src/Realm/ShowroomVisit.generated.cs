/*
 * Gives ShowroomVisit its Realm storage: a record keyed by an ObjectId, with the "_partition"
 * string exposed as BuyerId, a market id, an exhibitor core brand id, an initial activity type, a
 * timestamp, and two lists linking ShowroomPhoto and ShowroomScan objects. An unmanaged accessor
 * keeps the values and two in-memory lists until SetManagedAccessor swaps in the managed accessor.
 * It then copies the scalars and fills the stored lists from the in-memory ones. The serializer
 * writes scalars by stored name and the lists with WriteList, and reads list elements back one by
 * one through each target type's registered serializer. PropertyChanged handlers are subscribed
 * again across the swap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MongoDB.Bson.Serialization;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;

// The generated half of ShowroomVisit, in the pattern of its siblings (Floor, Showroom, MarketPlan): schema,
// accessors, object helper, serializer and RealmValue operators.
// A visit starts with InitialActivityType "manual-checkin" and Timestamp set to the local time it was created;
// an explicitly set value replaces either. Photos and ShowroomScans link to objects stored on their own.
namespace EvsaVia.OblaDor.Realm
{
    [Generated, Woven(typeof(ShowroomVisitObjectHelper)), Realms.Preserve(AllMembers = true)]
    public partial class ShowroomVisit : INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built once by the static constructor; the unmanaged accessor returns it as its schema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Null until Accessor is first used or SetManagedAccessor assigns the managed accessor.
        /// </summary>
        private IShowroomVisitAccessor _accessor;

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Created on first use, so a new object holds its values in memory until SetManagedAccessor
        /// swaps in a managed accessor.
        /// </summary>
        private IShowroomVisitAccessor Accessor => _accessor ??= new ShowroomVisitUnmanagedAccessor(typeof(ShowroomVisit));

        [Realms.Preserve]
        static ShowroomVisit()
        {
            var builder = new ObjectSchema.Builder("ShowroomVisit", ObjectSchema.ObjectType.RealmObject);
            builder.Add(Property.Primitive("_id", RealmValueType.ObjectId, isPrimaryKey: true, indexType: IndexType.None, isNullable: false, managedName: "Id"));
            // The stored name is "_partition" while the C# name is BuyerId. The accessors and
            // serializer all use "_partition", so the two names must change together.
            builder.Add(Property.Primitive("_partition", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "BuyerId"));
            builder.Add(Property.Primitive("marketId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "MarketId"));
            // Not nullable, unlike initialActivityType on the next line.
            builder.Add(Property.Primitive("exhibitorCoreBrandId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "ExhibitorCoreBrandId"));
            builder.Add(Property.Primitive("initialActivityType", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "InitialActivityType"));
            // A non-nullable Date, held in C# as a DateTimeOffset.
            builder.Add(Property.Primitive("timestamp", RealmValueType.Date, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "Timestamp"));
            // A list of links: the second argument names the target schema and the third names the
            // C# property.
            builder.Add(Property.ObjectList("photos", "ShowroomPhoto", "Photos"));
            builder.Add(Property.ObjectList("showroomScans", "ShowroomScan", "ShowroomScans"));
            RealmSchema = builder.Build();
            RealmObjectSerializer.Register(new ShowroomVisitSerializer());
        }

        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        [IgnoreDataMember, XmlIgnore]
        public global::Realms.Realm Realm => Accessor.Realm;

        [IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Swaps the field first, so the copying below reads the in-memory values from the old
        /// accessor and writes to the stored object.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IShowroomVisitAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Values set before the object was added are carried into the managed accessor.
            if (helper != null && oldAccessor != null)
            {
                // Without skipDefaults, the stored lists are emptied first, so the items that
                // PopulateCollection adds below are not appended to entries already there.
                if (!skipDefaults)
                {
                    newAccessor.Photos.Clear();
                    newAccessor.ShowroomScans.Clear();
                }

                // Id and MarketId are written unless skipDefaults is set and the value is the
                // type's default. With skipDefaults true, MarketId 0 is left as stored, while
                // MarketId 7 is copied.
                if (!skipDefaults || oldAccessor.Id != default(MongoDB.Bson.ObjectId))
                {
                    newAccessor.Id = oldAccessor.Id;
                }

                // BuyerId, ExhibitorCoreBrandId, InitialActivityType and Timestamp are copied with
                // no default check, so null strings are written as well.
                newAccessor.BuyerId = oldAccessor.BuyerId;
                if (!skipDefaults || oldAccessor.MarketId != default(int))
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }

                newAccessor.ExhibitorCoreBrandId = oldAccessor.ExhibitorCoreBrandId;
                newAccessor.InitialActivityType = oldAccessor.InitialActivityType;
                newAccessor.Timestamp = oldAccessor.Timestamp;
                // Each in-memory list hands its items to the matching stored list, with update and
                // skipDefaults passed on.
                oldAccessor.Photos.PopulateCollection(newAccessor.Photos, update, skipDefaults);
                oldAccessor.ShowroomScans.PopulateCollection(newAccessor.ShowroomScans, update, skipDefaults);
            }

            // Handlers attached before the swap are subscribed again on the new accessor so they
            // keep receiving changes.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// The combined handlers; null means no one is listening, which add and remove test.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler subscribes the accessor; later ones simply join the
                // delegate.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                // The last removal leaves the delegate null and unsubscribes the accessor.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// The accessor's change callback, which passes the property name.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A Null RealmValue becomes null; any other value is read as a ShowroomVisit.
        /// </summary>
        public static explicit operator ShowroomVisit(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<ShowroomVisit>();

        /// <summary>
        /// null maps to RealmValue.Null, so null survives a round trip through both casts.
        /// </summary>
        public static implicit operator RealmValue(ShowroomVisit val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        /// <summary>
        /// Lets a visit be passed straight into a query through the RealmValue conversion.
        /// </summary>
        public static implicit operator QueryArgument(ShowroomVisit val) => (RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// Equal when both are the same instance or their accessors are equal, or when obj is an
        /// InvalidObject and this instance is no longer valid.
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

            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            return obj is IRealmObjectBase iro && Accessor.Equals(iro.Accessor);
        }

        /// <summary>
        /// Managed instances hash by accessor to match Equals, and unmanaged ones by reference. The
        /// hash code therefore changes once the visit is added to a realm.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        /// <summary>
        /// Supplies the accessor and instance factories. CopyToRealm throws since values move
        /// through SetManagedAccessor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowroomVisitObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new ShowroomVisitManagedAccessor();

            public IRealmObjectBase CreateInstance() => new ShowroomVisit();

            /// <summary>
            /// Id is the primary key, so a value is always returned; it is read through the
            /// accessor interface, which works in either state.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IShowroomVisitAccessor)instance.Accessor).Id;
                return true;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        internal interface IShowroomVisitAccessor : IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }

            string BuyerId { get; set; }

            int MarketId { get; set; }

            string ExhibitorCoreBrandId { get; set; }

            string InitialActivityType { get; set; }

            DateTimeOffset Timestamp { get; set; }

            /// <summary>
            /// Get-only in both accessors: callers change the contents of the lists but never
            /// replace the lists themselves.
            /// </summary>
            IList<ShowroomPhoto> Photos { get; }

            IList<ShowroomScan> ShowroomScans { get; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowroomVisitManagedAccessor : ManagedAccessor, IShowroomVisitAccessor
        {
            public MongoDB.Bson.ObjectId Id
            {
                get => (MongoDB.Bson.ObjectId)GetValue("_id");
                // The key goes through SetValueUnique, the only path the unmanaged accessor
                // accepts for "_id".
                set => SetValueUnique("_id", value);
            }

            public string BuyerId
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public int MarketId
            {
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public string ExhibitorCoreBrandId
            {
                get => (string)GetValue("exhibitorCoreBrandId");
                set => SetValue("exhibitorCoreBrandId", value);
            }

            public string InitialActivityType
            {
                get => (string)GetValue("initialActivityType");
                set => SetValue("initialActivityType", value);
            }

            public DateTimeOffset Timestamp
            {
                get => (DateTimeOffset)GetValue("timestamp");
                set => SetValue("timestamp", value);
            }

            /// <summary>
            /// Fetched on first access and cached, so later calls return the same list object.
            /// </summary>
            private IList<ShowroomPhoto> _photos;
            public IList<ShowroomPhoto> Photos => _photos ??= GetListValue<ShowroomPhoto>("photos");

            private IList<ShowroomScan> _showroomScans;
            public IList<ShowroomScan> ShowroomScans => _showroomScans ??= GetListValue<ShowroomScan>("showroomScans");
        }

        /// <summary>
        /// Holds the values and lists in memory until the visit is managed; the setters raise
        /// changes under the C# property names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowroomVisitUnmanagedAccessor : UnmanagedAccessor, IShowroomVisitAccessor
        {
            public override ObjectSchema ObjectSchema => ShowroomVisit.RealmSchema;

            private MongoDB.Bson.ObjectId _id;
            public MongoDB.Bson.ObjectId Id
            {
                get => _id;
                set
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }

            private string _buyerId;
            public string BuyerId
            {
                get => _buyerId;
                set
                {
                    _buyerId = value;
                    RaisePropertyChanged("BuyerId");
                }
            }

            private int _marketId;
            public int MarketId
            {
                get => _marketId;
                set
                {
                    _marketId = value;
                    RaisePropertyChanged("MarketId");
                }
            }

            private string _exhibitorCoreBrandId;
            public string ExhibitorCoreBrandId
            {
                get => _exhibitorCoreBrandId;
                set
                {
                    _exhibitorCoreBrandId = value;
                    RaisePropertyChanged("ExhibitorCoreBrandId");
                }
            }

            /// <summary>
            /// If a deserialized document has no "initialActivityType" field, ReadValue never sets
            /// the property and this default stays. The same holds for Timestamp.
            /// </summary>
            private string _initialActivityType = "manual-checkin";
            public string InitialActivityType
            {
                get => _initialActivityType;
                set
                {
                    _initialActivityType = value;
                    RaisePropertyChanged("InitialActivityType");
                }
            }

            /// <summary>
            /// DateTimeOffset.Now is read when this accessor is constructed, which happens on the
            /// first use of the visit's Accessor property rather than in the ShowroomVisit
            /// constructor. A visit created and only used later therefore gets that later time,
            /// with the local offset.
            /// </summary>
            private DateTimeOffset _timestamp = DateTimeOffset.Now;
            public DateTimeOffset Timestamp
            {
                get => _timestamp;
                set
                {
                    _timestamp = value;
                    RaisePropertyChanged("Timestamp");
                }
            }

            /// <summary>
            /// Plain lists that collect items before the visit is stored; SetManagedAccessor moves
            /// their items into the stored lists.
            /// </summary>
            public IList<ShowroomPhoto> Photos { get; } = new List<ShowroomPhoto>();

            public IList<ShowroomScan> ShowroomScans { get; } = new List<ShowroomScan>();

            public ShowroomVisitUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Covers scalars only, keyed by stored names such as "_partition". The lists are
            /// served by GetListValue, so asking here for "photos" throws MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "_id" => _id,
                "_partition" => _buyerId,
                "marketId" => _marketId,
                "exhibitorCoreBrandId" => _exhibitorCoreBrandId,
                "initialActivityType" => _initialActivityType,
                "timestamp" => _timestamp,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
            };

            /// <summary>
            /// Sets values through the properties so each change is announced. "_id" is refused and
            /// must go through SetValueUnique.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        BuyerId = (string)val;
                        return;
                    case "marketId":
                        MarketId = (int)val;
                        return;
                    case "exhibitorCoreBrandId":
                        ExhibitorCoreBrandId = (string)val;
                        return;
                    case "initialActivityType":
                        InitialActivityType = (string)val;
                        return;
                    case "timestamp":
                        Timestamp = (DateTimeOffset)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Only "_id" is accepted; any other name throws.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                Id = (MongoDB.Bson.ObjectId)val;
            }

            /// <summary>
            /// The cast needs T to match the list's element type:
            /// GetListValue&lt;ShowroomScan&gt;("photos") throws InvalidCastException, and an
            /// unknown name throws MissingMemberException.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => propertyName switch
            {
                "photos" => (IList<T>)Photos,
                "showroomScans" => (IList<T>)ShowroomScans,
                _ => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName),
            };

            /// <summary>
            /// No set or dictionary properties exist, so these throw for every name.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        /// <summary>
        /// Maps a visit to and from a BSON document under the schema's stored names, with list
        /// items read back as links.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowroomVisitSerializer : RealmObjectSerializerBase<ShowroomVisit>
        {
            public override string SchemaName => "ShowroomVisit";

            /// <summary>
            /// Writes one BSON document: the scalars under their stored names, then both lists
            /// through WriteList.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ShowroomVisit value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.BuyerId);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "exhibitorCoreBrandId", value.ExhibitorCoreBrandId);
                WriteValue(context, args, "initialActivityType", value.InitialActivityType);
                WriteValue(context, args, "timestamp", value.Timestamp);
                WriteList(context, args, "photos", value.Photos);
                WriteList(context, args, "showroomScans", value.ShowroomScans);
                context.Writer.WriteEndDocument();
            }

            protected override ShowroomVisit CreateInstance() => new ShowroomVisit();

            /// <summary>
            /// One call per incoming field. Unknown names are skipped, and fields that are absent
            /// leave the unmanaged defaults in place.
            /// </summary>
            protected override void ReadValue(ShowroomVisit instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.BuyerId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "exhibitorCoreBrandId":
                        instance.ExhibitorCoreBrandId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "initialActivityType":
                        instance.InitialActivityType = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "timestamp":
                        instance.Timestamp = BsonSerializer.LookupSerializer<DateTimeOffset>().Deserialize(context);
                        break;
                    // Both list fields are handed to ReadArray with their field name, and
                    // ReadArrayElement below handles their elements by that name.
                    case "photos":
                    case "showroomScans":
                        ReadArray(instance, name, context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Each element is read with the target type's registered serializer through
            /// DeserializeById and appended to the list; any other name is ignored.
            /// </summary>
            protected override void ReadArrayElement(ShowroomVisit instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "photos":
                        instance.Photos.Add(RealmObjectSerializer.LookupSerializer<ShowroomPhoto>().DeserializeById(context));
                        break;
                    case "showroomScans":
                        instance.ShowroomScans.Add(RealmObjectSerializer.LookupSerializer<ShowroomScan>().DeserializeById(context));
                        break;
                }
            }

            /// <summary>
            /// Empty; no field of this type is read through this path.
            /// </summary>
            protected override void ReadDocumentField(ShowroomVisit instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
