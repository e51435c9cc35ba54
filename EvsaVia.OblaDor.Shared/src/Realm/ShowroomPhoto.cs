/*
 * Defines a Realm database object for a showroom photo with eleven stored properties, where each
 * public property only forwards to an accessor. The accessor is either an unmanaged one that keeps
 * values in plain fields before the object belongs to a realm, or a managed one that reads and
 * writes the database by stored field name. The static constructor builds the schema that maps C#
 * names to stored names such as _id and _partition, and it registers a BSON serializer that uses
 * those same names. When Realm takes the object over it calls SetManagedAccessor, which installs
 * the managed accessor, copies values set earlier and moves PropertyChanged listeners across. The
 * nested helper lets Realm create instances and managed accessors and read the primary key.
 */
namespace EvsaVia.OblaDor.Realm
{
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization;
    using PropertyChanged;
    using Realms;
    using Realms.Schema;
    using Realms.Serialization;
    using Realms.Weaving;
    using PreserveAttribute = Realms.PreserveAttribute;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Woven links the class to its helper so Realm can create instances and accessors, and
    /// Preserve keeps every member from being stripped by the linker.
    /// </summary>
    [Generated]
    [Woven(typeof(ShowroomPhotoObjectHelper))]
    [Preserve(AllMembers = true)]
    public class ShowroomPhoto : IRealmObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Primary key stored as _id; DoNotNotify stops the PropertyChanged weaver from adding its
        /// own notification code, because the accessors raise PropertyChanged themselves.
        /// </summary>
        [PrimaryKey]
        [MapTo("_id")]
        [DoNotNotify]
        public ObjectId Id
        {
            get { return Accessor.Id; }
            set { Accessor.Id = value; }
        }

        /// <summary>
        /// Link to a ShowroomVisit stored under _showroomVisit_id; an unmanaged visit assigned here
        /// is added to the realm by SetManagedAccessor when this photo becomes managed.
        /// </summary>
        [MapTo("_showroomVisit_id")]
        [DoNotNotify]
        public EvsaVia.OblaDor.Realm.ShowroomVisit ShowroomVisit
        {
            get { return Accessor.ShowroomVisit; }
            set { Accessor.ShowroomVisit = value; }
        }

        /// <summary>
        /// Kept in the _partition field and declared non-nullable in the schema, so a managed
        /// object needs a non-null value here.
        /// </summary>
        [Required]
        [MapTo("_partition")]
        [DoNotNotify]
        public string BuyerId
        {
            get { return Accessor.BuyerId; }
            set { Accessor.BuyerId = value; }
        }

        /// <summary>
        /// Non-nullable int whose default is 0; SetManagedAccessor skips copying a 0 when
        /// skipDefaults is set.
        /// </summary>
        [MapTo("marketId")]
        [DoNotNotify]
        public int MarketId
        {
            get { return Accessor.MarketId; }
            set { Accessor.MarketId = value; }
        }

        /// <summary>
        /// Required and non-nullable in the schema, unlike the plain string properties below.
        /// </summary>
        [Required]
        [MapTo("exhibitorCoreBrandId")]
        [DoNotNotify]
        public string ExhibitorCoreBrandId
        {
            get { return Accessor.ExhibitorCoreBrandId; }
            set { Accessor.ExhibitorCoreBrandId = value; }
        }

        /// <summary>
        /// Nullable string; a null here is stored as null.
        /// </summary>
        [MapTo("deviceId")]
        [DoNotNotify]
        public string DeviceId
        {
            get { return Accessor.DeviceId; }
            set { Accessor.DeviceId = value; }
        }

        /// <summary>
        /// Stored as a binary Data value and may be null.
        /// </summary>
        [MapTo("ephemeralPhotoData")]
        [DoNotNotify]
        public byte[] EphemeralPhotoData
        {
            get { return Accessor.EphemeralPhotoData; }
            set { Accessor.EphemeralPhotoData = value; }
        }

        /// <summary>
        /// Nullable string stored as photoBlobUrl.
        /// </summary>
        [MapTo("photoBlobUrl")]
        [DoNotNotify]
        public string PhotoBlobUrl
        {
            get { return Accessor.PhotoBlobUrl; }
            set { Accessor.PhotoBlobUrl = value; }
        }

        /// <summary>
        /// Nullable string stored as photoUri.
        /// </summary>
        [MapTo("photoUri")]
        [DoNotNotify]
        public string PhotoUri
        {
            get { return Accessor.PhotoUri; }
            set { Accessor.PhotoUri = value; }
        }

        /// <summary>
        /// Nullable string, but an unmanaged object starts with an empty string here rather than
        /// null.
        /// </summary>
        [MapTo("notes")]
        [DoNotNotify]
        public string Notes
        {
            get { return Accessor.Notes; }
            set { Accessor.Notes = value; }
        }

        /// <summary>
        /// Non-nullable date; an unset unmanaged value is default(DateTimeOffset) and is copied as
        /// is.
        /// </summary>
        [MapTo("timestamp")]
        [DoNotNotify]
        public DateTimeOffset Timestamp
        {
            get { return Accessor.Timestamp; }
            set { Accessor.Timestamp = value; }
        }

        /// <summary>
        /// Filled once by the static constructor; the unmanaged accessor returns it as its
        /// ObjectSchema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>Parameterless constructor required by Realm.</summary>
        public ShowroomPhoto()
        {
        }

        /// <summary>
        /// Runs once before first use, so the schema and serializer exist before any instance or
        /// lookup needs them.
        /// </summary>
        [Preserve]
        static ShowroomPhoto()
        {
            // Every stored name added below must match the MapTo names above and the strings used
            // in the managed and unmanaged accessors, or reads and writes would miss the field.
            var objectSchemaBuilder = new ObjectSchema.Builder("ShowroomPhoto", ObjectSchema.ObjectType.RealmObject);
            // The managedName argument ties each stored name back to the C# property, for example
            // "_id" to Id.
            objectSchemaBuilder.Add(Property.Primitive("_id", RealmValueType.ObjectId, isPrimaryKey: true, indexType: IndexType.None, isNullable: false, managedName: "Id"));
            // An object link to the ShowroomVisit schema rather than a primitive, so it carries no
            // nullable flag here.
            objectSchemaBuilder.Add(Property.Object("_showroomVisit_id", "ShowroomVisit", "ShowroomVisit"));
            // Required strings are declared with isNullable false; the strings without Required
            // use true.
            objectSchemaBuilder.Add(Property.Primitive("_partition", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "BuyerId"));
            objectSchemaBuilder.Add(Property.Primitive("marketId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "MarketId"));
            objectSchemaBuilder.Add(Property.Primitive("exhibitorCoreBrandId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "ExhibitorCoreBrandId"));
            objectSchemaBuilder.Add(Property.Primitive("deviceId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "DeviceId"));
            objectSchemaBuilder.Add(Property.Primitive("ephemeralPhotoData", RealmValueType.Data, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "EphemeralPhotoData"));
            objectSchemaBuilder.Add(Property.Primitive("photoBlobUrl", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "PhotoBlobUrl"));
            objectSchemaBuilder.Add(Property.Primitive("photoUri", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "PhotoUri"));
            objectSchemaBuilder.Add(Property.Primitive("notes", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Notes"));
            objectSchemaBuilder.Add(Property.Primitive("timestamp", RealmValueType.Date, isPrimaryKey: false, indexType: IndexType.None, isNullable: false, managedName: "Timestamp"));
            // Build freezes the list of eleven properties into the schema that Realm reads.
            RealmSchema = objectSchemaBuilder.Build();

            // Registering here lets RealmObjectSerializer look this serializer up by type, the
            // same way ReadValue looks up the ShowroomVisit serializer.
            RealmObjectSerializer.Register(new ShowroomPhotoSerializer());
        }

        /// <summary>
        /// Explicit implementation so Realm code and Equals can reach the accessor without making
        /// it public.
        /// </summary>
        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        private IShowroomPhotoAccessor _accessor;
        /// <summary>
        /// Lazily creates an unmanaged accessor on first use; after SetManagedAccessor stores a
        /// managed one, this always returns that one.
        /// </summary>
        private IShowroomPhotoAccessor Accessor => _accessor ?? (_accessor = new ShowroomPhotoUnmanagedAccessor(typeof(ShowroomPhoto)));

        /// <summary>
        /// All of these state members forward to the current accessor, and IgnoreDataMember and
        /// XmlIgnore keep them out of data-contract and XML serialization.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        [IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;

        [IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Called when the object becomes managed: the new accessor replaces the old one first, and
        /// then the old values are written through the new one.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var accessor = (IShowroomPhotoAccessor)managedAccessor;
            // The previous accessor, usually the unmanaged one, is kept only to read values set
            // before this call.
            var oldAccessor = _accessor;
            _accessor = accessor;

            // Handle any properties set before Realm
            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults an unset Id is not copied; for example a fresh object whose Id
                // was never assigned still has default(ObjectId) and is left alone.
                if (!skipDefaults || oldAccessor.Id != default(MongoDB.Bson.ObjectId)) { accessor.Id = oldAccessor.Id; }
                // A linked visit is added to the same realm with the same update flag before the
                // link is written, so the link points at a managed object; this is skipped when
                // the new accessor has no realm.
                if (oldAccessor.ShowroomVisit != null && accessor.Realm != null) { accessor.Realm.Add(oldAccessor.ShowroomVisit, update: update); }
                accessor.ShowroomVisit = oldAccessor.ShowroomVisit;
                // These properties are copied with no default check, so nulls and default values
                // overwrite whatever the managed accessor held.
                accessor.BuyerId = oldAccessor.BuyerId;
                // A MarketId of 0 counts as unset when skipDefaults is true; for example
                // skipDefaults true and MarketId 0 leaves the stored value unchanged.
                if (!skipDefaults || oldAccessor.MarketId != default(int)) { accessor.MarketId = oldAccessor.MarketId; }
                accessor.ExhibitorCoreBrandId = oldAccessor.ExhibitorCoreBrandId;
                accessor.DeviceId = oldAccessor.DeviceId;
                accessor.EphemeralPhotoData = oldAccessor.EphemeralPhotoData;
                accessor.PhotoBlobUrl = oldAccessor.PhotoBlobUrl;
                accessor.PhotoUri = oldAccessor.PhotoUri;
                accessor.Notes = oldAccessor.Notes;
                accessor.Timestamp = oldAccessor.Timestamp;
            }

            // Listeners attached while unmanaged would otherwise stop hearing changes, so the new
            // accessor is subscribed when any handler exists.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Subscribes to the accessor lazily, so objects with no listeners never register for
        /// change notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler triggers a subscription; later handlers just join the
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
                // Once the last handler is removed the delegate is null, and the accessor
                // subscription is dropped.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// Private delegate that holds the handlers; the public event's add and remove wrap it.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is passed; the
        /// accessors pass explicit names such as "Id".
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            // The accessor calls back RaisePropertyChanged with the changed property's name.
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            Accessor.UnsubscribeFromNotifications();
        }

        /// <summary>
        /// A Null RealmValue converts to a null reference, and any other value is read as a
        /// ShowroomPhoto object.
        /// </summary>
        public static explicit operator ShowroomPhoto(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<ShowroomPhoto>();
        /// <summary>
        /// A null photo becomes RealmValue.Null, the reverse of the conversion above.
        /// </summary>
        public static implicit operator RealmValue(ShowroomPhoto val) => val == null ? RealmValue.Null : RealmValue.Object(val);
        /// <summary>
        /// Goes through the RealmValue conversion, so a photo or null can be passed as a query
        /// argument.
        /// </summary>
        public static implicit operator QueryArgument(ShowroomPhoto val) => (RealmValue)val;

        #region Equality

        /// <summary>
        /// Hidden from editors; lets the accessor supply reflection type information for this
        /// object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // A null argument is never equal, even when this object is invalid.
            if (obj is null)
            {
                return false;
            }

            // The same reference is equal whether managed or not.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An invalid object, for example one that was deleted, compares equal to
            // InvalidObject, and a valid one does not.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            // If either are managed, this will ensure that proxies are never unwrapped.
            return obj is IRealmObjectBase iro && Accessor.Equals(iro.Accessor);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // If unmanaged, return base (which uses reference equality).
            if (!IsManaged)
            {
                // Unmanaged objects hash by reference, so the hash changes once the object becomes
                // managed; don't keep one in a hash set across that change.
                return base.GetHashCode();
            }

            // Managed objects hash through the accessor, consistent with Equals comparing
            // accessors.
            return Accessor.GetHashCode();
        }

        public override string ToString()
        {
            // The text comes from whichever accessor is current.
            return Accessor.ToString();
        }

        #endregion

        /// <summary>
        /// Lets Realm create instances and managed accessors and read primary keys without
        /// reflection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ShowroomPhotoObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Always throws; values move into a managed object through SetManagedAccessor
                // instead.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor()
            {
                // Realm wires this fresh accessor to the stored object; it is later passed to
                // SetManagedAccessor.
                return new ShowroomPhotoManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                // Uses the parameterless constructor, so the new instance starts with an unmanaged
                // accessor until Realm replaces it.
                return new ShowroomPhoto();
            }

            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                // The type always has a primary key, so this returns true and converts the
                // ObjectId to a RealmValue.
                value = ((IShowroomPhotoAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// Every property reads and writes the database by its stored name through ManagedAccessor,
        /// casting to and from RealmValue.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ShowroomPhotoManagedAccessor : ManagedAccessor, IShowroomPhotoAccessor
        {
            public ObjectId Id
            {
                get => (ObjectId)GetValue("_id");
                // The primary key is written with SetValueUnique, which the unmanaged accessor
                // requires and which SetValue rejects there for _id.
                set => SetValueUnique("_id", value);
            }

            public EvsaVia.OblaDor.Realm.ShowroomVisit ShowroomVisit
            {
                get => (EvsaVia.OblaDor.Realm.ShowroomVisit)GetValue("_showroomVisit_id");
                set => SetValue("_showroomVisit_id", value);
            }

            public string BuyerId
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public int MarketId
            {
                // The stored value is non-nullable, so the cast to int is expected to succeed on
                // any value this schema allows.
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public string ExhibitorCoreBrandId
            {
                get => (string)GetValue("exhibitorCoreBrandId");
                set => SetValue("exhibitorCoreBrandId", value);
            }

            public string DeviceId
            {
                get => (string)GetValue("deviceId");
                set => SetValue("deviceId", value);
            }

            public byte[] EphemeralPhotoData
            {
                get => (byte[])GetValue("ephemeralPhotoData");
                set => SetValue("ephemeralPhotoData", value);
            }

            public string PhotoBlobUrl
            {
                get => (string)GetValue("photoBlobUrl");
                set => SetValue("photoBlobUrl", value);
            }

            public string PhotoUri
            {
                get => (string)GetValue("photoUri");
                set => SetValue("photoUri", value);
            }

            public string Notes
            {
                get => (string)GetValue("notes");
                set => SetValue("notes", value);
            }

            public DateTimeOffset Timestamp
            {
                get => (DateTimeOffset)GetValue("timestamp");
                set => SetValue("timestamp", value);
            }
        }

        /// <summary>
        /// Holds values in plain fields before the object is managed and raises PropertyChanged on
        /// every set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ShowroomPhotoUnmanagedAccessor : UnmanagedAccessor, IShowroomPhotoAccessor
        {
            /// <summary>
            /// Returns the static schema so unmanaged objects still report their stored fields.
            /// </summary>
            public override ObjectSchema ObjectSchema => RealmSchema;

            public ObjectId Id
            {
                get { return _id; }

                set
                {
                    _id = value;
                    // Raised on every assignment, even when the new value equals the old one.
                    RaisePropertyChanged("Id");
                }
            }

            public EvsaVia.OblaDor.Realm.ShowroomVisit ShowroomVisit
            {
                get { return _showroomVisit; }

                set
                {
                    _showroomVisit = value;
                    RaisePropertyChanged("ShowroomVisit");
                }
            }

            public string BuyerId
            {
                get { return _buyerId; }

                set
                {
                    _buyerId = value;
                    RaisePropertyChanged("BuyerId");
                }
            }

            public int MarketId
            {
                get { return _marketId; }

                set
                {
                    _marketId = value;
                    RaisePropertyChanged("MarketId");
                }
            }

            public string ExhibitorCoreBrandId
            {
                get { return _exhibitorCoreBrandId; }

                set
                {
                    _exhibitorCoreBrandId = value;
                    RaisePropertyChanged("ExhibitorCoreBrandId");
                }
            }

            public string DeviceId
            {
                get { return _deviceId; }

                set
                {
                    _deviceId = value;
                    RaisePropertyChanged("DeviceId");
                }
            }

            public byte[] EphemeralPhotoData
            {
                get { return _ephemeralPhotoData; }

                set
                {
                    _ephemeralPhotoData = value;
                    RaisePropertyChanged("EphemeralPhotoData");
                }
            }

            public string PhotoBlobUrl
            {
                get { return _photoBlobUrl; }

                set
                {
                    _photoBlobUrl = value;
                    RaisePropertyChanged("PhotoBlobUrl");
                }
            }

            public string PhotoUri
            {
                get { return _photoUri; }

                set
                {
                    _photoUri = value;
                    RaisePropertyChanged("PhotoUri");
                }
            }

            public string Notes
            {
                get { return _notes; }

                set
                {
                    _notes = value;
                    RaisePropertyChanged("Notes");
                }
            }

            public DateTimeOffset Timestamp
            {
                get { return _timestamp; }

                set
                {
                    _timestamp = value;
                    RaisePropertyChanged("Timestamp");
                }
            }

            /// <summary>
            /// Passes the object type to the UnmanagedAccessor base.
            /// </summary>
            public ShowroomPhotoUnmanagedAccessor(Type objectType) : base(objectType) { }

            private ObjectId _id;
            private EvsaVia.OblaDor.Realm.ShowroomVisit _showroomVisit;
            private string _buyerId;
            private int _marketId;
            private string _exhibitorCoreBrandId;
            private string _deviceId;
            private byte[] _ephemeralPhotoData;
            private string _photoBlobUrl;
            private string _photoUri;
            /// <summary>
            /// Notes starts as an empty string, while every other reference field starts as null.
            /// </summary>
            private string _notes = string.Empty;
            private DateTimeOffset _timestamp;

            /// <summary>
            /// Maps stored names to fields, for example "_partition" returns _buyerId; any unknown
            /// name throws MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "_id":
                        return _id;
                    case "_showroomVisit_id":
                        return _showroomVisit;
                    case "_partition":
                        return _buyerId;
                    case "marketId":
                        return _marketId;
                    case "exhibitorCoreBrandId":
                        return _exhibitorCoreBrandId;
                    case "deviceId":
                        return _deviceId;
                    case "ephemeralPhotoData":
                        return _ephemeralPhotoData;
                    case "photoBlobUrl":
                        return _photoBlobUrl;
                    case "photoUri":
                        return _photoUri;
                    case "notes":
                        return _notes;
                    case "timestamp":
                        return _timestamp;
                    default:
                        throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Sets through the properties so PropertyChanged fires, and casts the RealmValue to
            /// each property's type.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        // The primary key can only be set through SetValueUnique.
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_showroomVisit_id":
                        ShowroomVisit = (EvsaVia.OblaDor.Realm.ShowroomVisit)val;
                        break;
                    case "_partition":
                        BuyerId = (string)val;
                        break;
                    case "marketId":
                        MarketId = (int)val;
                        break;
                    case "exhibitorCoreBrandId":
                        ExhibitorCoreBrandId = (string)val;
                        break;
                    case "deviceId":
                        DeviceId = (string)val;
                        break;
                    case "ephemeralPhotoData":
                        EphemeralPhotoData = (byte[])val;
                        break;
                    case "photoBlobUrl":
                        PhotoBlobUrl = (string)val;
                        break;
                    case "photoUri":
                        PhotoUri = (string)val;
                        break;
                    case "notes":
                        Notes = (string)val;
                        break;
                    case "timestamp":
                        Timestamp = (DateTimeOffset)val;
                        break;
                    default:
                        // Any name outside the eleven stored fields throws MissingMemberException.
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// The reverse of SetValue: only "_id" is accepted, and any other name throws
            /// InvalidOperationException.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                Id = (ObjectId)val;
            }

            /// <summary>
            /// The schema has no list, set or dictionary properties, so each collection getter
            /// throws for any name.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);
            }

            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }

        /// <summary>
        /// Converts photos to and from BSON documents using the stored field names, not the C#
        /// names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ShowroomPhotoSerializer : RealmObjectSerializerBase<ShowroomPhoto>
        {
            public override string SchemaName => "ShowroomPhoto";

            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ShowroomPhoto value)
            {
                // Writes each field under its stored name, in the same order as the schema,
                // between the start and end of one document.
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_showroomVisit_id", value.ShowroomVisit);
                WriteValue(context, args, "_partition", value.BuyerId);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "exhibitorCoreBrandId", value.ExhibitorCoreBrandId);
                WriteValue(context, args, "deviceId", value.DeviceId);
                WriteValue(context, args, "ephemeralPhotoData", value.EphemeralPhotoData);
                WriteValue(context, args, "photoBlobUrl", value.PhotoBlobUrl);
                WriteValue(context, args, "photoUri", value.PhotoUri);
                WriteValue(context, args, "notes", value.Notes);
                WriteValue(context, args, "timestamp", value.Timestamp);
                context.Writer.WriteEndDocument();
            }

            /// <summary>
            /// Deserialization starts from an unmanaged instance, and ReadValue fills it field by
            /// field.
            /// </summary>
            protected override ShowroomPhoto CreateInstance() => new ShowroomPhoto();

            /// <summary>
            /// Called once per field name; each known name sets the matching property from the same
            /// BSON reader.
            /// </summary>
            protected override void ReadValue(ShowroomPhoto instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<ObjectId>().Deserialize(context);
                        break;
                    case "_showroomVisit_id":
                        // The link is read through the registered ShowroomVisit serializer's
                        // DeserializeById, not through a BsonSerializer.
                        instance.ShowroomVisit = RealmObjectSerializer.LookupSerializer<EvsaVia.OblaDor.Realm.ShowroomVisit>().DeserializeById(context);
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
                    case "deviceId":
                        instance.DeviceId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "ephemeralPhotoData":
                        instance.EphemeralPhotoData = BsonSerializer.LookupSerializer<byte[]>().Deserialize(context);
                        break;
                    case "photoBlobUrl":
                        instance.PhotoBlobUrl = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "photoUri":
                        instance.PhotoUri = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "notes":
                        instance.Notes = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "timestamp":
                        instance.Timestamp = BsonSerializer.LookupSerializer<DateTimeOffset>().Deserialize(context);
                        break;
                    default:
                        // An unknown field, for example one this schema lacks, is skipped so the
                        // reader moves to the next field.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Left empty because this type has no list or set properties.
            /// </summary>
            protected override void ReadArrayElement(ShowroomPhoto instance, string name, BsonDeserializationContext context)
            {
            }

            /// <summary>
            /// Left empty because this type has no dictionary properties.
            /// </summary>
            protected override void ReadDocumentField(ShowroomPhoto instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }

        /// <summary>
        /// Shared by the managed and unmanaged accessors, so ShowroomPhoto's properties work the
        /// same in both states and SetManagedAccessor can cast to it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        internal interface IShowroomPhotoAccessor : IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }
            EvsaVia.OblaDor.Realm.ShowroomVisit ShowroomVisit { get; set; }
            string BuyerId { get; set; }
            int MarketId { get; set; }
            string ExhibitorCoreBrandId { get; set; }
            string DeviceId { get; set; }
            byte[] EphemeralPhotoData { get; set; }
            string PhotoBlobUrl { get; set; }
            string PhotoUri { get; set; }
            string Notes { get; set; }
            DateTimeOffset Timestamp { get; set; }
        }
    }
}
