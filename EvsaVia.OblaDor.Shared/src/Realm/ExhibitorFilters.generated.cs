/*
 * Gives the ExhibitorFilters type its Realm storage: a record keyed by an ObjectId, with an int
 * market id and four FilterInfo values. Every property read and write goes through the current
 * accessor. That accessor starts as an unmanaged one holding plain fields, and SetManagedAccessor
 * replaces it with a managed one, which reads and writes by stored property name, when the object
 * is added to a realm. The static constructor builds the schema and registers the BSON serializer
 * before any instance is touched. PropertyChanged handlers are attached to whichever accessor is
 * current and are subscribed again when it is swapped.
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

// The generated half of ExhibitorFilters, in the pattern of its siblings (Floor, Showroom, MarketPlan): schema,
// accessors, object helper, serializer and RealmValue operators.
// The four filter categories are embedded FilterInfo objects, stored inside this record.
namespace EvsaVia.OblaDor.Realm
{
    [Generated, Woven(typeof(ExhibitorFiltersObjectHelper)), Realms.Preserve(AllMembers = true)]
    public partial class ExhibitorFilters : INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built once by the static constructor. The unmanaged accessor reports it as its
        /// ObjectSchema, so an object that has never been added still describes itself with the
        /// same schema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Null until the Accessor property first runs or SetManagedAccessor assigns a managed
        /// accessor; after that swap it keeps the managed one.
        /// </summary>
        private IExhibitorFiltersAccessor _accessor;

        /// <summary>
        /// Explicit implementation, so library code can reach the accessor through IRealmObjectBase
        /// without a public member. It goes through Accessor, so it too creates the unmanaged
        /// accessor on first use.
        /// </summary>
        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Created on first use, so a new object holds its values in memory until SetManagedAccessor
        /// swaps in a managed accessor.
        /// </summary>
        private IExhibitorFiltersAccessor Accessor => _accessor ??= new ExhibitorFiltersUnmanagedAccessor(typeof(ExhibitorFilters));

        [Realms.Preserve]
        static ExhibitorFilters()
        {
            // The schema name is the stored type name and must match the serializer's SchemaName.
            // RealmObject marks a top-level object with its own key rather than an embedded one.
            var builder = new ObjectSchema.Builder("ExhibitorFilters", ObjectSchema.ObjectType.RealmObject);
            // Each property pairs a stored name ("_id") with the C# name given as managedName
            // ("Id"). The accessors and serializer below address values by the stored name, so a
            // rename here must be repeated in all of them.
            builder.Add(Property.Primitive("_id", RealmValueType.ObjectId, isPrimaryKey: true, indexType: IndexType.None, isNullable: false, managedName: "Id"));
            builder.Add(Property.Primitive("marketId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "MarketId"));
            // Object properties name the target schema ("FilterInfo") and then the C# property;
            // they take no nullability flag, and the unmanaged accessor holds null for them until
            // a value is set.
            builder.Add(Property.Object("specialProductServiceOfferings", "FilterInfo", "SpecialProductServiceOfferings"));
            builder.Add(Property.Object("exhibitorBuyingPreferences", "FilterInfo", "ExhibitorBuyingPreferences"));
            builder.Add(Property.Object("pricePoints", "FilterInfo", "PricePoints"));
            builder.Add(Property.Object("styles", "FilterInfo", "Styles"));
            RealmSchema = builder.Build();
            // Registering here means the serializer is in place as soon as the type is first used,
            // and it is registered only once.
            RealmObjectSerializer.Register(new ExhibitorFiltersSerializer());
        }

        /// <summary>
        /// These flags describe the accessor rather than stored data, so they are kept out of
        /// DataContract and XML serialization.
        /// </summary>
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
        /// Called when the object becomes managed. The field is swapped first, so every later
        /// property access on this instance goes to the stored object; only then are the in-memory
        /// values read from the old accessor and copied across. The copy is skipped when there is
        /// no helper, or when no unmanaged accessor was ever created because nothing on the object
        /// was read or set before it was added.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IExhibitorFiltersAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Values set before the object was added are carried into the managed accessor.
            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults set, a default value is not written and the stored value
                // stays. For example, MarketId 0 with skipDefaults true leaves the stored market
                // id untouched, while MarketId 12 is copied.
                if (!skipDefaults || oldAccessor.Id != default(MongoDB.Bson.ObjectId))
                {
                    newAccessor.Id = oldAccessor.Id;
                }

                if (!skipDefaults || oldAccessor.MarketId != default(int))
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }

                // The four FilterInfo values are copied whatever skipDefaults says, so a null one
                // is written as well.
                newAccessor.SpecialProductServiceOfferings = oldAccessor.SpecialProductServiceOfferings;
                newAccessor.ExhibitorBuyingPreferences = oldAccessor.ExhibitorBuyingPreferences;
                newAccessor.PricePoints = oldAccessor.PricePoints;
                newAccessor.Styles = oldAccessor.Styles;
            }

            // Handlers attached while the object was unmanaged were registered with the old
            // accessor. Subscribing again ties them to the managed one so they keep receiving
            // change events.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Holds the combined handlers; null means nobody is listening, which is what add and
        /// remove test.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Only the first handler subscribes the accessor; later ones are just added to the
            // delegate, so the accessor is subscribed once however many handlers there are.
            add
            {
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            // Removing the last handler leaves the delegate null, which unsubscribes the accessor.
            // If the delegate was already null, the accessor is asked to unsubscribe again.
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
        /// Passed to the accessor as its change callback, which supplies the property name; the
        /// CallerMemberName default only applies when the method is called with no argument.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A Null RealmValue becomes a null reference; any other value is read as an
        /// ExhibitorFilters object.
        /// </summary>
        public static explicit operator ExhibitorFilters(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<ExhibitorFilters>();

        /// <summary>
        /// The reverse of the cast above: null maps to RealmValue.Null, so a round trip keeps null
        /// as null.
        /// </summary>
        public static implicit operator RealmValue(ExhibitorFilters val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        /// <summary>
        /// Lets an instance be passed directly as a query argument, going through the RealmValue
        /// conversion above.
        /// </summary>
        public static implicit operator QueryArgument(ExhibitorFilters val) => (RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// Equality goes by the accessor rather than by reference once the quick checks pass, so
        /// two distinct instances can compare equal when their accessors are equal.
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

            // An InvalidObject equals this instance only when this instance is no longer valid.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            return obj is IRealmObjectBase iro && Accessor.Equals(iro.Accessor);
        }

        /// <summary>
        /// Managed objects hash through the accessor, which matches Equals, and unmanaged ones use
        /// the reference hash. The hash code therefore changes when the object is added to a realm.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        /// <summary>
        /// Supplies the library with the accessor and instance factories for this type. Values are
        /// copied into a realm through SetManagedAccessor instead, so CopyToRealm only throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ExhibitorFiltersObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new ExhibitorFiltersManagedAccessor();

            public IRealmObjectBase CreateInstance() => new ExhibitorFilters();

            /// <summary>
            /// Reads Id through the accessor interface, so it works in both states. It always
            /// reports a key because Id is the primary key.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IExhibitorFiltersAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// The common surface of both accessors; SetManagedAccessor copies values across through it
        /// without knowing which kind it holds.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        internal interface IExhibitorFiltersAccessor : IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }

            int MarketId { get; set; }

            FilterInfo SpecialProductServiceOfferings { get; set; }

            FilterInfo ExhibitorBuyingPreferences { get; set; }

            FilterInfo PricePoints { get; set; }

            FilterInfo Styles { get; set; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ExhibitorFiltersManagedAccessor : ManagedAccessor, IExhibitorFiltersAccessor
        {
            /// <summary>
            /// The primary key is written through SetValueUnique, not SetValue; the unmanaged
            /// accessor below enforces this for "_id".
            /// </summary>
            public MongoDB.Bson.ObjectId Id
            {
                get => (MongoDB.Bson.ObjectId)GetValue("_id");
                set => SetValueUnique("_id", value);
            }

            public int MarketId
            {
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public FilterInfo SpecialProductServiceOfferings
            {
                get => (FilterInfo)GetValue("specialProductServiceOfferings");
                set => SetValue("specialProductServiceOfferings", value);
            }

            public FilterInfo ExhibitorBuyingPreferences
            {
                get => (FilterInfo)GetValue("exhibitorBuyingPreferences");
                set => SetValue("exhibitorBuyingPreferences", value);
            }

            public FilterInfo PricePoints
            {
                get => (FilterInfo)GetValue("pricePoints");
                set => SetValue("pricePoints", value);
            }

            public FilterInfo Styles
            {
                get => (FilterInfo)GetValue("styles");
                set => SetValue("styles", value);
            }
        }

        /// <summary>
        /// Keeps values in plain fields while the object is unmanaged. Each setter raises a change
        /// under the C# property name, so bound handlers still see edits before the object is
        /// stored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ExhibitorFiltersUnmanagedAccessor : UnmanagedAccessor, IExhibitorFiltersAccessor
        {
            public override ObjectSchema ObjectSchema => ExhibitorFilters.RealmSchema;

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

            private FilterInfo _specialProductServiceOfferings;
            public FilterInfo SpecialProductServiceOfferings
            {
                get => _specialProductServiceOfferings;
                set
                {
                    _specialProductServiceOfferings = value;
                    RaisePropertyChanged("SpecialProductServiceOfferings");
                }
            }

            private FilterInfo _exhibitorBuyingPreferences;
            public FilterInfo ExhibitorBuyingPreferences
            {
                get => _exhibitorBuyingPreferences;
                set
                {
                    _exhibitorBuyingPreferences = value;
                    RaisePropertyChanged("ExhibitorBuyingPreferences");
                }
            }

            private FilterInfo _pricePoints;
            public FilterInfo PricePoints
            {
                get => _pricePoints;
                set
                {
                    _pricePoints = value;
                    RaisePropertyChanged("PricePoints");
                }
            }

            private FilterInfo _styles;
            public FilterInfo Styles
            {
                get => _styles;
                set
                {
                    _styles = value;
                    RaisePropertyChanged("Styles");
                }
            }

            public ExhibitorFiltersUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Keyed by stored names, so "_id" works and "Id" throws; any unknown name raises
            /// MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "_id" => _id,
                "marketId" => _marketId,
                "specialProductServiceOfferings" => _specialProductServiceOfferings,
                "exhibitorBuyingPreferences" => _exhibitorBuyingPreferences,
                "pricePoints" => _pricePoints,
                "styles" => _styles,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
            };

            /// <summary>
            /// Sets values through the properties instead of the fields, so that each change raises
            /// its notification.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        // The primary key can only be set through SetValueUnique.
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "marketId":
                        MarketId = (int)val;
                        return;
                    case "specialProductServiceOfferings":
                        SpecialProductServiceOfferings = (FilterInfo)val;
                        return;
                    case "exhibitorBuyingPreferences":
                        ExhibitorBuyingPreferences = (FilterInfo)val;
                        return;
                    case "pricePoints":
                        PricePoints = (FilterInfo)val;
                        return;
                    case "styles":
                        Styles = (FilterInfo)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                // Only the primary key is accepted here; any other name throws.
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                Id = (MongoDB.Bson.ObjectId)val;
            }

            /// <summary>
            /// The type has no list, set or dictionary properties, so these three throw for every
            /// name.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);

            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        /// <summary>
        /// Maps the object to and from a BSON document under the same stored names that the schema
        /// uses.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ExhibitorFiltersSerializer : RealmObjectSerializerBase<ExhibitorFilters>
        {
            public override string SchemaName => "ExhibitorFilters";

            /// <summary>
            /// Writes one BSON document with the six fields under their stored names, in schema
            /// order.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ExhibitorFilters value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "specialProductServiceOfferings", value.SpecialProductServiceOfferings);
                WriteValue(context, args, "exhibitorBuyingPreferences", value.ExhibitorBuyingPreferences);
                WriteValue(context, args, "pricePoints", value.PricePoints);
                WriteValue(context, args, "styles", value.Styles);
                context.Writer.WriteEndDocument();
            }

            protected override ExhibitorFilters CreateInstance() => new ExhibitorFilters();

            /// <summary>
            /// Called once per field read. A name that is not listed is skipped, so extra fields in
            /// the input are ignored rather than failing.
            /// </summary>
            protected override void ReadValue(ExhibitorFilters instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "specialProductServiceOfferings":
                        instance.SpecialProductServiceOfferings = BsonSerializer.LookupSerializer<FilterInfo>().Deserialize(context);
                        break;
                    case "exhibitorBuyingPreferences":
                        instance.ExhibitorBuyingPreferences = BsonSerializer.LookupSerializer<FilterInfo>().Deserialize(context);
                        break;
                    case "pricePoints":
                        instance.PricePoints = BsonSerializer.LookupSerializer<FilterInfo>().Deserialize(context);
                        break;
                    case "styles":
                        instance.Styles = BsonSerializer.LookupSerializer<FilterInfo>().Deserialize(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Empty because the type has no array fields.
            /// </summary>
            protected override void ReadArrayElement(ExhibitorFilters instance, string name, BsonDeserializationContext context)
            {
            }

            /// <summary>
            /// Empty; no field of this type is read through this path.
            /// </summary>
            protected override void ReadDocumentField(ExhibitorFilters instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
