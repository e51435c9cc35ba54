/*
 * Defines a registration record stored in a Realm database, with twelve persisted properties whose
 * public getters and setters all forward to an accessor object. A new instance starts with an
 * in-memory unmanaged accessor that keeps values in fields and raises change events. When the SDK
 * calls SetManagedAccessor, the current values are copied into a managed accessor, which reads and
 * writes the database by stored property name. The static RealmSchema declares those names, their
 * types and nullability, and the static constructor registers a BSON serializer that writes and
 * reads the same names. The stored names in the schema, both accessors, the GetValue/SetValue
 * switches and the serializer must be kept identical, or lookups fail with MissingMemberException.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.Collections.Generic;
using PropertyChanged;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System;
using System.Reflection;
using MongoDB.Bson.Serialization;

namespace EvsaVia.OblaDor.Shared.Realm
{
    /// <summary>
    /// Every persisted property below is a thin pass-through to Accessor, so behaviour (plain
    /// field, database read, change event) depends on whether the object is currently unmanaged or
    /// managed.
    /// </summary>
    [Generated]
    [Woven(typeof(UserRegistrationObjectHelper))]
    [Preserve(AllMembers = true)]
    public class UserRegistration : IRealmObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Primary key stored as "_id"; on a managed object, writes go through SetValueUnique
        /// rather than SetValue.
        /// </summary>
        [MapTo("_id")]
        [PrimaryKey]
        [DoNotNotify]
        public ObjectId Id
        {
            // Reading any property goes through Accessor, which creates the unmanaged accessor on
            // first use, so this never sees a null accessor.
            get => Accessor.Id;
            set => Accessor.Id = value;
        }

        /// <summary>
        /// The C# name BuyerId is stored under "_partition"; the schema marks that column
        /// non-nullable, matching Required here.
        /// </summary>
        [Required]
        [MapTo("_partition")]
        [DoNotNotify]
        public string BuyerId
        {
            get => Accessor.BuyerId;
            set => Accessor.BuyerId = value;
        }

        /// <summary>
        /// Nullable string column: the schema entry for "accountName" passes true for nullability.
        /// </summary>
        [MapTo("accountName")]
        [DoNotNotify]
        public string AccountName
        {
            get => Accessor.AccountName;
            set => Accessor.AccountName = value;
        }

        /// <summary>
        /// Plain int stored non-nullable, so an unset value is 0 rather than null.
        /// </summary>
        [MapTo("badgeId")]
        [DoNotNotify]
        public int BadgeId
        {
            get => Accessor.BadgeId;
            set => Accessor.BadgeId = value;
        }

        [MapTo("contactAltId")]
        [DoNotNotify]
        public string ContactAltId
        {
            get => Accessor.ContactAltId;
            set => Accessor.ContactAltId = value;
        }

        [MapTo("firstName")]
        [DoNotNotify]
        public string FirstName
        {
            get => Accessor.FirstName;
            set => Accessor.FirstName = value;
        }

        [MapTo("lastName")]
        [DoNotNotify]
        public string LastName
        {
            get => Accessor.LastName;
            set => Accessor.LastName = value;
        }

        /// <summary>
        /// Required, like BuyerId: the "eventCode" column is one of the four non-nullable ones in
        /// RealmSchema.
        /// </summary>
        [Required]
        [MapTo("eventCode")]
        [DoNotNotify]
        public string EventCode
        {
            get => Accessor.EventCode;
            set => Accessor.EventCode = value;
        }

        /// <summary>
        /// The C# name City differs from the stored name "userCity"; code that queries by stored
        /// name must use "userCity".
        /// </summary>
        [MapTo("userCity")]
        [DoNotNotify]
        public string City
        {
            get => Accessor.City;
            set => Accessor.City = value;
        }

        [MapTo("stateProvince")]
        [DoNotNotify]
        public string StateProvince
        {
            get => Accessor.StateProvince;
            set => Accessor.StateProvince = value;
        }

        [MapTo("postalCode")]
        [DoNotNotify]
        public string PostalCode
        {
            get => Accessor.PostalCode;
            set => Accessor.PostalCode = value;
        }

        /// <summary>
        /// Nullable bool, so three states are stored: true, false and null; an unmanaged instance
        /// starts at false, not null.
        /// </summary>
        [MapTo("activity")]
        [DoNotNotify]
        public bool? Activity
        {
            get => Accessor.Activity;
            set => Accessor.Activity = value;
        }

        #region IRealmObject implementation

        /// <summary>
        /// Lets the Realm SDK create accessors and blank instances of this type and read its
        /// primary key without reflection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class UserRegistrationObjectHelper : IRealmObjectHelper
        {
            public ManagedAccessor CreateAccessor()
            {
                return new UserRegistrationManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new UserRegistration();
            }

            /// <summary>
            /// Always reports success, since every instance has an Id; the cast assumes the
            /// instance's accessor implements IUserRegistrationAccessor and throws
            /// InvalidCastException otherwise.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IUserRegistrationAccessor)instance.Accessor).Id;
                return true;
            }

            /// <summary>
            /// Always throws; copying an unmanaged object's values into the database is done
            /// instead by SetManagedAccessor further down.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }
        }

        /// <summary>
        /// Reads each property with GetValue by stored name and casts the returned RealmValue to
        /// the CLR type; the name strings here must match RealmSchema exactly.
        /// </summary>
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class UserRegistrationManagedAccessor : ManagedAccessor, IUserRegistrationAccessor
        {
            public ObjectId Id
            {
                get => (ObjectId)GetValue("_id");
                // The primary key is written with SetValueUnique, because SetValue refuses "_id"
                // (see the unmanaged SetValue for the same rule).
                set => SetValueUnique("_id", value);
            }

            public string BuyerId
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public string AccountName
            {
                get => (string)GetValue("accountName");
                set => SetValue("accountName", value);
            }

            public int BadgeId
            {
                // Explicit RealmValue-to-int conversion, safe here because the column is declared
                // non-nullable Int.
                get => (int)GetValue("badgeId");
                set => SetValue("badgeId", value);
            }

            public string ContactAltId
            {
                get => (string)GetValue("contactAltId");
                set => SetValue("contactAltId", value);
            }

            public string FirstName
            {
                get => (string)GetValue("firstName");
                set => SetValue("firstName", value);
            }

            public string LastName
            {
                get => (string)GetValue("lastName");
                set => SetValue("lastName", value);
            }

            public string EventCode
            {
                get => (string)GetValue("eventCode");
                set => SetValue("eventCode", value);
            }

            public string City
            {
                get => (string)GetValue("userCity");
                set => SetValue("userCity", value);
            }

            public string StateProvince
            {
                get => (string)GetValue("stateProvince");
                set => SetValue("stateProvince", value);
            }

            public string PostalCode
            {
                get => (string)GetValue("postalCode");
                set => SetValue("postalCode", value);
            }

            public bool? Activity
            {
                // Casting to bool? keeps a stored null as null instead of turning it into false.
                get => (bool?)GetValue("activity");
                set => SetValue("activity", value);
            }
        }

        /// <summary>
        /// Backing store for objects not yet in a realm: each property is a private field, and
        /// every setter raises PropertyChanged with the C# property name, not the stored name.
        /// </summary>
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class UserRegistrationUnmanagedAccessor : UnmanagedAccessor, IUserRegistrationAccessor
        {
            /// <summary>
            /// An unmanaged object reports the static schema declared on the outer class, since it
            /// has no realm to ask.
            /// </summary>
            public override ObjectSchema ObjectSchema => RealmSchema;

            /// <summary>
            /// Starts as the all-default ObjectId; SetManagedAccessor with skipDefaults set leaves
            /// a default Id uncopied.
            /// </summary>
            private ObjectId _id;
            public ObjectId Id
            {
                get => _id;
                set
                {
                    _id = value;
                    // The event carries the C# name "Id", which is what listeners on the outer
                    // object receive.
                    RaisePropertyChanged("Id");
                }
            }

            /// <summary>
            /// Unlike FirstName and the later strings, this field starts as null rather than an
            /// empty string.
            /// </summary>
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

            private string _accountName;
            public string AccountName
            {
                get => _accountName;
                set
                {
                    _accountName = value;
                    RaisePropertyChanged("AccountName");
                }
            }

            /// <summary>
            /// Starts at 0, the value that SetManagedAccessor treats as a default when skipDefaults
            /// is set.
            /// </summary>
            private int _badgeId;
            public int BadgeId
            {
                get => _badgeId;
                set
                {
                    _badgeId = value;
                    RaisePropertyChanged("BadgeId");
                }
            }

            private string _contactAltId;
            public string ContactAltId
            {
                get => _contactAltId;
                set
                {
                    _contactAltId = value;
                    RaisePropertyChanged("ContactAltId");
                }
            }

            /// <summary>
            /// Initialised to string.Empty, so a new unmanaged object returns "" for FirstName
            /// until it is set; the same holds for LastName, EventCode, City, StateProvince and
            /// PostalCode.
            /// </summary>
            private string _firstName = string.Empty;
            public string FirstName
            {
                get => _firstName;
                set
                {
                    _firstName = value;
                    RaisePropertyChanged("FirstName");
                }
            }

            private string _lastName = string.Empty;
            public string LastName
            {
                get => _lastName;
                set
                {
                    _lastName = value;
                    RaisePropertyChanged("LastName");
                }
            }

            private string _eventCode = string.Empty;
            public string EventCode
            {
                get => _eventCode;
                set
                {
                    _eventCode = value;
                    RaisePropertyChanged("EventCode");
                }
            }

            private string _city = string.Empty;
            public string City
            {
                get => _city;
                set
                {
                    _city = value;
                    RaisePropertyChanged("City");
                }
            }

            private string _stateProvince = string.Empty;
            public string StateProvince
            {
                get => _stateProvince;
                set
                {
                    _stateProvince = value;
                    RaisePropertyChanged("StateProvince");
                }
            }

            private string _postalCode = string.Empty;
            public string PostalCode
            {
                get => _postalCode;
                set
                {
                    _postalCode = value;
                    RaisePropertyChanged("PostalCode");
                }
            }

            /// <summary>
            /// Initialised to false, not null; because SetManagedAccessor skips only a null
            /// Activity, this false is still copied when skipDefaults is set.
            /// </summary>
            private bool? _activity = false;
            public bool? Activity
            {
                get => _activity;
                set
                {
                    _activity = value;
                    RaisePropertyChanged("Activity");
                }
            }

            /// <summary>
            /// The type passed is forwarded to the UnmanagedAccessor base; the outer class passes
            /// typeof(UserRegistration).
            /// </summary>
            public UserRegistrationUnmanagedAccessor(Type objectType)
                : base(objectType)
            {
            }

            /// <summary>
            /// Dispatches on the stored name and wraps the matching field in a RealmValue; for
            /// example GetValue("userCity") returns _city, while GetValue("City") falls to the
            /// default arm and throws MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "_id" => _id,
                    "_partition" => _buyerId,
                    "accountName" => _accountName,
                    "badgeId" => _badgeId,
                    "contactAltId" => _contactAltId,
                    "firstName" => _firstName,
                    "lastName" => _lastName,
                    "eventCode" => _eventCode,
                    "userCity" => _city,
                    "stateProvince" => _stateProvince,
                    "postalCode" => _postalCode,
                    "activity" => _activity,
                    _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
                };
            }

            /// <summary>
            /// Routes through the public setters rather than assigning fields, so each change also
            /// raises PropertyChanged; names outside the schema throw MissingMemberException.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    // The primary key is deliberately excluded here so that it can only be
                    // assigned through SetValueUnique.
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        BuyerId = (string)val;
                        break;
                    case "accountName":
                        AccountName = (string)val;
                        break;
                    case "badgeId":
                        BadgeId = (int)val;
                        break;
                    case "contactAltId":
                        ContactAltId = (string)val;
                        break;
                    case "firstName":
                        FirstName = (string)val;
                        break;
                    case "lastName":
                        LastName = (string)val;
                        break;
                    case "eventCode":
                        EventCode = (string)val;
                        break;
                    case "userCity":
                        City = (string)val;
                        break;
                    case "stateProvince":
                        StateProvince = (string)val;
                        break;
                    case "postalCode":
                        PostalCode = (string)val;
                        break;
                    case "activity":
                        Activity = (bool?)val;
                        break;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Mirror of SetValue: only "_id" is accepted, any other name throws, and the value is
            /// assigned through Id so the change event fires.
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
            /// The schema has no list, set or dictionary properties, so this and the two methods
            /// below always throw MissingMemberException.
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

        #endregion

        #region IRealmObject implementation

        /// <summary>
        /// Delegates to the accessor, so an unmanaged object reports RealmSchema and a managed one
        /// reports the schema of the realm it belongs to.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        /// <summary>
        /// Each entry gives stored name, value type, primary-key flag, index type, nullability and
        /// the C# property name; only "_id" is the primary key, and "_id", "_partition", "badgeId"
        /// and "eventCode" are the non-nullable columns, the other eight being nullable.
        /// </summary>
        public static ObjectSchema RealmSchema = new ObjectSchema.Builder("UserRegistration", ObjectSchema.ObjectType.RealmObject)
        {
            Property.Primitive("_id", RealmValueType.ObjectId, true, IndexType.None, false, "Id"),
            Property.Primitive("_partition", RealmValueType.String, false, IndexType.None, false, "BuyerId"),
            Property.Primitive("accountName", RealmValueType.String, false, IndexType.None, true, "AccountName"),
            Property.Primitive("badgeId", RealmValueType.Int, false, IndexType.None, false, "BadgeId"),
            Property.Primitive("contactAltId", RealmValueType.String, false, IndexType.None, true, "ContactAltId"),
            Property.Primitive("firstName", RealmValueType.String, false, IndexType.None, true, "FirstName"),
            Property.Primitive("lastName", RealmValueType.String, false, IndexType.None, true, "LastName"),
            Property.Primitive("eventCode", RealmValueType.String, false, IndexType.None, false, "EventCode"),
            Property.Primitive("userCity", RealmValueType.String, false, IndexType.None, true, "City"),
            Property.Primitive("stateProvince", RealmValueType.String, false, IndexType.None, true, "StateProvince"),
            Property.Primitive("postalCode", RealmValueType.String, false, IndexType.None, true, "PostalCode"),
            Property.Primitive("activity", RealmValueType.Bool, false, IndexType.None, true, "Activity"),
        }.Build();

        /// <summary>
        /// Runs once before the type is first used, so the BSON serializer is registered before any
        /// UserRegistration is serialized.
        /// </summary>
        [Preserve]
        static UserRegistration()
        {
            // Registers the nested serializer with the Realm serialization layer under the type it
            // handles.
            RealmObjectSerializer.Register(new UserRegistrationSerializer());
        }

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Null until first access; afterwards holds either the unmanaged accessor or the managed
        /// one installed by SetManagedAccessor.
        /// </summary>
        private IUserRegistrationAccessor _accessor;

        /// <summary>
        /// Lazy creation means a plain new UserRegistration() is unmanaged, and nothing is
        /// allocated for the accessor until a property or member is first touched.
        /// </summary>
        private IUserRegistrationAccessor Accessor => _accessor ?? (_accessor = new UserRegistrationUnmanagedAccessor(typeof(UserRegistration)));

        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        [IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;

        [IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Installs the managed accessor first and then copies the old accessor's values into it,
        /// so the writes reach the database through the new accessor.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            IUserRegistrationAccessor newAccessor = (IUserRegistrationAccessor)managedAccessor;
            IUserRegistrationAccessor oldAccessor = _accessor;
            _accessor = newAccessor;

            // No copy happens when no helper is passed or when the object never had an accessor,
            // since then there are no earlier values to carry over.
            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults set, only Id, BadgeId and Activity are checked; e.g. BadgeId 0
                // is not written, leaving the managed value as is, while every string property is
                // always copied, null or not.
                if (!skipDefaults || oldAccessor.Id != default) { newAccessor.Id = oldAccessor.Id; }
                newAccessor.BuyerId = oldAccessor.BuyerId;
                newAccessor.AccountName = oldAccessor.AccountName;
                if (!skipDefaults || oldAccessor.BadgeId != default) { newAccessor.BadgeId = oldAccessor.BadgeId; }
                newAccessor.ContactAltId = oldAccessor.ContactAltId;
                newAccessor.FirstName = oldAccessor.FirstName;
                newAccessor.LastName = oldAccessor.LastName;
                newAccessor.EventCode = oldAccessor.EventCode;
                newAccessor.City = oldAccessor.City;
                newAccessor.StateProvince = oldAccessor.StateProvince;
                newAccessor.PostalCode = oldAccessor.PostalCode;
                if (!skipDefaults || oldAccessor.Activity != null) { newAccessor.Activity = oldAccessor.Activity; }
            }

            // Existing listeners were subscribed to the old accessor, so they are re-subscribed to
            // keep receiving changes from the managed one.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Private backing event; the public PropertyChanged wraps it so subscription to the
        /// accessor follows the handler count.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribes to the accessor only when the first handler arrives; a second handler
            // just joins the existing delegate chain.
            add
            {
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            // Once the last handler is removed the delegate becomes null and the accessor
            // subscription is released.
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
        /// Handed to the accessor as the callback in SubscribeForNotifications; CallerMemberName
        /// fills in the property name when none is given.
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

        #endregion

        #region Explicit Interface Conversions

        /// <summary>
        /// A Null RealmValue maps to a null reference; any other value is read as a
        /// UserRegistration object.
        /// </summary>
        public static explicit operator UserRegistration(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<UserRegistration>();

        /// <summary>
        /// The reverse of the operator above: null becomes RealmValue.Null, so a null reference
        /// survives the round trip.
        /// </summary>
        public static implicit operator RealmValue(UserRegistration val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        /// <summary>
        /// Goes through the RealmValue conversion, so an instance or null can be passed straight as
        /// a query argument.
        /// </summary>
        public static implicit operator QueryArgument(UserRegistration val) => (RealmValue)val;

        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// Checks run in order: null, same reference, invalid-object marker, then realm-object
        /// type, and finally value comparison delegated to the accessors.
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

            // Refuse to compare if the managed object is invalid.
            if (obj is InvalidObject)
            {
                // A comparison against the invalid-object marker succeeds only when this object
                // itself is no longer valid.
                return !IsValid;
            }

            //  Objects are equal if they're the same class and both managed or unmanaged...
            if (!(obj is IRealmObjectBase realmObj))
            {
                return false;
            }

            // ...and have the same values
            return Accessor.Equals(realmObj.Accessor);
        }

        /// <summary>
        /// The result depends on IsManaged, so the same instance returns a different hash before
        /// and after it is added to a realm.
        /// </summary>
        public override int GetHashCode()
        {
            // If we're an unmanaged RealmObject, just use the base object hash.
            if (!IsManaged)
            {
                return base.GetHashCode();
            }

            return Accessor.GetHashCode();
        }

        public override string ToString()
        {
            // Text comes from the accessor, so it can differ between the unmanaged and managed
            // states.
            return Accessor.ToString();
        }

        /// <summary>
        /// Shared property surface of both accessors, letting the outer class forward every
        /// property without knowing which accessor it currently holds.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        internal interface IUserRegistrationAccessor : IRealmAccessor
        {
            ObjectId Id { get; set; }

            string BuyerId { get; set; }

            string AccountName { get; set; }

            int BadgeId { get; set; }

            string ContactAltId { get; set; }

            string FirstName { get; set; }

            string LastName { get; set; }

            string EventCode { get; set; }

            string City { get; set; }

            string StateProvince { get; set; }

            string PostalCode { get; set; }

            bool? Activity { get; set; }
        }

        /// <summary>
        /// Converts objects to and from BSON documents, using the same stored names as RealmSchema
        /// for every field.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class UserRegistrationSerializer : RealmObjectSerializerBase<UserRegistration>
        {
            /// <summary>
            /// Must match the name given to ObjectSchema.Builder in RealmSchema.
            /// </summary>
            public override string SchemaName => "UserRegistration";

            /// <summary>
            /// Writes all twelve fields in a fixed order under their stored names, including nulls,
            /// between one start and end of document.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, UserRegistration value)
            {
                context.Writer.WriteStartDocument();

                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.BuyerId);
                WriteValue(context, args, "accountName", value.AccountName);
                WriteValue(context, args, "badgeId", value.BadgeId);
                WriteValue(context, args, "contactAltId", value.ContactAltId);
                WriteValue(context, args, "firstName", value.FirstName);
                WriteValue(context, args, "lastName", value.LastName);
                WriteValue(context, args, "eventCode", value.EventCode);
                WriteValue(context, args, "userCity", value.City);
                WriteValue(context, args, "stateProvince", value.StateProvince);
                WriteValue(context, args, "postalCode", value.PostalCode);
                WriteValue(context, args, "activity", value.Activity);

                context.Writer.WriteEndDocument();
            }

            /// <summary>
            /// Returns an unmanaged object, so ReadValue below fills the unmanaged accessor through
            /// the public setters.
            /// </summary>
            protected override UserRegistration CreateInstance() => new UserRegistration();

            /// <summary>
            /// Maps each stored field name back to its property, deserializing with the BSON
            /// serializer registered for that property's CLR type.
            /// </summary>
            protected override void ReadValue(UserRegistration instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.BuyerId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "accountName":
                        instance.AccountName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "badgeId":
                        instance.BadgeId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "contactAltId":
                        instance.ContactAltId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "firstName":
                        instance.FirstName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "lastName":
                        instance.LastName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "eventCode":
                        instance.EventCode = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "userCity":
                        instance.City = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "stateProvince":
                        instance.StateProvince = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "postalCode":
                        instance.PostalCode = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "activity":
                        // Looks up the nullable-bool serializer so that a stored null is read back
                        // as null rather than false.
                        instance.Activity = BsonSerializer.LookupSerializer<bool?>().Deserialize(context);
                        break;
                    default:
                        // Fields not in the schema are skipped so that extra data in a document
                        // does not stop the rest from being read.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Left empty because the schema has no array properties; this and ReadDocumentField
            /// below do nothing.
            /// </summary>
            protected override void ReadArrayElement(UserRegistration instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(UserRegistration instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
