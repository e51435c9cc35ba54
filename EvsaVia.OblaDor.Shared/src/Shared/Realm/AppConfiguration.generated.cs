/*
 * Defines the Realm-stored AppConfiguration object. The static constructor builds its schema with
 * an ObjectId primary key and three string columns, and registers a BSON serializer. All property
 * reads and writes go through an accessor. A new instance starts with an in-memory unmanaged
 * accessor. When Realm takes the object over, SetManagedAccessor swaps in a managed accessor that
 * reads and writes stored columns by schema name, and it carries the earlier values across. Change
 * notifications are subscribed through whichever accessor is current, and they are subscribed
 * again on the swap.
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

// The generated half of AppConfiguration, in the pattern of its siblings (Floor, Showroom, MarketPlan): schema,
// accessors, object helper, serializer and RealmValue operators.
// One key/value setting of the app.
namespace EvsaVia.OblaDor.Shared.Realm
{
    [Generated, Woven(typeof(AppConfigurationObjectHelper)), Realms.Preserve(AllMembers = true)]
    public partial class AppConfiguration : INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Assigned once in the static constructor; the unmanaged accessor reports this same
        /// instance as its ObjectSchema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Null until Accessor is first read or SetManagedAccessor assigns it; SetManagedAccessor
        /// relies on null here to tell that no values were ever set in memory.
        /// </summary>
        private IAppConfigurationAccessor _accessor;

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Created on first use, so a new object holds its values in memory until SetManagedAccessor
        /// swaps in a managed accessor.
        /// </summary>
        private IAppConfigurationAccessor Accessor => _accessor ??= new AppConfigurationUnmanagedAccessor(typeof(AppConfiguration));

        [Realms.Preserve]
        static AppConfiguration()
        {
            // Each property has a stored name and a managedName; for example, column "_id" backs
            // the C# property Id. The accessors below switch on the stored names, so a rename must
            // change both places.
            var builder = new ObjectSchema.Builder("AppConfiguration", ObjectSchema.ObjectType.RealmObject);
            builder.Add(Property.Primitive("_id", RealmValueType.ObjectId, isPrimaryKey: true, indexType: IndexType.None, isNullable: false, managedName: "Id"));
            builder.Add(Property.Primitive("_partition", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "Partition"));
            // Key and Value may be null. Id and Partition are declared non-nullable.
            builder.Add(Property.Primitive("key", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Key"));
            builder.Add(Property.Primitive("value", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Value"));
            RealmSchema = builder.Build();
            // Registering in the static constructor means the serializer is in place before any
            // AppConfiguration is created or serialized.
            RealmObjectSerializer.Register(new AppConfigurationSerializer());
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
        /// Realm calls this when the object becomes managed. The unmanaged accessor is replaced,
        /// and its values are copied into the database-backed one.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IAppConfigurationAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Values set before the object was added are carried into the managed accessor.
            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults set, an Id still at its default value is not written, so the
                // managed side keeps its own key; otherwise the in-memory Id is copied.
                if (!skipDefaults || oldAccessor.Id != default(MongoDB.Bson.ObjectId))
                {
                    newAccessor.Id = oldAccessor.Id;
                }

                // Partition, Key and Value are copied whatever skipDefaults says, including nulls.
                newAccessor.Partition = oldAccessor.Partition;
                newAccessor.Key = oldAccessor.Key;
                newAccessor.Value = oldAccessor.Value;
            }

            // Handlers added while unmanaged were subscribed on the old accessor. Subscribing
            // again on the new accessor keeps them receiving changes from the database.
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
                // Only the first handler triggers a subscription on the accessor; later handlers
                // just join the delegate chain.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                // When the last handler is removed, the accessor subscription is dropped, so an
                // object with no listeners holds no subscription.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills in the caller's name when no name is given. The accessor is
        /// handed this method and passes explicit property names.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A RealmValue of type Null gives a null reference; any other value is read as an
        /// AppConfiguration object.
        /// </summary>
        public static explicit operator AppConfiguration(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<AppConfiguration>();

        /// <summary>
        /// A null reference maps to RealmValue.Null rather than an object value.
        /// </summary>
        public static implicit operator RealmValue(AppConfiguration val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        /// <summary>
        /// Goes through the RealmValue conversion, so an instance or null can be passed directly as
        /// a query argument.
        /// </summary>
        public static implicit operator QueryArgument(AppConfiguration val) => (RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// The checks run in order: null is never equal; the same reference is always equal; an
        /// InvalidObject equals this object only once it is no longer valid; otherwise the two
        /// accessors are compared.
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
        /// Managed objects hash through the accessor, consistent with Equals. Unmanaged ones use
        /// the reference hash, so the hash value changes when an object becomes managed.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppConfigurationObjectHelper : IRealmObjectHelper
        {
            /// <summary>
            /// Always throws; for this class, values reach the database through SetManagedAccessor
            /// instead.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new AppConfigurationManagedAccessor();

            public IRealmObjectBase CreateInstance() => new AppConfiguration();

            /// <summary>
            /// Always succeeds because every object has the "_id" key. Reading through the accessor
            /// makes it work for both managed and unmanaged instances.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IAppConfigurationAccessor)instance.Accessor).Id;
                return true;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        internal interface IAppConfigurationAccessor : IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }

            string Partition { get; set; }

            string Key { get; set; }

            string Value { get; set; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppConfigurationManagedAccessor : ManagedAccessor, IAppConfigurationAccessor
        {
            public MongoDB.Bson.ObjectId Id
            {
                // Values are looked up by stored name and cast from RealmValue to the property's
                // type.
                get => (MongoDB.Bson.ObjectId)GetValue("_id");
                // The primary key is written with SetValueUnique, the only path this class's
                // unmanaged accessor accepts for "_id".
                set => SetValueUnique("_id", value);
            }

            public string Partition
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public string Key
            {
                get => (string)GetValue("key");
                set => SetValue("key", value);
            }

            public string Value
            {
                get => (string)GetValue("value");
                set => SetValue("value", value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppConfigurationUnmanagedAccessor : UnmanagedAccessor, IAppConfigurationAccessor
        {
            /// <summary>
            /// Reports the shared static schema, since an unmanaged object has no Realm to read a
            /// schema from.
            /// </summary>
            public override ObjectSchema ObjectSchema => AppConfiguration.RealmSchema;

            private MongoDB.Bson.ObjectId _id;
            public MongoDB.Bson.ObjectId Id
            {
                get => _id;
                set
                {
                    _id = value;
                    // Each setter stores the value and then raises a change under the C# property
                    // name, not the stored name.
                    RaisePropertyChanged("Id");
                }
            }

            private string _partition;
            public string Partition
            {
                get => _partition;
                set
                {
                    _partition = value;
                    RaisePropertyChanged("Partition");
                }
            }

            private string _key;
            public string Key
            {
                get => _key;
                set
                {
                    _key = value;
                    RaisePropertyChanged("Key");
                }
            }

            private string _value;
            public string Value
            {
                get => _value;
                set
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }

            public AppConfigurationUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Keyed by stored names; for example, "key" returns _key, while "Key" falls to the
            /// default and throws MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "_id" => _id,
                "_partition" => _partition,
                "key" => _key,
                "value" => _value,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
            };

            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        // The primary key is refused here and has to go through SetValueUnique.
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        // Assigning through the property, not the field, makes a SetValue call
                        // raise the same change notification as a direct set.
                        Partition = (string)val;
                        return;
                    case "key":
                        Key = (string)val;
                        return;
                    case "value":
                        Value = (string)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                // Accepts "_id" only; any other name throws, mirroring SetValue refusing "_id".
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                Id = (MongoDB.Bson.ObjectId)val;
            }

            /// <summary>
            /// The schema has no list, set or dictionary properties, so these three lookups always
            /// throw, whatever name is passed.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);

            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppConfigurationSerializer : RealmObjectSerializerBase<AppConfiguration>
        {
            public override string SchemaName => "AppConfiguration";

            /// <summary>
            /// Writes one BSON document with the four fields under their stored names, in schema
            /// order.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, AppConfiguration value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.Partition);
                WriteValue(context, args, "key", value.Key);
                WriteValue(context, args, "value", value.Value);
                context.Writer.WriteEndDocument();
            }

            /// <summary>
            /// Deserialization fills a fresh unmanaged instance, so the values land in its
            /// in-memory accessor.
            /// </summary>
            protected override AppConfiguration CreateInstance() => new AppConfiguration();

            protected override void ReadValue(AppConfiguration instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        // Each known field is decoded with the serializer registered for its type,
                        // then assigned through the instance's property and so through its current
                        // accessor.
                        instance.Id = BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "key":
                        instance.Key = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "value":
                        instance.Value = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    default:
                        // Fields the schema does not know are skipped, so extra fields in the
                        // input do not stop deserialization.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Left empty because no property is an array or an embedded document, so these two
            /// callbacks have nothing to read.
            /// </summary>
            protected override void ReadArrayElement(AppConfiguration instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(AppConfiguration instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
