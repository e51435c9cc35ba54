/*
 * Makes AppVersion a Realm object whose properties read and write through an accessor. The
 * accessor is an in-memory unmanaged accessor until SetManagedAccessor swaps in a managed one,
 * which works on stored names such as "_id" and "appstore". The static constructor builds the
 * schema that links those stored names to the C# names, and registers a BSON serializer that uses
 * the same stored names. PropertyChanged subscribes to the accessor's notifications only while a
 * handler is attached, and subscribes again after an accessor swap. The object helper lets Realm
 * create instances and managed accessors and read the ObjectId primary key.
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

// The generated half of AppVersion, in the pattern of its siblings (Floor, Showroom, MarketPlan): schema,
// accessors, object helper, serializer and RealmValue operators.
// The current store versions of the app, one per channel.
namespace EvsaVia.OblaDor.Shared.Realm
{
    [Generated, Woven(typeof(AppVersionObjectHelper)), Realms.Preserve(AllMembers = true)]
    public partial class AppVersion : INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Assigned once in the static constructor; the unmanaged accessor reports it as its
        /// ObjectSchema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Stays null until Accessor is first read or SetManagedAccessor assigns one.
        /// </summary>
        private IAppVersionAccessor _accessor;

        /// <summary>
        /// Realm's interfaces get the same lazily created accessor, so reading it through the
        /// interface also creates the unmanaged one if needed.
        /// </summary>
        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Created on first use, so a new object holds its values in memory until SetManagedAccessor
        /// swaps in a managed accessor.
        /// </summary>
        private IAppVersionAccessor Accessor => _accessor ??= new AppVersionUnmanagedAccessor(typeof(AppVersion));

        /// <summary>
        /// Runs once, before the first instance is made or RealmSchema is read, so the schema and
        /// serializer are in place by then.
        /// </summary>
        [Realms.Preserve]
        static AppVersion()
        {
            // Each property pairs a stored name with the managedName the C# code uses, for example
            // "appstore" with AppStore.
            var builder = new ObjectSchema.Builder("AppVersion", ObjectSchema.ObjectType.RealmObject);
            // "_id" is the only primary key and is a non-nullable ObjectId.
            builder.Add(Property.Primitive("_id", RealmValueType.ObjectId, isPrimaryKey: true, indexType: IndexType.None, isNullable: false, managedName: "Id"));
            // "_partition" is non-nullable, while the three channel columns below are nullable, so
            // a channel with no version stores null.
            builder.Add(Property.Primitive("_partition", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "Partition"));
            builder.Add(Property.Primitive("appstore", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "AppStore"));
            builder.Add(Property.Primitive("testflight", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "TestFlight"));
            builder.Add(Property.Primitive("android", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Android"));
            RealmSchema = builder.Build();
            // The serializer is registered together with the schema, so it is available whenever
            // the type has been initialised.
            RealmObjectSerializer.Register(new AppVersionSerializer());
        }

        /// <summary>
        /// These state properties are left out of data-contract and XML serialization because they
        /// describe the object's link to a realm, not its data.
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
        /// The cast throws InvalidCastException if Realm passes an accessor that doesn't implement
        /// IAppVersionAccessor.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IAppVersionAccessor)managedAccessor;
            // The old accessor is kept only to copy its values from; if it was never created,
            // nothing is copied.
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Values set before the object was added are carried into the managed accessor.
            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults, an Id still at default(ObjectId) is not written, which leaves
                // the managed value as it is; without skipDefaults it is always copied.
                if (!skipDefaults || oldAccessor.Id != default(MongoDB.Bson.ObjectId))
                {
                    newAccessor.Id = oldAccessor.Id;
                }

                // The other four values are copied unconditionally, so a null channel string
                // overwrites whatever the managed object held.
                newAccessor.Partition = oldAccessor.Partition;
                newAccessor.AppStore = oldAccessor.AppStore;
                newAccessor.TestFlight = oldAccessor.TestFlight;
                newAccessor.Android = oldAccessor.Android;
            }

            // Handlers attached before the swap were subscribed on the old accessor, so they are
            // subscribed again on the new one to keep firing.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Null means no listener. The public event checks it to decide when to subscribe and
        /// unsubscribe.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler subscribes, so the accessor watches for changes only
                // while someone is listening.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                // Removing the last handler leaves the delegate null, and the accessor then stops
                // watching.
                _propertyChanged -= value;
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// The accessor callback passes the property name explicitly; CallerMemberName only
        /// supplies a default for direct calls.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A Null RealmValue becomes a null AppVersion; any other value is read as a stored
        /// AppVersion object.
        /// </summary>
        public static explicit operator AppVersion(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<AppVersion>();

        /// <summary>
        /// A null instance becomes RealmValue.Null, so null can be compared or stored like any
        /// other value.
        /// </summary>
        public static implicit operator RealmValue(AppVersion val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        /// <summary>
        /// Goes through the RealmValue conversion, so an AppVersion, including null, can be used
        /// directly as a query argument.
        /// </summary>
        public static implicit operator QueryArgument(AppVersion val) => (RealmValue)val;

        /// <summary>
        /// Implements IReflectableType by asking the accessor for the type information.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// Null gives false and the same reference gives true. An InvalidObject equals this one
        /// only once this object is no longer valid. Otherwise the result comes from comparing
        /// accessors.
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
        /// Managed objects hash through the accessor, to match the accessor-based Equals; unmanaged
        /// ones use the reference hash.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppVersionObjectHelper : IRealmObjectHelper
        {
            /// <summary>
            /// Values reach the realm through SetManagedAccessor instead, so this path always
            /// throws.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new AppVersionManagedAccessor();

            public IRealmObjectBase CreateInstance() => new AppVersion();

            /// <summary>
            /// Always reports a primary key, read from whichever accessor the instance currently
            /// has.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IAppVersionAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// Both accessors share this shape, so the class can hold either one behind one field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        internal interface IAppVersionAccessor : IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }

            string Partition { get; set; }

            string AppStore { get; set; }

            string TestFlight { get; set; }

            string Android { get; set; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppVersionManagedAccessor : ManagedAccessor, IAppVersionAccessor
        {
            /// <summary>
            /// Managed accessors read and write by stored name and cast the RealmValue to the
            /// property's type.
            /// </summary>
            public MongoDB.Bson.ObjectId Id
            {
                get => (MongoDB.Bson.ObjectId)GetValue("_id");
                // The primary key goes through SetValueUnique; the unmanaged accessor below
                // rejects "_id" in SetValue.
                set => SetValueUnique("_id", value);
            }

            public string Partition
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public string AppStore
            {
                get => (string)GetValue("appstore");
                set => SetValue("appstore", value);
            }

            public string TestFlight
            {
                get => (string)GetValue("testflight");
                set => SetValue("testflight", value);
            }

            public string Android
            {
                get => (string)GetValue("android");
                set => SetValue("android", value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppVersionUnmanagedAccessor : UnmanagedAccessor, IAppVersionAccessor
        {
            /// <summary>
            /// Reports the static schema even though no realm is involved.
            /// </summary>
            public override ObjectSchema ObjectSchema => AppVersion.RealmSchema;

            /// <summary>
            /// Each setter stores the value and raises a change under the C# name, even when the
            /// value is unchanged.
            /// </summary>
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

            private string _appStore;
            public string AppStore
            {
                get => _appStore;
                set
                {
                    _appStore = value;
                    RaisePropertyChanged("AppStore");
                }
            }

            private string _testFlight;
            public string TestFlight
            {
                get => _testFlight;
                set
                {
                    _testFlight = value;
                    RaisePropertyChanged("TestFlight");
                }
            }

            private string _android;
            public string Android
            {
                get => _android;
                set
                {
                    _android = value;
                    RaisePropertyChanged("Android");
                }
            }

            public AppVersionUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// The switch is keyed by stored name, so "_id" works but "Id" throws
            /// MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "_id" => _id,
                "_partition" => _partition,
                "appstore" => _appStore,
                "testflight" => _testFlight,
                "android" => _android,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
            };

            /// <summary>
            /// Non-key names go through the property setters above, so change notifications still
            /// fire; "_id" and unknown names throw.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        Partition = (string)val;
                        return;
                    case "appstore":
                        AppStore = (string)val;
                        return;
                    case "testflight":
                        TestFlight = (string)val;
                        return;
                    case "android":
                        Android = (string)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Accepts only "_id", the reverse of SetValue, so each property has exactly one setter
            /// path.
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
            /// AppVersion has no list, set or dictionary properties, so all three lookups always
            /// throw.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);

            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class AppVersionSerializer : RealmObjectSerializerBase<AppVersion>
        {
            public override string SchemaName => "AppVersion";

            /// <summary>
            /// Writes all five fields in a fixed order, null channel strings included.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, AppVersion value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.Partition);
                WriteValue(context, args, "appstore", value.AppStore);
                WriteValue(context, args, "testflight", value.TestFlight);
                WriteValue(context, args, "android", value.Android);
                context.Writer.WriteEndDocument();
            }

            protected override AppVersion CreateInstance() => new AppVersion();

            /// <summary>
            /// Unknown field names are skipped rather than rejected, so a document with extra
            /// fields still reads.
            /// </summary>
            protected override void ReadValue(AppVersion instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        // Each known field is read with the BSON serializer for its C# type and
                        // set through the public property.
                        instance.Id = BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "appstore":
                        instance.AppStore = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "testflight":
                        instance.TestFlight = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "android":
                        instance.Android = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// With no array or embedded-document fields there is nothing to read here, so both
            /// hooks do nothing.
            /// </summary>
            protected override void ReadArrayElement(AppVersion instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(AppVersion instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
