using MongoDB.Bson.Serialization;
using PropertyChanged;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

#nullable enable

namespace EvsaVia.OblaDor.Realm
{
    [Generated]
    [Woven(typeof(FilterInfoObjectHelper)), Realms.Preserve(AllMembers = true)]
    public class FilterInfo : IEmbeddedObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        public static ObjectSchema RealmSchema;

        private IFilterInfoAccessor _accessor;

        /// <summary>
        /// Gets or sets the DisplayName
        /// </summary>
        [Realms.MapTo("displayName"), Required, DoNotNotify]
        public string DisplayName
        {
            get => Accessor.DisplayName;
            set => Accessor.DisplayName = value;
        }

        /// <summary>
        /// Gets or sets the Items
        /// </summary>
        [Realms.MapTo("items"), Required]
        public IList<string> Items => Accessor.Items;

        [Realms.Preserve]
        static FilterInfo()
        {
            // The type is registered as an embedded object, so it has no primary key and lives
            // only inside a parent object.
            var objectSchemaBuilder = new ObjectSchema.Builder("FilterInfo", ObjectSchema.ObjectType.EmbeddedObject);
            objectSchemaBuilder.Add(Property.Primitive("displayName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "DisplayName"));
            objectSchemaBuilder.Add(Property.PrimitiveList("items", RealmValueType.String, areElementsNullable: false, managedName: "Items"));
            RealmSchema = objectSchemaBuilder.Build();
            // Registering the serializer in the static constructor ties BSON support to the first
            // use of the type; both the schema and the serializer exist before any instance is
            // created.
            RealmObjectSerializer.Register(new FilterInfoSerializer());
        }

        IRealmAccessor IRealmObjectBase.Accessor => this.Accessor;

        /// <summary>
        /// The unmanaged accessor is created lazily on first use, so a plain new FilterInfo()
        /// starts with an empty DisplayName-less, item-less in-memory state until it is added to a
        /// Realm.
        /// </summary>
        private IFilterInfoAccessor Accessor => _accessor ?? (_accessor = new FilterInfoUnmanagedAccessor(typeof(FilterInfo)));

        /// <summary>
        /// Gets a value indicating whether this Realm object is managed by Realm and is attached to a Realm instance.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        /// <summary>
        /// Gets a value indicating whether this object is still valid to be used.
        /// </summary>
        /// <remarks>
        /// Objects can be invalidated by calling <see cref="Realm.Remove(IRealmObjectBase)"/> or if the object has been deleted via a synchronized Realm.
        /// In both of these scenarios, <see cref="IsValid"/> will return <c>false</c> afterwards.
        /// </remarks>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;


        /// <summary>
        /// Gets a value indicating whether this Realm object is frozen.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;


        /// <summary>
        /// Gets the Realm in which the object lives, or <c>null</c> if the object is unmanaged.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;


        /// <summary>
        /// Gets the ObjectSchema which lists the persisted properties for this object.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;


        /// <summary>
        /// Gets an instance of <see cref="Realms.DynamicObjectApi"/> that can be used togain access to features such as Find and Set, that are not available in the statically typed Object Model.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;


        /// <summary>
        /// Gets a dynamic wrapper allowing access to the object backlinks.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        [System.Runtime.Serialization.IgnoreDataMember, XmlIgnore]
        public IRealmObjectBase Parent => Accessor.GetParent();

        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IFilterInfoAccessor)managedAccessor;
            var oldAccessor = _accessor;
            // The accessor is swapped before any copying, so the old unmanaged values are read
            // from oldAccessor while writes go into the Realm-backed one; reading through Accessor
            // here would copy the new object onto itself.
            _accessor = newAccessor;

            // Copying only happens when a helper is supplied and there was a previous accessor; an
            // object that never touched its accessor has nothing to copy, and the managed object
            // keeps whatever the database holds.
            if (helper != null && oldAccessor != null)
            {
                // When skipDefaults is false the managed list is emptied first, so copying yields
                // exactly the unmanaged items rather than appending to existing ones; with
                // skipDefaults true the existing managed items are left in place before
                // PopulateCollection runs.
                if (!skipDefaults)
                {
                    newAccessor.Items.Clear();
                }
                (newAccessor).DisplayName = (oldAccessor).DisplayName;
                (oldAccessor).Items.PopulateCollection((newAccessor).Items, update, skipDefaults);
            }

            // Listeners attached while the object was unmanaged were subscribed on the old
            // accessor, so they must be re-subscribed on the managed accessor or they would stop
            // receiving changes after the object is added.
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
                // Notifications are subscribed only when the first handler is attached, so objects
                // nobody observes never register with the accessor.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                // Unsubscribing happens once the last handler is removed; removing a handler that
                // was never added can also leave the event null and triggers this call.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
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
        /// Explicitly converts a <see cref="RealmValue"/> to a <see cref="FilterInfo"/>.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>A <see cref="FilterInfo"/> stored in the <see cref="RealmValue"/>.</returns>
        /// <exception cref="InvalidCastException">Thrown when the <paramref name="val"/> paramater doesn't hold a <see cref="FilterInfo"/>.</exception>
        public static explicit operator FilterInfo(RealmValue val)
        {
            // A null RealmValue converts to a null reference instead of throwing, matching the
            // implicit conversion below that turns null into RealmValue.Null.
            if (val.Type == RealmValueType.Null)
            {
                return null;
            }

            return val.AsRealmObject<FilterInfo>();
        }

        /// <summary>
        /// Implicitly converts a supported <see cref="RealmValue"/> to a <see cref="FilterInfo"/>.
        /// </summary>
        /// <param name="val">The <see cref="FilterInfo"/> value to convert.</param>
        /// <returns>A <see cref="RealmValue"/> that can be stored in Realm.</returns>
        public static implicit operator RealmValue(FilterInfo val)
        {
            if (val == null)
            {
                return RealmValue.Null;
            }

            return RealmValue.Object(val);
        }

        /// <summary>
        /// Implicitly converts a supported <see cref="RealmValue"/> to a <see cref="FilterInfo"/>.
        /// </summary>
        /// <param name="val">The <see cref="FilterInfo"/> value to convert.</param>
        /// <returns>A <see cref="QueryArgument"/> that can be passed to RQL queries.</returns>
        public static implicit operator QueryArgument(FilterInfo val)
        {
            return (RealmValue)val;
        }

        /// <summary>
        /// Returns an object that describes <see cref="FilterInfo"/>, including information about its properties.
        /// </summary>
        /// <returns>
        /// The <see cref="System.Reflection.TypeInfo"/> that describes <see cref="FilterInfo"/> and its members.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// Checks whether another <see cref="IRealmObjectBase" /> instance is equal to the current instance.
        /// </summary>
        /// <remarks>
        /// Equality works similarly to <see cref="object.ReferenceEquals(object, object)"/>. I.e. it checks whether both variables point to the same object in memory.
        /// To compare property values, use the <see cref="System.Linq.Enumerable.SequenceEqual{TSource}(IEnumerable{TSource}, IEnumerable{TSource})"/> method.
        /// </remarks>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>True if both objects are equal, false otherwise.</returns>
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

            // Comparing with an invalid-object marker is true only when this object has itself
            // been invalidated, for example after deletion.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            if (!(obj is IRealmObjectBase @base))
            {
                return false;
            }

            return Accessor.Equals(@base.Accessor);
        }

        /// <summary>
        /// Gets the hash code for the current instance.
        /// </summary>
        /// <returns>The hash code for the current instance.</returns>
        public override int GetHashCode()
        {
            // Unmanaged instances fall back to reference identity for hashing, while managed ones
            // hash through the accessor so two wrappers of the same stored object agree,
            // consistent with Equals.
            if (!IsManaged)
            {
                return base.GetHashCode();
            }

            return Accessor.GetHashCode();
        }

        /// <summary>
        /// Returns a string representation of the current instance.
        /// </summary>
        /// <returns>A string representation of the current instance.</returns>
        /// <remarks>
        /// This property can also be accessed by calling <see cref="object.ToString"/>, which is especially useful when trying to log or print
        /// an instance of an object in debug mode.
        /// For example <c>logger.LogDebug("Item={Item}", item.ToString());</c>
        /// </remarks>
        public override string ToString()
        {
            return Accessor.ToString();
        }

        public FilterInfo()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class FilterInfoObjectHelper : Realms.Weaving.IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // The generated accessors do the copying in SetManagedAccessor, so this path is
                // not used for this type.
                throw new System.InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor()
            {
                return new FilterInfoManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new FilterInfo();
            }

            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                // Embedded objects have no primary key, so this always reports none.
                value = RealmValue.Null;
                return false;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class FilterInfoManagedAccessor : ManagedAccessor, IFilterInfoAccessor
        {
            public string DisplayName
            {
                get => (string)GetValue("displayName");
                set => SetValue("displayName", value);
            }

            private IList<string> _items;

            public IList<string> Items
            {
                get
                {
                    // The managed list is looked up once and cached, so repeated reads of Items
                    // return the same live list.
                    if (_items == null)
                    {
                        _items = GetListValue<string>("items");
                    }
                    return _items;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class FilterInfoUnmanagedAccessor : UnmanagedAccessor, IFilterInfoAccessor
        {
            private string _displayName;

            public override ObjectSchema ObjectSchema => FilterInfo.RealmSchema;

            public string DisplayName
            {
                get => _displayName;
                set
                {
                    // Every assignment raises a change notification, even when the new value
                    // equals the old one.
                    _displayName = value; RaisePropertyChanged();
                }
            }

            public IList<string> Items { get; } = new List<string>();

            public FilterInfoUnmanagedAccessor(System.Type objectType)
                : base(objectType)
            {
            }

            public override RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "displayName":
                        return DisplayName;
                    default:
                        throw new MissingMemberException($"The object does not have a gettable Realm property with name {propertyName}");
                }
            }

            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "displayName":
                        DisplayName = (string)val;
                        return;
                    default:
                        throw new MissingMemberException($"The object does not have a settable Realm property with name {propertyName}");
                }
            }

            /// <summary>
            /// The type has no primary key, so unique setting is rejected for every property name.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException($"Cannot set the value of an non primary key property with {nameof(SetValueUnique)}");
            }

            public override IList<T> GetListValue<T>(string propertyName)
            {
                switch (propertyName)
                {
                    case "items":
                        // The cast succeeds only for T equal to string; any other element type
                        // throws an InvalidCastException.
                        return (IList<T>)Items;
                    default:
                        throw new MissingMemberException($"The object does not have a Realm list property with name {propertyName}");
                }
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

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class FilterInfoSerializer : RealmObjectSerializerBase<FilterInfo>
        {
            public override string SchemaName => "FilterInfo";

            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, FilterInfo value)
            {
                context.Writer.WriteStartDocument();

                WriteValue(context, args, "displayName", value.DisplayName);
                WriteList(context, args, "items", value.Items);

                context.Writer.WriteEndDocument();
            }

            protected override FilterInfo CreateInstance()
            {
                return new FilterInfo();
            }

            protected override void ReadValue(FilterInfo instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "displayName":
                        // Reading a BSON null here stores null into a property marked as required.
                        instance.DisplayName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        return;
                    case "items":
                        // Array elements are routed back through ReadArrayElement, which appends
                        // to Items; reading into an instance whose list already has entries adds
                        // to them rather than replacing them.
                        ReadArray(instance, name, context);
                        return;
                    default:
                        // Unknown fields are skipped so documents carrying extra fields still
                        // deserialize.
                        context.Reader.SkipValue();
                        return;
                }
            }

            protected override void ReadArrayElement(FilterInfo instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "items":
                        instance.Items.Add(BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        return;
                }
            }

            /// <summary>
            /// FilterInfo has no nested document fields, so there is nothing to read here.
            /// </summary>
            protected override void ReadDocumentField(FilterInfo instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        internal interface IFilterInfoAccessor : IRealmAccessor
        {
            string DisplayName { get; set; }

            IList<string> Items { get; }
        }
    }
}
