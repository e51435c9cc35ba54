using System;
using System.ComponentModel;
using System.Reflection;
using MongoDB.Bson.Serialization;
using PropertyChanged;
using Realms;
using Realms.Schema;

#pragma warning disable CS8019
#pragma warning disable RLM1606 //"You have defined an EmbeddedObject MarketPlanSchedule, but never foun any property linking to it. If you're migration from Xamarin Forms restriction, you can safely ignore this diagnostics, otherwise it's recommended the embedded object is never instantiated."

namespace EvsaVia.OblaDor.Shared.Realm
{
    [global::Realms.GeneratedAttribute]
    [global::Realms.WovenAttribute(typeof(MarketPlanScheduleObjectHelper))]
    [global::Realms.PreserveAttribute(AllMembers = true)]
    public class MarketPlanSchedule : IEmbeddedObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Defines the schema for the MarketPlanSchedule class.
        /// </summary>
        public static ObjectSchema RealmSchema = null;
        
        private IMarketPlanScheduleAccessor _accessor;
        
        /// <summary>
        /// Gets or sets the value of the AppointmentDateTime property.
        /// </summary>
        [MapTo("dateTime")]
        [DoNotNotify]
        public DateTimeOffset? AppointmentDateTime
        {
            get
            {
                return this.Accessor.AppointmentDateTime;
            }

            set
            {
                this.Accessor.AppointmentDateTime = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the value of the CreatedOn property.
        /// </summary>
        [MapTo("createdOn")]
        [DoNotNotify]
        public DateTimeOffset? CreatedOn
        {
            get
            {
                return this.Accessor.CreatedOn;
            }

            set
            {
                this.Accessor.CreatedOn = value;
            }
        }
        
        /// <summary>
        /// Runs once per type before first use: it builds the schema and registers the BSON
        /// serializer, so both are ready before any instance is created or serialized.
        /// </summary>
        [global::Realms.PreserveAttribute]
        static MarketPlanSchedule()
        {
            // Declared as an embedded object, so it has no primary key and exists only inside a
            // parent object.
            var schemaBuilder = new ObjectSchema.Builder("MarketPlanSchedule", ObjectSchema.ObjectType.EmbeddedObject);
            // The stored name "dateTime" differs from the property name; schema, MapTo and both
            // accessors must use the same stored name or lookups fail.
            schemaBuilder.Add(Property.Primitive("dateTime", RealmValueType.Date, isPrimaryKey: false, indexType: global::Realms.IndexType.None, isNullable: true, managedName: "AppointmentDateTime"));
            schemaBuilder.Add(Property.Primitive("createdOn", RealmValueType.Date, isPrimaryKey: false, indexType: global::Realms.IndexType.None, isNullable: true, managedName: "CreatedOn"));
            RealmSchema = schemaBuilder.Build();
            
            global::Realms.Serialization.RealmObjectSerializer.Register(new MarketPlanScheduleSerializer());
        }

        IRealmAccessor IRealmObjectBase.Accessor => this.Accessor;

        /// <summary>
        /// Created lazily on first use, so a new instance starts unmanaged and holds its values in
        /// memory until Realm swaps in a managed accessor through SetManagedAccessor.
        /// </summary>
        private IMarketPlanScheduleAccessor Accessor => this._accessor ?? (this._accessor = new MarketPlanScheduleUnmanagedAccessor(typeof(MarketPlanSchedule)));

        /// <summary>
        /// Gets a value indicating whether this Realm object has been managed by a Realm.
        /// </summary>
        /// <value><c>true</c> if the object is managed (i.e. IsValid will also be <c>true</c>);
        /// <c>false</c> if it is unmanaged.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public bool IsManaged => this.Accessor.IsManaged;

        /// <summary>
        /// Gets a value indicating whether this Realm object is still valid
        /// to be used.
        /// </summary>
        /// <value><c>true</c> if the object is not managed (i.e. it was never added to a Realm - IsManaged will be false).
        /// Hence a Realm object can be always used while unmanaged.
        /// If the object IS managed then the value of the backing field is obtained through a Realm and it is accessible
        /// In this case (IsManaged == true):
        /// <c>true</c> if the object comes from a Realm that has not been closed; otherwise, <c>false</c> and it cannot be used.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public bool IsValid => this.Accessor.IsValid;

        /// <summary>
        /// Gets a value indicating whether this Realm object is frozen and can no longer be mutated.
        /// </summary>
        /// <value><c>true</c> if the object been frozen by calling <see cref="M:Realms.RealmObjectBase.Freeze``1(``0)" />; for unmanaged objects or live objects, this returns <c>false</c>.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public bool IsFrozen => this.Accessor.IsFrozen;

        /// <summary>
        /// Gets the Realm that manages the object - if any (<see cref="P:Realms.MarketPlanSchedule.IsManaged" />).
        /// </summary>
        /// <value>The Realm managing the object or <c>null</c> for an unmanaged object.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public global::Realms.Realm Realm => this.Accessor.Realm;

        /// <summary>
        /// Gets the object's schema which is a description of the object as used internally by Realm.
        /// </summary>
        /// <value>The description of the Realm class.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public ObjectSchema ObjectSchema => this.Accessor.ObjectSchema;

        /// <summary>
        /// Gets a dynamic API that lets you access the object's properties by string name instead of strong types.
        /// </summary>
        /// <value>A dynamic API that allows you to access the object's properties by name, instead of through the strongly-typed properties.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public DynamicObjectApi DynamicApi => this.Accessor.DynamicApi;

        /// <summary>
        /// Gets the number of objects linking to this object.
        /// </summary>
        /// <value>Returns the number of other objects that link to this one.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public int BacklinksCount => this.Accessor.BacklinksCount;

        /// <summary>
        /// Gets the parent object instance of this embedded object.
        /// </summary>
        /// <value>The parent object instance.</value>
        [global::System.Runtime.Serialization.IgnoreDataMember]
        [global::System.Xml.Serialization.XmlIgnore]
        public IRealmObjectBase Parent => this.Accessor.GetParent();

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Realms.PreserveAttribute(AllMembers = true)]
        private class MarketPlanScheduleObjectHelper : global::Realms.Weaving.IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Source generated classes copy values through SetManagedAccessor, so reaching
                // this method means something went wrong.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor() => new MarketPlanScheduleManagedAccessor();
            
            public IRealmObjectBase CreateInstance() => new MarketPlanSchedule();

            /// <summary>
            /// Embedded objects have no primary key, so this always reports none.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }

        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, global::Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            // The cast throws InvalidCastException if Realm passes an accessor that does not
            // implement IMarketPlanScheduleAccessor.
            var newAccessor = (IMarketPlanScheduleAccessor)managedAccessor;
            var oldAccessor = this._accessor;
            this._accessor = newAccessor;
            
            // Values are copied only when a helper is passed and an earlier accessor existed; this
            // carries values set while the object was unmanaged into the Realm. Without a helper
            // the new accessor keeps whatever the Realm already stores.
            if (helper != null && oldAccessor != null)
            {
                newAccessor.AppointmentDateTime = oldAccessor.AppointmentDateTime;
                newAccessor.CreatedOn = oldAccessor.CreatedOn;
            }

            // Listeners attached before the object became managed were subscribed on the old
            // accessor, so they must be subscribed again on the new one or they stop receiving
            // changes.
            if (this._propertyChanged != null)
            {
                this.SubscribeForNotifications();
            }
        }

        private event PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Subscribes to the accessor only for the first handler, so the accessor holds at
                // most one subscription however many handlers are attached.
                if (this._propertyChanged == null)
                {
                    this.SubscribeForNotifications();
                }

                // Subscription comes before the handler is stored, so the null check above still
                // sees the state before this add.
                this._propertyChanged += value;
            }

            remove
            {
                this._propertyChanged -= value;
                // Unsubscribes only once the last handler is gone; removing a handler that was
                // never added leaves the field null and still unsubscribes.
                if (this._propertyChanged == null)
                {
                    this.UnsubscribeFromNotifications();
                }
            }
        }

        private void RaisePropertyChanged([global::System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            this._propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            this.Accessor.SubscribeForNotifications(this.RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            this.Accessor.UnsubscribeFromNotifications();
        }

        /// <summary>
        /// Explicitly converts a RealmValue to a MarketPlanSchedule.
        /// </summary>
        /// <param name="val">The RealmValue containing the object we want to convert.</param>
        /// <returns>An instance of MarketPlanSchedule or null if the RealmValue is null.</returns>
        public static explicit operator MarketPlanSchedule(RealmValue val) => val.Type == RealmValueType.Null ? null : (MarketPlanSchedule)val.AsRealmObject<MarketPlanSchedule>();
        
        /// <summary>
        /// Implicitly converts a MarketPlanSchedule to a RealmValue.
        /// </summary>
        /// <param name="val">The MarketPlanSchedule.</param>
        /// <returns>A RealmValue containing the object or RealmValue.Null if the instance is null.</returns>
        public static implicit operator RealmValue(MarketPlanSchedule val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        /// <summary>
        /// Implicitly converts a MarketPlanSchedule to a QueryArgument.
        /// </summary>
        /// <param name="val">The MarketPlanSchedule.</param>
        /// <returns>A QueryArgument containing the object.</returns>
        public static implicit operator QueryArgument(MarketPlanSchedule val) => (RealmValue)val;
        
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public global::System.Reflection.TypeInfo GetTypeInfo() => this.Accessor.GetTypeInfo(this);

        /// <summary>
        /// Determines whether the specified Object is equal to the current RealmObject.
        /// </summary>
        /// <param name="obj">The Object to compare with the current RealmObject.</param>
        /// <returns>true if the specified Object is equal to the current RealmObject; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            // This compares references, so two unmanaged instances with equal dates are still
            // unequal.
            if (this == obj)
            {
                return true;
            }

            // An invalid object counts as equal to the invalid-object marker, so a deleted or
            // closed-Realm instance compares equal to it.
            if (obj is global::Realms.InvalidObject)
            {
                return !IsValid;
            }

            if (!(obj is IRealmObjectBase other))
            {
                return false;
            }

            // For managed objects equality is delegated to the accessor, so two wrapper instances
            // backed by the same stored object can compare equal.
            return this.Accessor.Equals(other.Accessor);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:Realms.RealmObjectBase" />.</returns>
        public override int GetHashCode()
        {
            // Unmanaged instances use reference identity, matching Equals; managed instances use
            // the accessor hash so equal managed objects share a hash code. The hash of one
            // instance changes once it becomes managed, so it should not sit in a hash set across
            // that change.
            if (!this.IsManaged)
            {
                return base.GetHashCode();
            }

            return this.Accessor.GetHashCode();
        }
        
        /// <summary>
        /// Returns a string that represents the current RealmObject.
        /// </summary>
        /// <returns>A string that represents the current RealmObject.</returns>
        public override string ToString() => this.Accessor.ToString();
        
        [global::Realms.PreserveAttribute(AllMembers = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        internal interface IMarketPlanScheduleAccessor : global::Realms.IRealmAccessor
        {
            DateTimeOffset? AppointmentDateTime { get; set; }

            DateTimeOffset? CreatedOn { get; set; }
        }

        [global::Realms.PreserveAttribute(AllMembers = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class MarketPlanScheduleManagedAccessor : global::Realms.ManagedAccessor, IMarketPlanScheduleAccessor
        {
            public DateTimeOffset? AppointmentDateTime
            {
                get
                {
                    // Reads go straight to the stored object each time, so the value reflects the
                    // latest state of the Realm rather than a cached copy.
                    return (DateTimeOffset?)this.GetValue("dateTime");
                }
                set
                {
                    this.SetValue("dateTime", value);
                    
                }
            }

            public DateTimeOffset? CreatedOn
            {
                get
                {
                    return (DateTimeOffset?)this.GetValue("createdOn");
                }
                set
                {
                    this.SetValue("createdOn", value);
                    
                }
            }
        }

        [global::Realms.PreserveAttribute(AllMembers = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class MarketPlanScheduleUnmanagedAccessor : global::Realms.UnmanagedAccessor, IMarketPlanScheduleAccessor
        {
            private DateTimeOffset? _appointmentDateTime;

            private DateTimeOffset? _createdOn;

            public override ObjectSchema ObjectSchema => MarketPlanSchedule.RealmSchema;
            public DateTimeOffset? AppointmentDateTime
            {
                get => _appointmentDateTime;
                // Unmanaged setters raise change notifications themselves, since there is no
                // stored object to report changes.
                set { _appointmentDateTime = value; RaisePropertyChanged("AppointmentDateTime"); }
            }
            public DateTimeOffset? CreatedOn
            {
                get => _createdOn;
                set { _createdOn = value; RaisePropertyChanged("CreatedOn"); }
            }
            public MarketPlanScheduleUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            public override RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "dateTime":
                        // Unmanaged lookups use the stored names, not the property names, so
                        // callers pass "dateTime" and "createdOn" here too.
                        return (RealmValue)_appointmentDateTime;
                    case "createdOn":
                        return (RealmValue)_createdOn;
                    // Any other name, including a property name like "AppointmentDateTime", throws
                    // here.
                    default: throw new MissingMemberException($"The object does not have a gettable Realm property with name {propertyName}");
                }
            }
            
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "dateTime":
                        // Goes through the property setter so that setting by name also raises the
                        // change notification.
                        AppointmentDateTime = (DateTimeOffset?)val;
                        return;
                    case "createdOn":
                        CreatedOn = (DateTimeOffset?)val;
                        return;
                    default: throw new MissingMemberException($"The object does not have a settable Realm property with name {propertyName}");
                }
            }

            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                // Neither property is a primary key, so unique setting is never allowed.
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            public override global::System.Collections.Generic.IList<T> GetListValue<T>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm list property with name {propertyName}");
            }

            public override global::System.Collections.Generic.ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm set property with name {propertyName}");
            }

            public override global::System.Collections.Generic.IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm dictionary property with name {propertyName}");
            }
        }
        
        [global::Realms.PreserveAttribute(AllMembers = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class MarketPlanScheduleSerializer : global::Realms.Serialization.RealmObjectSerializerBase<MarketPlanSchedule>
        {
#pragma warning disable CS0618 // Type or member is obsolete
            /// <summary>
            /// The schema name must match the name given to the schema builder so the serializer is
            /// paired with this type.
            /// </summary>
            public override string SchemaName => "MarketPlanSchedule";
#pragma warning restore CS0618 // Type or member is obsolete

            protected override void SerializeValue(global::MongoDB.Bson.Serialization.BsonSerializationContext context, global::MongoDB.Bson.Serialization.BsonSerializationArgs args, MarketPlanSchedule value)
            {
                // Writes both fields even when null, so a round trip keeps null dates as nulls
                // rather than dropping the keys.
                context.Writer.WriteStartDocument();

                WriteValue(context, args, "dateTime", value.AppointmentDateTime);
                WriteValue(context, args, "createdOn", value.CreatedOn);
                context.Writer.WriteEndDocument();
            }

            protected override MarketPlanSchedule CreateInstance() => new MarketPlanSchedule();
            
            protected override void ReadValue(MarketPlanSchedule instance, string name, global::MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                // Field names are matched against the stored names; unknown fields are skipped so
                // documents with extra fields still deserialize.
                switch (name)
                {
                    case "dateTime":
                        // The serializer is looked up on each read; the nullable serializer lets a
                        // BSON null become a null date.
                        instance.AppointmentDateTime = global::MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "createdOn":
                        instance.CreatedOn = global::MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                        default:
                            context.Reader.SkipValue();
                            break;
                    }
            }

            /// <summary>
            /// There are no list or embedded document properties, so array elements and nested
            /// fields are ignored.
            /// </summary>
            protected override void ReadArrayElement(MarketPlanSchedule instance, string name, global::MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(MarketPlanSchedule instance, string name, string fieldName, global::MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }
        }
    }
}
