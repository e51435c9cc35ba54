/*
 * Defines an embedded Realm object that holds two optional dates, fromDate and toDate, and sends
 * every read and write of them through a swappable accessor. A new instance lazily gets an
 * in-memory unmanaged accessor. When Realm manages the object it calls SetManagedAccessor, which
 * swaps in a database-backed accessor and copies the current dates across. The static constructor
 * builds the schema and registers a BSON serializer that writes and reads the two dates as one
 * document. Property-changed handlers are subscribed on whichever accessor is current and are
 * re-attached after the swap.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms;
using Realms.Schema;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using ST = Realms.Schema;
using Realms.Serialization;
using Newtonsoft.Json;
using Realms.Weaving;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Realms.Exceptions;

namespace EvsaVia.OblaDor.Realm
{
    /// <summary>
    /// The Woven attribute names the helper Realm uses to create instances and managed accessors.
    /// As an IEmbeddedObject the period has no primary key and is stored only inside a parent
    /// object.
    /// </summary>
    [Realms.GeneratedAttribute]
    [global::Realms.WovenAttribute(typeof(ConcurrentMarketPeriodObjectHelper))]
    [global::Realms.PreserveAttribute(AllMembers = true)]
    public class ConcurrentMarketPeriod : IEmbeddedObject, global::Realms.IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Stored under the Realm name fromDate. The getter and setter only forward to the current
        /// accessor, so the value lives in memory until the object is managed and in the database
        /// after that. DoNotNotify stops PropertyChanged from injecting its own events, because the
        /// accessor raises them.
        /// </summary>
        [global::Realms.MapToAttribute(@"fromDate")]
        [global::PropertyChanged.DoNotNotify]
        public DateTimeOffset? FromDate { get => Accessor.FromDate; set => Accessor.FromDate = value; }
        
        /// <summary>
        /// Works like FromDate under the name toDate; nothing in this class relates its value to
        /// FromDate.
        /// </summary>
        [global::Realms.MapToAttribute(@"toDate")]
        [global::PropertyChanged.DoNotNotify]
        public DateTimeOffset? ToDate { get => Accessor.ToDate; set => Accessor.ToDate = value; }

        [global::Realms.PreserveAttribute]
        static ConcurrentMarketPeriod()
        {
            // Runs once per type, before the first instance exists. The EmbeddedObject type tells
            // Realm that instances are only stored inside a parent.
            var objectSchemaBuilder = new ObjectSchema.Builder("ConcurrentMarketPeriod", ObjectSchema.ObjectType.EmbeddedObject);
            // The arguments mean a date that is not a primary key, not indexed and nullable
            // (true), mapped to the C# property FromDate.
            objectSchemaBuilder.Add(Property.Primitive("fromDate", global::Realms.RealmValueType.Date, false, IndexType.None, true, "FromDate"));
            objectSchemaBuilder.Add(Property.Primitive("toDate", global::Realms.RealmValueType.Date, false, IndexType.None, true, "ToDate"));
            // Unmanaged accessors return this schema from ObjectSchema, so it must be built before
            // any instance is created, which the static constructor ensures.
            RealmSchema = objectSchemaBuilder.Build();
            // Registration lets Realm's BSON serialization find the serializer defined at the end
            // of this class by its schema name.
            global::Realms.Serialization.RealmObjectSerializer.Register(new ConcurrentMarketPeriodSerializer());
        }
        
        /// <summary>
        /// Null until first use. The Accessor property fills it lazily, and SetManagedAccessor
        /// replaces it.
        /// </summary>
        private IConcurrentMarketPeriodAccessor _accessor;
        global::Realms.IRealmAccessor global::Realms.IRealmObjectBase.Accessor => Accessor;
        
        /// <summary>
        /// Creating the unmanaged accessor on first access lets a freshly constructed period hold
        /// its dates in memory without any database.
        /// </summary>
        private IConcurrentMarketPeriodAccessor Accessor => _accessor ?? (_accessor = new ConcurrentMarketPeriodUnmanagedAccessor(typeof(ConcurrentMarketPeriod)));

        /// <summary>
        /// These Realm-state members are kept out of data-contract and XML serialization, so only
        /// the two dates count as data.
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
        /// For an embedded object this is the owning object, resolved by the accessor.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public global::Realms.IRealmObjectBase Parent => Accessor.GetParent();

        /// <summary>
        /// Called when the object becomes managed. The old accessor is kept so its values can be
        /// copied. For example, an unmanaged period with FromDate set and ToDate null writes those
        /// same two values through the new accessor into the database.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(global::Realms.IRealmAccessor managedAccessor, global::Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IConcurrentMarketPeriodAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // oldAccessor is null when Accessor was never used before, and then no in-memory
            // values exist to copy.
            if (helper != null && oldAccessor != null)
            {
                newAccessor.FromDate = oldAccessor.FromDate;
                newAccessor.ToDate = oldAccessor.ToDate;
            }
            // Handlers added earlier were subscribed on the old accessor, so they are subscribed
            // again on the new one to keep receiving changes.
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
                // Only the first handler subscribes to the accessor, so the accessor holds one
                // callback however many handlers are attached.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                // After the last handler is removed, the accessor subscription is dropped.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }
        
        /// <summary>
        /// The accessor calls this with a property name. The name defaults to the caller's member
        /// name when none is given.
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

        /// <summary>
        /// Explicitly converts a <see cref="RealmValue"/> to the current type. This will throw an exception if the value
        /// is incompatible with the current type.
        /// </summary>
        /// <param name="val">The RealmValue to convert to ConcurrentMarketPeriod.</param>
        /// <returns>The RealmValue converted to ConcurrentMarketPeriod.</returns>
        public static explicit operator ConcurrentMarketPeriod(RealmValue val) => val.Type == RealmValueType.Null ? null : (ConcurrentMarketPeriod)val.AsRealmObject<ConcurrentMarketPeriod>();
        /// <summary>
        /// Implicitly converts a <see cref="ConcurrentMarketPeriod"/> to RealmValue.
        /// </summary>
        /// <param name="val">The ConcurrentMarketPeriod to convert to RealmValue.</param>
        /// <returns>The ConcurrentMarketPeriod converted to RealmValue.</returns>
        public static implicit operator RealmValue(ConcurrentMarketPeriod val) => val == null ? RealmValue.Null : RealmValue.Object(val);
        /// <summary>
        /// Implicitly converts a <see cref="ConcurrentMarketPeriod"/> to <see cref="QueryArgument"/>.
        /// </summary>
        /// <param name="val">The ConcurrentMarketPeriod to convert to QueryArgument.</param>
        /// <returns>The ConcurrentMarketPeriod converted to QueryArgument.</returns>
        public static implicit operator QueryArgument(ConcurrentMarketPeriod val) => (RealmValue)val;

        /// <summary/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current
        /// Realms.RealmObject.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current Realms.RealmObject.</param>
        /// <returns>
        /// True if the specified System.Object is equal to the current Realms.RealmObject;
        /// false otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The checks run in order: null, then the same reference, then InvalidObject, then
            // comparison through the accessor.
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An InvalidObject equals this object only when this object itself is no longer valid.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            IRealmObjectBase iobj = obj as IRealmObjectBase;
            if (iobj == null)
            {
                return false;
            }

            // Two separate wrappers of the same stored object compare equal because their
            // accessors compare equal.
            return Accessor.Equals(iobj.Accessor);
        }

        /// <summary>
        /// Returns a hash code for the current Realms.RealmObject.
        /// </summary>
        /// <returns>A hash code for the current Realms.RealmObject.</returns>
        public override int GetHashCode()
        {
            // An unmanaged object uses its reference hash, which does not change as the dates
            // change. A managed object uses the accessor's hash.
            if (!IsManaged)
            {
                return base.GetHashCode();
            }

            return Accessor.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current Realms.RealmObject.
        /// </summary>
        /// <returns>A string that represents the current Realms.RealmObject.</returns>
        public override string ToString()
        {
            return Accessor.ToString();
        }
        
        /// <summary>
        /// Indicates the schema of this type in the Realm. It can be used to create the initial <see cref="RealmConfiguration"/> or alter an existing one.
        /// </summary>
        /// <example>
        /// <code>
        /// var config = new RealmConfiguration(); // Create the initial config with a schema containing the default schema
        /// config.Schema.Add(ConcurrentMarketPeriod.RealmSchema); // Add the schema of this model to the existing schema
        /// var realm = Realm.GetInstance(config); // Open the Realm with the new schema
        /// </code>
        /// </example>
        public static ObjectSchema RealmSchema;

        #region Extensibility Points

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class ConcurrentMarketPeriodObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new InvalidOperationException("This method should not be called for source generated classes."); // Never called
            }

            public ManagedAccessor CreateAccessor()
            {
                return new ConcurrentMarketPeriodManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new ConcurrentMarketPeriod();
            }

            /// <summary>
            /// Embedded objects have no primary key, so this always reports none, with a Null
            /// value.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }

        /// <summary>
        /// Both accessors implement this contract, which lets the class forward FromDate and ToDate
        /// without knowing whether it is managed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        internal interface IConcurrentMarketPeriodAccessor : global::Realms.IRealmAccessor
        {
            DateTimeOffset? FromDate { get; set; }
            
            DateTimeOffset? ToDate { get; set; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class ConcurrentMarketPeriodManagedAccessor : ManagedAccessor, IConcurrentMarketPeriodAccessor
        {
            /// <summary>
            /// Values are read and written by schema name, so these strings must match the names in
            /// the static constructor.
            /// </summary>
            public DateTimeOffset? FromDate { get => (DateTimeOffset?)GetValue(@"fromDate"); set => SetValue(@"fromDate", value); }

            public DateTimeOffset? ToDate { get => (DateTimeOffset?)GetValue(@"toDate"); set => SetValue(@"toDate", value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class ConcurrentMarketPeriodUnmanagedAccessor : UnmanagedAccessor, IConcurrentMarketPeriodAccessor
        {
            public override ObjectSchema ObjectSchema => ConcurrentMarketPeriod.RealmSchema;

            public DateTimeOffset? FromDate
            {
                get { return _FromDate; }
                // Each set raises a change event named by the C# property, even when the new value
                // equals the old one.
                set { _FromDate = value; RaisePropertyChanged(@"FromDate"); }
            }

            private DateTimeOffset? _FromDate;

            public DateTimeOffset? ToDate
            {
                get { return _ToDate; }
                set { _ToDate = value; RaisePropertyChanged(@"ToDate"); }
            }

            private DateTimeOffset? _ToDate;

            public ConcurrentMarketPeriodUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Looks up by schema name, not C# name. An unknown name such as FromDate throws
            /// MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    @"fromDate" => _FromDate,
                    @"toDate" => _ToDate,
                    _ => throw new MissingMemberException($"The object does not have a gettable Realm property with name {propertyName}"),
                };
            }

            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case @"fromDate":
                        // Going through the property rather than the field also raises the change
                        // event for FromDate.
                        FromDate = val.AsNullableDate();
                        break;
                    case @"toDate":
                        ToDate = val.AsNullableDate();
                        break;
                    default:
                        throw new MissingMemberException($"The object does not have a settable Realm property with name {propertyName}");
                }
            }

            /// <summary>
            /// Only primary key properties can be set with SetValueUnique, and this type has none.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            /// <summary>
            /// The schema has only two date properties, so list, set and dictionary lookups always
            /// throw.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm list property with name {propertyName}");
            }

            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm set property with name {propertyName}");
            }

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm dictionary property with name {propertyName}");
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class ConcurrentMarketPeriodSerializer : RealmObjectSerializerBase<ConcurrentMarketPeriod>
        {
            public override string SchemaName => @"ConcurrentMarketPeriod";

            /// <summary>
            /// Writes one document that holds each date under its schema name, in the same order as
            /// the schema.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ConcurrentMarketPeriod value)
            {
                context.Writer.WriteStartDocument();

                WriteValue(context, args, "fromDate", (DateTimeOffset?)value.FromDate);
                WriteValue(context, args, "toDate", (DateTimeOffset?)value.ToDate);

                context.Writer.WriteEndDocument();
            }

            protected override ConcurrentMarketPeriod CreateInstance() => new ConcurrentMarketPeriod();

            /// <summary>
            /// Fields are matched by schema name. Any other field is skipped so the reader moves on
            /// to the next element. For example, a document with fromDate and note sets FromDate
            /// and ignores note.
            /// </summary>
            protected override void ReadValue(ConcurrentMarketPeriod instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "fromDate":
                        instance.FromDate = global::MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "toDate":
                        instance.ToDate = global::MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// The schema holds no list or nested-document properties, so this method and
            /// ReadDocumentField have nothing to read.
            /// </summary>
            protected override void ReadArrayElement(ConcurrentMarketPeriod instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(ConcurrentMarketPeriod instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
        #endregion
    }
}
