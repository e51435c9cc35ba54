/*
 * Defines a Realm object for a channel record: a partition string, several string and integer
 * fields, and a list of CategoryLevel1 items. The same instance can live detached in memory or
 * bound to a Realm database. Every public property forwards to an accessor. A new Channel stores
 * values in an in-memory accessor. When Realm takes the object over, SetManagedAccessor swaps in a
 * database-backed accessor and copies the in-memory values across. The static constructor builds
 * the schema that maps each property to its stored name and registers a BSON serializer that
 * writes and reads those same names.
 */
namespace EvsaVia.OblaDor.Shared.Realm.Category {
    using System;
    using PropertyChanged;
    using MongoDB.Bson;
    using Realms;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Reflection;
    using Realms.Schema;
    using System.Collections;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Realms.Weaving;
    using Realms.Serialization;
    using MongoDB.Bson.Serialization;
    
    /// <summary>
    /// The Woven attribute points Realm at ChannelObjectHelper, which supplies new instances,
    /// database accessors and primary key values for this type.
    /// </summary>
    [Realms.GeneratedAttribute()]
    [Realms.WovenAttribute(typeof(ChannelObjectHelper))]
    [Realms.PreserveAttribute(AllMembers = true)]
    public class Channel : IRealmObject, Realms.IRealmObjectBase, Realms.ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Filled by the static constructor before any instance exists; ChannelUnmanagedAccessor
        /// returns it as its ObjectSchema, so detached objects report the same schema as stored
        /// ones.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema = null;

        /// <summary>
        /// Stays null until Accessor is first read, then holds the in-memory accessor;
        /// SetManagedAccessor later replaces it with the database accessor.
        /// </summary>
        private IChannelAccessor _accessor;

        /// <summary>
        /// Stored as "_id" and marked as the primary key. A managed accessor writes it with
        /// SetValueUnique, and the in-memory accessor's SetValue refuses "_id".
        /// </summary>
        [Realms.MapToAttribute("_id")]
        [Realms.PrimaryKeyAttribute()]
        [PropertyChanged.DoNotNotifyAttribute()]
        public ObjectId Id
        {
            get
            {
                return Accessor.Id;
            }

            set
            {
                Accessor.Id = value;
            }
        }

        /// <summary>
        /// Required, so the schema marks "_partition" as non-nullable even though the C# type is
        /// string.
        /// </summary>
        [Realms.MapToAttribute("_partition")]
        [Realms.RequiredAttribute()]
        [PropertyChanged.DoNotNotifyAttribute()]
        public string Partition
        {
            get
            {
                return Accessor.Partition;
            }

            set
            {
                Accessor.Partition = value;
            }
        }

        /// <summary>
        /// Getter only: the list belongs to the current accessor, so callers add and remove items
        /// rather than assign a new list. Detached, it is a plain List; managed, it is the database
        /// list.
        /// </summary>
        [Realms.MapToAttribute("categories")]
        public IList<CategoryLevel1> Categories
        {
            get
            {
                return Accessor.Categories;
            }
        }

        /// <summary>
        /// DoNotNotify keeps the PropertyChanged library from adding its own notifications here;
        /// changes reach listeners through the accessor subscription made in
        /// SubscribeForNotifications.
        /// </summary>
        [Realms.MapToAttribute("channelCode")]
        [PropertyChanged.DoNotNotifyAttribute()]
        public string ChannelCode
        {
            get
            {
                return Accessor.ChannelCode;
            }

            set
            {
                Accessor.ChannelCode = value;
            }
        }

        /// <summary>
        /// A non-nullable int in the schema, so 0 is its default. With skipDefaults,
        /// SetManagedAccessor does not copy a 0 over the stored value.
        /// </summary>
        [Realms.MapToAttribute("channelId")]
        [PropertyChanged.DoNotNotifyAttribute()]
        public int ChannelId
        {
            get
            {
                return Accessor.ChannelId;
            }

            set
            {
                Accessor.ChannelId = value;
            }
        }

        [Realms.MapToAttribute("channelName")]
        [PropertyChanged.DoNotNotifyAttribute()]
        public string ChannelName
        {
            get
            {
                return Accessor.ChannelName;
            }

            set
            {
                Accessor.ChannelName = value;
            }
        }

        [Realms.MapToAttribute("channelUrl")]
        [PropertyChanged.DoNotNotifyAttribute()]
        public string ChannelUrl
        {
            get
            {
                return Accessor.ChannelUrl;
            }

            set
            {
                Accessor.ChannelUrl = value;
            }
        }

        /// <summary>
        /// Same default rule as ChannelId: a 0 here is skipped when copying with skipDefaults.
        /// </summary>
        [Realms.MapToAttribute("marketId")]
        [PropertyChanged.DoNotNotifyAttribute()]
        public int MarketId
        {
            get
            {
                return Accessor.MarketId;
            }

            set
            {
                Accessor.MarketId = value;
            }
        }

        [Realms.MapToAttribute("siteCode")]
        [PropertyChanged.DoNotNotifyAttribute()]
        public string SiteCode
        {
            get
            {
                return Accessor.SiteCode;
            }

            set
            {
                Accessor.SiteCode = value;
            }
        }

        /// <summary>
        /// Runs once, before the first use of Channel, so RealmSchema and the serializer
        /// registration are in place before any accessor or serializer needs them.
        /// </summary>
        [Realms.PreserveAttribute()]
        static Channel()
        {
            // The schema name "Channel" must match SchemaName in ChannelSerializer and the type
            // name other schemas use to link here.
            var schemaBuilder = new Realms.Schema.ObjectSchema.Builder("Channel", Realms.Schema.ObjectSchema.ObjectType.RealmObject);
            // In each Add, the first argument is the stored name, and managedName ties it to the
            // C# property. The nullability flags decide which fields may hold null: the strings
            // other than "_partition" may, and the ints and Id may not.
            schemaBuilder.Add(Realms.Schema.Property.Primitive("_id", RealmValueType.ObjectId, isPrimaryKey: true, indexType: IndexType.None, isNullable: false, managedName: "Id"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("_partition", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "Partition"));
            // An object list whose target is looked up by the schema name "CategoryLevel1", not by
            // the C# type.
            schemaBuilder.Add(Realms.Schema.Property.ObjectList("categories", "CategoryLevel1", managedName: "Categories"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("channelCode", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "ChannelCode"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("channelId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "ChannelId"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("channelName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "ChannelName"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("channelUrl", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "ChannelUrl"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("marketId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "MarketId"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("siteCode", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "SiteCode"));
            RealmSchema = schemaBuilder.Build();

            // Registering here lets RealmObjectSerializer find a Channel-specific serializer
            // without any other setup.
            Realms.Serialization.RealmObjectSerializer.Register(new ChannelSerializer());
        }

        /// <summary>
        /// Gives Realm the current accessor through the interface while keeping the typed Accessor
        /// private.
        /// </summary>
        Realms.IRealmAccessor Realms.IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Lazy: the first read of any property, even IsManaged, on a fresh instance creates the
        /// in-memory accessor.
        /// </summary>
        private IChannelAccessor Accessor => _accessor ?? (_accessor = new ChannelUnmanagedAccessor(typeof(Channel)));

        /// <summary>
        /// The state properties below are excluded from DataContract and XML serialization, so only
        /// data fields are written.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsManaged => Accessor.IsManaged;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsValid => Accessor.IsValid;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsFrozen => Accessor.IsFrozen;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Realms.Realm Realm => Accessor.Realm;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Realms.Schema.ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Called when Realm binds this object to the database. The new accessor is installed
        /// first, so later reads and the resubscription use it. The old values are then copied
        /// over, but only when a helper is given and an old accessor existed. If no property was
        /// ever touched, there is nothing but defaults to copy.
        /// </summary>
        void Realms.ISettableManagedAccessor.SetManagedAccessor(Realms.IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IChannelAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            if (helper != null && oldAccessor != null)
            {
                // When defaults are not skipped, the stored list is emptied so the copy below
                // replaces it rather than appending to items already in the database.
                if (!skipDefaults)
                {
                    newAccessor.Categories.Clear();
                }

                // With skipDefaults true and Id still at its default value, the stored Id is left
                // as is. In every other case the old Id is written.
                if (!skipDefaults || oldAccessor.Id != default(ObjectId))
                {
                    newAccessor.Id = oldAccessor.Id;
                }
                // String fields are copied without a default check, so a null in memory overwrites
                // the stored value even under skipDefaults.
                newAccessor.Partition = oldAccessor.Partition;
                // Copies each category from the old list into the database list, passing update
                // and skipDefaults through.
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.Categories, newAccessor.Categories, update, skipDefaults);
                newAccessor.ChannelCode = oldAccessor.ChannelCode;
                // Trace: with skipDefaults true, an old ChannelId of 0 leaves the stored value
                // alone, while an old ChannelId of 7 writes 7. With skipDefaults false, the value
                // is always written.
                if (!skipDefaults || oldAccessor.ChannelId != default(int))
                {
                    newAccessor.ChannelId = oldAccessor.ChannelId;
                }
                newAccessor.ChannelName = oldAccessor.ChannelName;
                newAccessor.ChannelUrl = oldAccessor.ChannelUrl;
                if (!skipDefaults || oldAccessor.MarketId != default(int))
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }
                newAccessor.SiteCode = oldAccessor.SiteCode;
            }

            // Listeners added while detached were subscribed on the old accessor, so they are
            // resubscribed on the new one to keep events flowing.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Holds the handlers. Its null state decides when the accessor subscription is opened or
        /// closed.
        /// </summary>
        private event System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Only the first handler opens the accessor subscription, and removing the last one closes
        /// it. The accessor therefore holds at most one callback, however many handlers are
        /// attached.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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
        /// The accessor calls this with the property name it changed. CallerMemberName only fills
        /// the name when it is called without one.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            _propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            // Passes RaisePropertyChanged as the callback, so accessor changes surface as this
            // object's PropertyChanged events.
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            Accessor.UnsubscribeFromNotifications();
        }

        /// <summary>
        /// A RealmValue of type Null becomes a null Channel; any other value is read as a Realm
        /// object. The reverse conversion maps null to RealmValue.Null, and the QueryArgument
        /// conversion goes through RealmValue, so a Channel can be passed straight into a query.
        /// </summary>
        public static explicit operator Channel(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<Channel>();
        public static implicit operator RealmValue(Channel val) => val != null ? RealmValue.Object(val) : RealmValue.Null;
        public static implicit operator QueryArgument(Channel val) => (RealmValue)val;
        /// <summary>
        /// Part of IReflectableType; the accessor supplies the TypeInfo for this instance.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// Checks run in order: null is never equal, the same reference always is, an InvalidObject
        /// equals this only when this is no longer valid, and non-Realm objects are never equal.
        /// Anything left is compared by accessor.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            if (obj is InvalidObject) { return !IsValid; }
            if (!(obj is Realms.IRealmObjectBase robj)) { return false; }

            return Accessor.Equals(robj.Accessor);
        }

        /// <summary>
        /// Managed objects hash through the accessor and detached ones by reference, so an
        /// instance's hash can change once Realm takes it over.
        /// </summary>
        public override int GetHashCode()
        {
            return IsManaged ? Accessor.GetHashCode() : base.GetHashCode();
        }

        public override string ToString() => Accessor.ToString();

        /// <summary>
        /// The parameterless constructor is what ChannelObjectHelper and ChannelSerializer use to
        /// create instances.
        /// </summary>
        public Channel()
        {
        }

        /// <summary>
        /// The helper Realm reaches through the Woven attribute to create instances and database
        /// accessors and to read primary keys.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ChannelObjectHelper : IRealmObjectHelper
        {
            /// <summary>
            /// Always throws InvalidOperationException.
            /// </summary>
            public void CopyToRealm(Realms.IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new System.InvalidOperationException("This method should not be called for source generated classes.");
            }
        
            public ManagedAccessor CreateAccessor()
            {
                return new ChannelManagedAccessor();
            }
        
            public IRealmObjectBase CreateInstance()
            {
                return new Channel();
            }

            /// <summary>
            /// Always returns true because Channel has a primary key. It casts the instance's
            /// accessor, whether detached or managed, to IChannelAccessor and reads Id from it.
            /// </summary>
            public bool TryGetPrimaryKeyValue(Realms.IRealmObjectBase instance, out RealmValue value)
            {
                value = (RealmValue)((IChannelAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// The contract shared by both accessors. Channel's properties talk only to this interface,
        /// so swapping accessors needs no change to them.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        internal interface IChannelAccessor : Realms.IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }

            string Partition { get; set; }

            IList<Category.CategoryLevel1> Categories { get; }

            string ChannelCode { get; set; }

            int ChannelId { get; set; }

            string ChannelName { get; set; }

            string ChannelUrl { get; set; }

            int MarketId { get; set; }

            string SiteCode { get; set; }
        }

        /// <summary>
        /// Each property reads and writes the database by its stored name, so these strings must
        /// match the names used in the static constructor.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ChannelManagedAccessor : ManagedAccessor, IChannelAccessor
        {
            /// <summary>
            /// Cache so that every read of Categories returns the same list object.
            /// </summary>
            private IList<Category.CategoryLevel1> _categories;
            public MongoDB.Bson.ObjectId Id
            {
                get => (MongoDB.Bson.ObjectId)GetValue("_id");
                // The primary key goes through SetValueUnique; SetValue is used for every other
                // field.
                set => SetValueUnique("_id", value);
            }

            public string Partition
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public IList<Category.CategoryLevel1> Categories
            {
                get
                {
                    // Fetched from the database on first use and reused after that.
                    if (_categories == null)
                    {
                        _categories = GetListValue<CategoryLevel1>("categories");
                    }
                    return _categories;
                }
            }

            public string ChannelCode
            {
                get => (string)GetValue("channelCode");
                set => SetValue("channelCode", value);
            }

            public int ChannelId
            {
                get => (int)GetValue("channelId");
                set => SetValue("channelId", value);
            }

            public string ChannelName
            {
                get => (string)GetValue("channelName");
                set => SetValue("channelName", value);
            }

            public string ChannelUrl
            {
                get => (string)GetValue("channelUrl");
                set => SetValue("channelUrl", value);
            }

            public int MarketId
            {
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public string SiteCode
            {
                get => (string)GetValue("siteCode");
                set => SetValue("siteCode", value);
            }
        }

        /// <summary>
        /// Keeps values in plain fields while the object is detached. Each setter raises a change
        /// notification under the C# property name.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ChannelUnmanagedAccessor : UnmanagedAccessor, IChannelAccessor
        {
            public override Realms.Schema.ObjectSchema ObjectSchema => Channel.RealmSchema;

            private MongoDB.Bson.ObjectId _id;

            public MongoDB.Bson.ObjectId Id
            {
                get
                {
                    return _id;
                }

                set
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }

            private string _partition;
            public string Partition
            {
                get
                {
                    return _partition;
                }

                set
                {
                    _partition = value;
                    RaisePropertyChanged("Partition");
                }
            }

            /// <summary>
            /// A plain List, created once and never replaced, so references handed out before
            /// binding stay the same object.
            /// </summary>
            public IList<Category.CategoryLevel1> Categories { get; } = new List<CategoryLevel1>();

            private string _channelCode;
            public string ChannelCode
            {
                get
                {
                    return _channelCode;
                }

                set
                {
                    _channelCode = value;
                    RaisePropertyChanged("ChannelCode");
                }
            }

            private int _channelId;
            public int ChannelId
            {
                get
                {
                    return _channelId;
                }

                set
                {
                    _channelId = value;
                    RaisePropertyChanged("ChannelId");
                }
            }

            private string _channelName;
            public string ChannelName
            {
                get
                {
                    return _channelName;
                }

                set
                {
                    _channelName = value;
                    RaisePropertyChanged("ChannelName");
                }
            }

            private string _channelUrl;
            public string ChannelUrl
            {
                get
                {
                    return _channelUrl;
                }

                set
                {
                    _channelUrl = value;
                    RaisePropertyChanged("ChannelUrl");
                }
            }

            private int _marketId;
            public int MarketId
            {
                get
                {
                    return _marketId;
                }

                set
                {
                    _marketId = value;
                    RaisePropertyChanged("MarketId");
                }
            }

            private string _siteCode;
            public string SiteCode
            {
                get
                {
                    return _siteCode;
                }

                set
                {
                    _siteCode = value;
                    RaisePropertyChanged("SiteCode");
                }
            }

            /// <summary>
            /// The type is passed to the base constructor as given.
            /// </summary>
            public ChannelUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Looks up by stored name, not C# name. For example, GetValue("channelId") returns
            /// ChannelId wrapped as a RealmValue. "categories" is absent here because lists are
            /// read through GetListValue.
            /// </summary>
            public override Realms.RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "_id":
                        return Id;
                    case "_partition":
                        return Partition;
                    case "channelCode":
                        return ChannelCode;
                    case "channelId":
                        return ChannelId;
                    case "channelName":
                        return ChannelName;
                    case "channelUrl":
                        return ChannelUrl;
                    case "marketId":
                        return MarketId;
                    case "siteCode":
                        return SiteCode;
                    default:
                        throw new System.MissingMemberException("The object does not have a gettable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Values arrive as RealmValue and are cast to the field's type before the matching
            /// setter runs, so change notifications still fire.
            /// </summary>
            public override void SetValue(string propertyName, Realms.RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        // The primary key is rejected here so that it is only ever written through
                        // SetValueUnique.
                        throw new System.InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        Partition = (string)val;
                        break;
                    case "channelCode":
                        ChannelCode = (string)val;
                        break;
                    case "channelId":
                        ChannelId = (int)val;
                        break;
                    case "channelName":
                        ChannelName = (string)val;
                        break;
                    case "channelUrl":
                        ChannelUrl = (string)val;
                        break;
                    case "marketId":
                        MarketId = (int)val;
                        break;
                    case "siteCode":
                        SiteCode = (string)val;
                        break;
                    default:
                        throw new System.MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// The mirror of SetValue: only "_id" is accepted, and any other name throws
            /// InvalidOperationException.
            /// </summary>
            public override void SetValueUnique(string propertyName, Realms.RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new System.InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }
                Id = (MongoDB.Bson.ObjectId)val;
            }

            /// <summary>
            /// Returns the same List instance as Categories. A T other than CategoryLevel1 makes
            /// the cast throw InvalidCastException.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName)
            {
                return propertyName switch
                {
                    "categories" => (IList<T>)Categories,
                    _ => throw new System.MissingMemberException("The object does not have a Realm list property with name " + propertyName),
                };
            }

            /// <summary>
            /// Channel has no set properties, so every name throws MissingMemberException.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new System.MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }

            /// <summary>
            /// Channel has no dictionary properties, so every name throws MissingMemberException.
            /// </summary>
            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new System.MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }

        /// <summary>
        /// Writes and reads Channel as a BSON document whose field names are the stored names from
        /// the schema.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ChannelSerializer : RealmObjectSerializerBase<Channel>
        {
            public override string SchemaName => "Channel";

            /// <summary>
            /// Writes each field in schema order inside one document. Categories goes out as an
            /// array through WriteList, and the others as single values.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, Channel value)
            {
                context.Writer.WriteStartDocument();
                this.WriteValue(context, args, "_id", value.Id);
                this.WriteValue(context, args, "_partition", value.Partition);
                this.WriteList(context, args, "categories", value.Categories);
                this.WriteValue(context, args, "channelCode", value.ChannelCode);
                this.WriteValue(context, args, "channelId", value.ChannelId);
                this.WriteValue(context, args, "channelName", value.ChannelName);
                this.WriteValue(context, args, "channelUrl", value.ChannelUrl);
                this.WriteValue(context, args, "marketId", value.MarketId);
                this.WriteValue(context, args, "siteCode", value.SiteCode);
                context.Writer.WriteEndDocument();
            }
        
            /// <summary>
            /// Deserialization starts from a detached Channel, so ReadValue fills its in-memory
            /// accessor.
            /// </summary>
            protected override Channel CreateInstance()
            {
                return new Channel();
            }

            /// <summary>
            /// Unknown field names are skipped with SkipValue rather than treated as errors.
            /// "categories" goes to ReadArray, and ReadArrayElement below appends each element.
            /// </summary>
            protected override void ReadValue(Channel instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        // Assigns through the public setter. On a detached instance this is a
                        // plain field write, so "_id" is not refused here.
                        instance.Id = BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelCode":
                        instance.ChannelCode = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelId":
                        instance.ChannelId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "channelName":
                        instance.ChannelName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelUrl":
                        instance.ChannelUrl = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "siteCode":
                        instance.SiteCode = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "categories":
                        ReadArray(instance, name, context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Appends each decoded CategoryLevel1 to the existing list. Array names other than
            /// "categories" are ignored.
            /// </summary>
            protected override void ReadArrayElement(Channel instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categories":
                        instance.Categories.Add(BsonSerializer.LookupSerializer<CategoryLevel1>().Deserialize(context));
                        break;
                }
            }

            /// <summary>
            /// Does nothing, so any fields passed here are dropped.
            /// </summary>
            protected override void ReadDocumentField(Channel instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
