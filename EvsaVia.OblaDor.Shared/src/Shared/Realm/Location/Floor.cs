/*
 * Floor is an embedded Realm object with five nullable string fields, stored under lower-camel
 * schema names. Each public property forwards to an accessor. Until the object is attached to a
 * realm, that accessor is an in-memory unmanaged one that keeps values in fields. Once attached,
 * `SetManagedAccessor` swaps in a managed accessor that reads and writes by schema name, and
 * copies the pending values across. The static constructor builds the schema and registers a BSON
 * serializer. Change notifications are wired to the current accessor only while at least one
 * `PropertyChanged` handler exists.
 */
namespace EvsaVia.OblaDor.Shared.Realm.Location
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.Serialization;
    using global::System.Xml.Serialization;
    using global::MongoDB.Bson.Serialization;
    using global::Realms;
    using global::Realms.Schema;
    using global::Realms.Serialization;
    using global::Realms.Weaving;

    /// <summary>
    /// Embedded type with no primary key. Floor values live inside a parent object, and `Parent`
    /// and `BacklinksCount` are read through the accessor.
    /// </summary>
    [Generated]
    [Woven(typeof(FloorObjectHelper)), Realms.Preserve(AllMembers = true)]
    public class Floor : global::Realms.IEmbeddedObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, global::System.Reflection.IReflectableType
    {
        /// <summary>
        /// Stays null until first use. `SetManagedAccessor` replaces it with the managed accessor
        /// when the object is attached.
        /// </summary>
        private IFloorAccessor _accessor;

        /// <summary>
        /// Lazily creates an unmanaged accessor, so a plain `new Floor()` can hold values before it
        /// belongs to any realm. `??=` makes sure only one is created per instance until it is
        /// replaced.
        /// </summary>
        private IFloorAccessor Accessor => _accessor ??= new FloorUnmanagedAccessor(typeof(Floor));

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Filled once by the static constructor. The unmanaged accessor returns this same instance
        /// as its `ObjectSchema`.
        /// </summary>
        public static global::Realms.Schema.ObjectSchema RealmSchema;

        [Preserve]
        static Floor()
        {
            // Declared as `EmbeddedObject`, which is why every property below passes
            // `isPrimaryKey: false`.
            var builder = new global::Realms.Schema.ObjectSchema.Builder("Floor", ObjectSchema.ObjectType.EmbeddedObject);
            // The first argument is the stored name and `managedName` is the C# property name.
            // Each of the five fields is a nullable string with no index.
            builder.Add(Realms.Schema.Property.Primitive("bgColor", global::Realms.RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "BgColor"));
            builder.Add(Realms.Schema.Property.Primitive("fontColor", global::Realms.RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "FontColor"));
            builder.Add(Realms.Schema.Property.Primitive("meridianLocationId", global::Realms.RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "MeridianLocationId"));
            builder.Add(Realms.Schema.Property.Primitive("name", global::Realms.RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Name"));
            builder.Add(Realms.Schema.Property.Primitive("number", global::Realms.RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Number"));
            // The schema is built before the serializer is registered, so it exists by the time
            // any Floor is serialized.
            RealmSchema = builder.Build();

            // Registers the BSON serializer so `RealmObjectSerializer` can convert Floor values to
            // and from BSON documents.
            Realms.Serialization.RealmObjectSerializer.Register(new FloorSerializer());
        }

        [EditorBrowsable(EditorBrowsableState.Never), Preserve(AllMembers = true)]
        private class FloorManagedAccessor : ManagedAccessor, IFloorAccessor
        {
            /// <summary>
            /// Casts the `RealmValue` stored under the schema name to string. The key strings must
            /// match the names in the static constructor exactly, or lookups fail.
            /// </summary>
            public string BgColor
            {
                get => (string)GetValue("bgColor");
                set => SetValue("bgColor", value);
            }

            public string FontColor
            {
                get => (string)GetValue("fontColor");
                set => SetValue("fontColor", value);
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

            public string Number
            {
                get => (string)GetValue("number");
                set => SetValue("number", value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Preserve(AllMembers = true)]
        private class FloorUnmanagedAccessor : UnmanagedAccessor, IFloorAccessor
        {
            /// <summary>
            /// Unmanaged instances report the static schema, so schema queries work before the
            /// object is attached.
            /// </summary>
            public override ObjectSchema ObjectSchema => Floor.RealmSchema;

            private string _bgColor;
            public string BgColor
            {
                get => _bgColor;
                set
                {
                    _bgColor = value;
                    // Raises the event with the C# property name ("BgColor"), not the stored name
                    // ("bgColor").
                    RaisePropertyChanged("BgColor");
                }
            }

            private string _fontColor;
            public string FontColor
            {
                get => _fontColor;
                set
                {
                    _fontColor = value;
                    RaisePropertyChanged("FontColor");
                }
            }

            private string _meridianLocationId;
            public string MeridianLocationId
            {
                get => _meridianLocationId;
                set
                {
                    _meridianLocationId = value;
                    RaisePropertyChanged("MeridianLocationId");
                }
            }

            private string _name;
            public string Name
            {
                get => _name;
                set
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }

            private string _number;
            public string Number
            {
                get => _number;
                set
                {
                    _number = value;
                    RaisePropertyChanged("Number");
                }
            }

            public FloorUnmanagedAccessor(global::System.Type objectType)
                : base(objectType)
            {
            }

            /// <summary>
            /// Keys on stored schema names. Each string field converts implicitly to `RealmValue`,
            /// and a null field gives a null `RealmValue`. Any other name, such as "BgColor",
            /// throws `MissingMemberException`.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "bgColor" => _bgColor,
                "fontColor" => _fontColor,
                "meridianLocationId" => _meridianLocationId,
                "name" => _name,
                "number" => _number,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName)
            };

            /// <summary>
            /// Goes through the property setters rather than the fields, so a dynamic set also
            /// raises the change notification. For example, `SetValue("name", "Lobby")` assigns
            /// `Name` and raises "Name".
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "bgColor":
                        BgColor = (string)val;
                        return;
                    case "fontColor":
                        FontColor = (string)val;
                        return;
                    case "meridianLocationId":
                        MeridianLocationId = (string)val;
                        return;
                    case "name":
                        Name = (string)val;
                        return;
                    case "number":
                        Number = (string)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Always throws. Floor has no primary key, so there is never a unique property to set.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            /// <summary>
            /// Floor declares no list, set or dictionary properties, so each of these collection
            /// getters always throws.
            /// </summary>
            public override global::System.Collections.Generic.IList<T> GetListValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);

            public override global::System.Collections.Generic.ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override global::System.Collections.Generic.IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Preserve(AllMembers = true)]
        private class FloorObjectHelper : global::Realms.Weaving.IRealmObjectHelper
        {
            /// <summary>
            /// Always throws. Values reach a managed object through `SetManagedAccessor` instead.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            /// <summary>
            /// Creates the accessor that `SetManagedAccessor` later receives when a Floor becomes
            /// managed.
            /// </summary>
            public ManagedAccessor CreateAccessor()
            {
                return new FloorManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new Floor();
            }

            /// <summary>
            /// Always reports no key: `value` is `RealmValue.Null` and the result is false,
            /// matching the schema's lack of a primary key.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }

        /// <summary>
        /// Shared contract for both accessors, so the public properties work the same whether the
        /// object is managed or not.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Preserve(AllMembers = true)]
        internal interface IFloorAccessor : IRealmAccessor
        {
            string BgColor { get; set; }

            string FontColor { get; set; }

            string MeridianLocationId { get; set; }

            string Name { get; set; }

            string Number { get; set; }
        }

        /// <summary>
        /// `MapTo` ties the property to the stored name. Notifications come from the accessor path,
        /// not from the setter itself.
        /// </summary>
        [MapTo("bgColor"), PropertyChanged.DoNotNotify]
        public string BgColor
        {
            get => Accessor.BgColor;
            set => Accessor.BgColor = value;
        }

        [MapTo("fontColor"), PropertyChanged.DoNotNotify]
        public string FontColor
        {
            get => Accessor.FontColor;
            set => Accessor.FontColor = value;
        }

        [MapTo("meridianLocationId"), PropertyChanged.DoNotNotify]
        public string MeridianLocationId
        {
            get => Accessor.MeridianLocationId;
            set => Accessor.MeridianLocationId = value;
        }

        [MapTo("name"), PropertyChanged.DoNotNotify]
        public string Name
        {
            get => Accessor.Name;
            set => Accessor.Name = value;
        }

        [MapTo("number"), PropertyChanged.DoNotNotify]
        public string Number
        {
            get => Accessor.Number;
            set => Accessor.Number = value;
        }

        /// <summary>
        /// These realm-state members are excluded from XML and data-contract serialization. Each
        /// one simply reads the current accessor.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public bool IsManaged => Accessor.IsManaged;

        [XmlIgnore, IgnoreDataMember]
        public bool IsValid => Accessor.IsValid;

        [XmlIgnore, IgnoreDataMember]
        public bool IsFrozen => Accessor.IsFrozen;

        [XmlIgnore, IgnoreDataMember]
        public global::Realms.Realm Realm => Accessor.Realm;

        [XmlIgnore, IgnoreDataMember]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [XmlIgnore, IgnoreDataMember]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [XmlIgnore, IgnoreDataMember]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Resolved through the accessor, so it reflects whatever object the embedded Floor is
        /// attached under.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnore, global::System.Runtime.Serialization.IgnoreDataMember] public global::Realms.IRealmObjectBase Parent => Accessor.GetParent();

        /// <summary>
        /// The new accessor is stored before values are copied. Afterwards, the property getters
        /// and setters use the managed store.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IFloorAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Copies only when a helper is given and an earlier accessor existed. For example,
            // `new Floor { Name = "Lobby" }` creates an unmanaged accessor holding "Lobby", which
            // is written into the managed accessor here. If no property was ever touched,
            // `oldAccessor` is null and nothing is copied.
            if (helper is not null && oldAccessor is not null)
            {
                newAccessor.BgColor = oldAccessor.BgColor;
                newAccessor.FontColor = oldAccessor.FontColor;
                newAccessor.MeridianLocationId = oldAccessor.MeridianLocationId;
                newAccessor.Name = oldAccessor.Name;
                newAccessor.Number = oldAccessor.Number;

            }

            // Subscriptions belonged to the old accessor. Existing listeners are re-subscribed so
            // they keep receiving changes from the new one.
            if (_propertyChanged is not null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Backing delegate. Whether it is null decides whether the accessor is subscribed.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Subscribes to the accessor only when the first handler is added, and unsubscribes when
        /// the last one is removed. This avoids keeping notifications open with no listeners.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_propertyChanged is null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                // The handler is removed first, so the null check sees whether any listeners
                // remain.
                _propertyChanged -= value;
                if (_propertyChanged is null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// `CallerMemberName` fills in the calling member's name when no name is passed. The
        /// accessor passes an explicit name when it reports changes.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);
        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A null-typed `RealmValue` becomes a null Floor. Any other value is read as a realm
        /// object of type Floor.
        /// </summary>
        public static explicit operator Floor(global::Realms.RealmValue val) => (val.Type == global::Realms.RealmValueType.Null) ? null : val.AsRealmObject<Floor>();
        /// <summary>
        /// The mirror of the explicit operator: a null Floor maps to `RealmValue.Null`, otherwise
        /// the object is wrapped.
        /// </summary>
        public static implicit operator global::Realms.RealmValue(Floor val) => val == null ? global::Realms.RealmValue.Null : global::Realms.RealmValue.Object(val);
        /// <summary>
        /// Lets a Floor be passed directly as a query argument by converting it to `RealmValue`
        /// first.
        /// </summary>
        public static implicit operator global::Realms.QueryArgument(Floor val) => (global::Realms.RealmValue)val;

        /// <summary>
        /// Reflection over this object is answered by the accessor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public global::System.Reflection.TypeInfo GetTypeInfo() => this.Accessor.GetTypeInfo(this);

        /// <summary>
        /// Null is never equal and the same reference is always equal. An `InvalidObject` counts as
        /// equal only when this Floor is no longer valid. Any other realm object is compared by
        /// accessor.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj is global::Realms.InvalidObject)
            {
                return !this.IsValid;
            }

            return !(obj is not global::Realms.IRealmObjectBase realmObj) && Accessor.Equals(realmObj.Accessor);
        }

        /// <summary>
        /// Unmanaged Floors use reference-based hashing. Managed ones hash through the accessor,
        /// which `Equals` also compares.
        /// </summary>
        public override int GetHashCode()
        {
            if (!this.IsManaged)
            {
                return base.GetHashCode();
            }

            return Accessor.GetHashCode();
        }

        /// <summary>
        /// Text form comes from the accessor, so it changes when the object becomes managed.
        /// </summary>
        public override string ToString() => Accessor.ToString();

        /// <summary>
        /// Registered by the static constructor. It reads and writes Floor as a BSON document under
        /// the schema name "Floor".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Preserve(AllMembers = true)]
        private class FloorSerializer : RealmObjectSerializerBase<Floor>
        {
            public override string SchemaName => "Floor";

            /// <summary>
            /// Writes one document with the five fields, using the stored names in a fixed order. A
            /// null field is handed to `WriteValue` like any other value.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, Floor value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "bgColor", value.BgColor);
                WriteValue(context, args, "fontColor", value.FontColor);
                WriteValue(context, args, "meridianLocationId", value.MeridianLocationId);
                WriteValue(context, args, "name", value.Name);
                WriteValue(context, args, "number", value.Number);
                context.Writer.WriteEndDocument();
            }

            protected override Floor CreateInstance() => new Floor();

            /// <summary>
            /// Each known stored name is deserialized as a string and set through the public
            /// property, so it goes to the current accessor. Unknown fields are skipped so the
            /// reader moves past their values.
            /// </summary>
            protected override void ReadValue(Floor instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "bgColor":
                        instance.BgColor = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "fontColor":
                        instance.FontColor = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "meridianLocationId":
                        instance.MeridianLocationId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "name":
                        instance.Name = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "number":
                        instance.Number = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Floor has no array or nested-document fields, so these reads do nothing.
            /// </summary>
            protected override void ReadArrayElement(Floor instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(Floor instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
