/*
 * ContactInfo is an embedded Realm object that holds seventeen nullable string fields: a postal
 * address, phone and SMS numbers, two emails and several social-media URLs. Every public property
 * reads and writes through one accessor held in `_accessor`. Before the object is attached to a
 * realm, a lazily created unmanaged accessor keeps the values in private fields. When Realm calls
 * SetManagedAccessor, a managed accessor that reads and writes the stored object by property name
 * replaces it, and the cached values are copied across. The static constructor builds the schema
 * and registers a BSON serializer that uses the same stored names, and change notifications follow
 * whichever accessor is current.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using EvsaVia.OblaDor;

using MongoDB.Bson.Serialization;

using Realms;
using Realms.Schema;
using Realms.Serialization;

namespace EvsaVia.OblaDor.Realm
{
    /// <summary>
    /// Embedded in a parent object, with no primary key of its own. The Woven attribute names
    /// ContactInfoObjectHelper, which Realm uses to create instances and managed accessors of this
    /// type.
    /// </summary>
    [Generated]
    [Woven(typeof(ContactInfoObjectHelper))]
    [Realms.Preserve(AllMembers = true)]
    public class ContactInfo : IEmbeddedObject, INotifyPropertyChanged, IReflectableType
    {
        #region Schema Section

        /// <summary>
        /// Assigned once by the static constructor. The unmanaged accessor also returns it as its
        /// ObjectSchema, so attached and detached instances report the same schema.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema;

        /// <summary>
        /// A static constructor runs once, before the first use of the type. So the schema exists
        /// and the serializer is registered before any instance is created or any static member is
        /// read.
        /// </summary>
        [Realms.Preserve]
        static ContactInfo()
        {
            // EmbeddedObject means instances live only inside a parent object. That is why
            // TryGetPrimaryKeyValue below always reports that there is no key.
            var builder = new Realms.Schema.ObjectSchema.Builder("ContactInfo", Realms.Schema.ObjectSchema.ObjectType.EmbeddedObject);
            // Each entry pairs the stored camelCase name with the C# property name, with no
            // primary key, no index and nullable set to true. The stored name must match the MapTo
            // attribute, the strings in both accessors and the serializer cases, or reads and
            // writes of that field miss each other.
            builder.Add(Realms.Schema.Property.Primitive("city", RealmValueType.String, false, IndexType.None, true, "City"));
            builder.Add(Realms.Schema.Property.Primitive("contactName", RealmValueType.String, false, IndexType.None, true, "ContactName"));
            builder.Add(Realms.Schema.Property.Primitive("country", RealmValueType.String, false, IndexType.None, true, "Country"));
            builder.Add(Realms.Schema.Property.Primitive("email", RealmValueType.String, false, IndexType.None, true, "Email"));
            builder.Add(Realms.Schema.Property.Primitive("facebookUrl", RealmValueType.String, false, IndexType.None, true, "FacebookUrl"));
            builder.Add(Realms.Schema.Property.Primitive("instagramUrl", RealmValueType.String, false, IndexType.None, true, "InstagramUrl"));
            builder.Add(Realms.Schema.Property.Primitive("pinterestUrl", RealmValueType.String, false, IndexType.None, true, "PinterestUrl"));
            builder.Add(Realms.Schema.Property.Primitive("postalCode", RealmValueType.String, false, IndexType.None, true, "PostalCode"));
            builder.Add(Realms.Schema.Property.Primitive("snapchatUrl", RealmValueType.String, false, IndexType.None, true, "SnapchatUrl"));
            builder.Add(Realms.Schema.Property.Primitive("stateProvince", RealmValueType.String, false, IndexType.None, true, "StateProvince"));
            builder.Add(Realms.Schema.Property.Primitive("streetAddress1", RealmValueType.String, false, IndexType.None, true, "StreetAddress1"));
            builder.Add(Realms.Schema.Property.Primitive("streetAddress2", RealmValueType.String, false, IndexType.None, true, "StreetAddress2"));
            builder.Add(Realms.Schema.Property.Primitive("telephone", RealmValueType.String, false, IndexType.None, true, "Telephone"));
            builder.Add(Realms.Schema.Property.Primitive("twitterUrl", RealmValueType.String, false, IndexType.None, true, "TwitterUrl"));
            builder.Add(Realms.Schema.Property.Primitive("youtubeUrl", RealmValueType.String, false, IndexType.None, true, "YoutubeUrl"));
            // The last two entries break the alphabetical order of the rest; the builder keeps
            // them in the order they are added.
            builder.Add(Realms.Schema.Property.Primitive("smsNumber", RealmValueType.String, false, IndexType.None, true, "SmsNumber"));
            builder.Add(Realms.Schema.Property.Primitive("secondaryEmail", RealmValueType.String, false, IndexType.None, true, "SecondaryEmail"));
            // Build must finish before the serializer is registered, because the serializer and
            // the accessors both rely on RealmSchema being set.
            RealmSchema = builder.Build();
            // Registers the BSON serializer for ContactInfo. Because this sits in the static
            // constructor, it happens once per application domain, however many instances are
            // created.
            RealmObjectSerializer.Register(new ContactInfoSerializer());
        }

        #endregion //Schema Section

        #region Properties Section

        /// <summary>
        /// MapTo ties the property to the stored name "city". DoNotNotify opts the property out of
        /// automatic change notification, because the accessor raises change events itself.
        /// </summary>
        [MapTo("city")]
        [PropertyChanged.DoNotNotify]
        public string City
        {
            // The first read through Accessor on a fresh instance creates the unmanaged accessor,
            // so a new object returns null here rather than throwing.
            get => Accessor.City;
            // Writes go to whichever accessor is current. Before attachment the value lives in a
            // field of the unmanaged accessor; afterwards it goes straight to the realm.
            set => Accessor.City = value;
        }

        [MapTo("contactName")]
        [PropertyChanged.DoNotNotify]
        public string ContactName
        {
            get => Accessor.ContactName;
            set => Accessor.ContactName = value;
        }

        [MapTo("country")]
        [PropertyChanged.DoNotNotify]
        public string Country
        {
            get => Accessor.Country;
            set => Accessor.Country = value;
        }

        [MapTo("email")]
        [PropertyChanged.DoNotNotify]
        public string Email
        {
            get => Accessor.Email;
            set => Accessor.Email = value;
        }

        [MapTo("facebookUrl")]
        [PropertyChanged.DoNotNotify]
        public string FacebookUrl
        {
            get => Accessor.FacebookUrl;
            set => Accessor.FacebookUrl = value;
        }

        [MapTo("instagramUrl")]
        [PropertyChanged.DoNotNotify]
        public string InstagramUrl
        {
            get => Accessor.InstagramUrl;
            set => Accessor.InstagramUrl = value;
        }

        [MapTo("pinterestUrl")]
        [PropertyChanged.DoNotNotify]
        public string PinterestUrl
        {
            get => Accessor.PinterestUrl;
            set => Accessor.PinterestUrl = value;
        }

        [MapTo("postalCode")]
        [PropertyChanged.DoNotNotify]
        public string PostalCode
        {
            get => Accessor.PostalCode;
            set => Accessor.PostalCode = value;
        }

        [MapTo("snapchatUrl")]
        [PropertyChanged.DoNotNotify]
        public string SnapchatUrl
        {
            get => Accessor.SnapchatUrl;
            set => Accessor.SnapchatUrl = value;
        }

        [MapTo("stateProvince")]
        [PropertyChanged.DoNotNotify]
        public string StateProvince
        {
            get => Accessor.StateProvince;
            set => Accessor.StateProvince = value;
        }

        [MapTo("streetAddress1")]
        [PropertyChanged.DoNotNotify]
        public string StreetAddress1
        {
            // StreetAddress1 and StreetAddress2 are independent nullable fields, and nothing here
            // requires the first to be set before the second.
            get => Accessor.StreetAddress1;
            set => Accessor.StreetAddress1 = value;
        }

        [MapTo("streetAddress2")]
        [PropertyChanged.DoNotNotify]
        public string StreetAddress2
        {
            get => Accessor.StreetAddress2;
            set => Accessor.StreetAddress2 = value;
        }

        [MapTo("telephone")]
        [PropertyChanged.DoNotNotify]
        public string Telephone
        {
            get => Accessor.Telephone;
            set => Accessor.Telephone = value;
        }

        [MapTo("twitterUrl")]
        [PropertyChanged.DoNotNotify]
        public string TwitterUrl
        {
            get => Accessor.TwitterUrl;
            set => Accessor.TwitterUrl = value;
        }

        [MapTo("youtubeUrl")]
        [PropertyChanged.DoNotNotify]
        public string YoutubeUrl
        {
            get => Accessor.YoutubeUrl;
            set => Accessor.YoutubeUrl = value;
        }

        /// <summary>
        /// The SMS number is stored separately from Telephone, so the two can hold different values
        /// or either can be null.
        /// </summary>
        [MapTo("smsNumber")]
        [PropertyChanged.DoNotNotify]
        public string SmsNumber
        {
            get => Accessor.SmsNumber;
            set => Accessor.SmsNumber = value;
        }

        [MapTo("secondaryEmail")]
        [PropertyChanged.DoNotNotify]
        public string SecondaryEmail
        {
            get => Accessor.SecondaryEmail;
            set => Accessor.SecondaryEmail = value;
        }

        #endregion //Properties Section

        #region Accessor Section

        /// <summary>
        /// Null until first use. It then holds an unmanaged accessor, and SetManagedAccessor later
        /// replaces that with the managed one. All property reads and writes go through this single
        /// reference.
        /// </summary>
        private IContactInfoAccessor _accessor;

        /// <summary>
        /// Explicit interface implementation, so Realm code that sees only IRealmObjectBase reaches
        /// the same accessor instance.
        /// </summary>
        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        private IContactInfoAccessor Accessor
        {
            // The ??= creates the unmanaged accessor on first access only. Later calls return the
            // same instance, so values set before attachment are not lost.
            get => _accessor ??= new ContactInfoUnmanagedAccessor(typeof(ContactInfo));
        }

        /// <summary>
        /// IgnoreDataMember and XmlIgnore keep these realm-state properties out of data-contract
        /// and XML serialization, so only the contact fields are written.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        /// <summary>
        /// Read from the accessor each time, so the result can change after the object becomes
        /// managed.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        /// <summary>
        /// Forwarded to the current accessor, so it reflects the realm the object belongs to once
        /// it is managed.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;

        [IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        /// <summary>
        /// Forwarded to the accessor, like the other state properties.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Calls GetParent on the accessor each time, so the result reflects the current accessor.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public IRealmObjectBase Parent => Accessor.GetParent();

        /// <summary>
        /// Realm calls this when the object becomes managed. The new accessor is installed first,
        /// so the copy below writes into the realm. If no helper is given, or the object was never
        /// touched and has no old accessor, nothing is copied and the stored values stay as the
        /// realm has them.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            // A direct cast, so a managed accessor that does not implement IContactInfoAccessor
            // throws InvalidCastException here, before `_accessor` is changed.
            var newAccessor = (IContactInfoAccessor) managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Copy the cached unmanaged values to the new accessor.
            if (helper != null && oldAccessor != null)
            {
                // Each line moves one cached value into the realm. For example, City set to "Oslo"
                // before attachment is written to the stored "city" field here. A null cached
                // value is written as null.
                newAccessor.City = oldAccessor.City;
                newAccessor.ContactName = oldAccessor.ContactName;
                newAccessor.Country = oldAccessor.Country;
                newAccessor.Email = oldAccessor.Email;
                newAccessor.FacebookUrl = oldAccessor.FacebookUrl;
                newAccessor.InstagramUrl = oldAccessor.InstagramUrl;
                newAccessor.PinterestUrl = oldAccessor.PinterestUrl;
                newAccessor.PostalCode = oldAccessor.PostalCode;
                newAccessor.SnapchatUrl = oldAccessor.SnapchatUrl;
                newAccessor.StateProvince = oldAccessor.StateProvince;
                newAccessor.StreetAddress1 = oldAccessor.StreetAddress1;
                newAccessor.StreetAddress2 = oldAccessor.StreetAddress2;
                newAccessor.Telephone = oldAccessor.Telephone;
                newAccessor.TwitterUrl = oldAccessor.TwitterUrl;
                newAccessor.YoutubeUrl = oldAccessor.YoutubeUrl;
                newAccessor.SmsNumber = oldAccessor.SmsNumber;
                newAccessor.SecondaryEmail = oldAccessor.SecondaryEmail;

            }


            // Subscriptions belong to the accessor, and the old one is no longer used. Existing
            // handlers stay in `_propertyChanged` but are hooked to the new accessor here, so they
            // keep firing after attachment.
            if (_propertyChanged != null)
            {
                
                // If anyone is subscribed for notifications, notify the accessor.
                SubscribeForNotifications();
            }
        }

        #endregion //Accessor Section

        #region INotifyPropertyChanged Section

        /// <summary>
        /// Private backing delegate for the public event. A null value means no handlers, and the
        /// add and remove blocks use that to decide when to subscribe and unsubscribe.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler subscribes the accessor. With three handlers the accessor
                // still holds one callback, and RaisePropertyChanged fans it out to all of them.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                // Added after the subscription, so even the first handler is in place for the next
                // notification.
                _propertyChanged += value;
            }
            remove
            {
                // Removed before the null check, so the check sees the list after removal.
                _propertyChanged -= value;
                // When the last handler is removed, the accessor subscription is dropped too.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// This is the callback handed to the accessor. It does nothing when no handler is
        /// attached, and it sends the property name it receives on to subscribers.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            
            // Passes RaisePropertyChanged as a delegate, so change notices from either accessor
            // come back through this object with this object as the sender.
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            // Called only when the handler list becomes null, and from no other place in this
            // class.
            Accessor.UnsubscribeFromNotifications();
        }

        #endregion //INotifyPropertyChanged Section

        #region Other Methods Section

        /// <summary>
        /// A value of type Null becomes a null ContactInfo; any other value is read with
        /// AsRealmObject as this type.
        /// </summary>
        public static explicit operator ContactInfo(RealmValue val)
        {
            if (val.Type == RealmValueType.Null) return null;
            return val.AsRealmObject<ContactInfo>();
        }

        public static implicit operator RealmValue(ContactInfo val)
        {
            // The reverse of the explicit operator: null maps to RealmValue.Null and anything else
            // is wrapped with RealmValue.Object. So null survives a round trip through RealmValue.
            return val == null ? RealmValue.Null : RealmValue.Object(val);
        }

        public static implicit operator QueryArgument(ContactInfo val)
        {
            // Reuses the RealmValue conversion, so a ContactInfo (or null) can be passed directly
            // as a query argument.
            return (RealmValue)val;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            // Hidden from the editor. The accessor decides what type information to report for
            // this instance.
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// The checks run in order. Null is never equal. The same reference is always equal.
        /// InvalidObject is equal exactly when this object is no longer valid. Any other realm
        /// object is compared by accessor, and every other type is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An object whose IsValid has become false compares equal to InvalidObject, and a
            // valid one does not.
            if (obj is InvalidObject) return !IsValid;
            if (!(obj is IRealmObjectBase other)) return false;
            // Comparing accessors rather than references lets two distinct wrappers be equal when
            // their accessors compare equal.
            return Accessor.Equals(other.Accessor);
        }

        public override int GetHashCode()
        {
            // A managed object takes its hash from the accessor, in line with Equals, while an
            // unmanaged one uses reference identity. So the hash can differ before and after the
            // object is attached.
            return IsManaged ? Accessor.GetHashCode() : base.GetHashCode();
        }

        public override string ToString()
        {
            // The text comes entirely from the current accessor.
            return Accessor.ToString();
        }

        #endregion //Other Methods Section

        #region Helper Types Section

        /// <summary>
        /// Hidden from the editor. Realm reaches this through the Woven attribute to build
        /// instances and managed accessors.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.Preserve(AllMembers = true)]
        private class ContactInfoObjectHelper : Realms.Weaving.IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Always throws. Values reach the realm through SetManagedAccessor instead, which
                // copies them from the unmanaged accessor.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor()
            {
                // A new, separate accessor is returned on each call. Realm later attaches it
                // through SetManagedAccessor.
                return new ContactInfoManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                // Uses the parameterless constructor, so the new instance starts with no accessor
                // until one is needed.
                return new ContactInfo();
            }

            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                // An embedded object has no primary key, so this always gives RealmValue.Null and
                // reports false.
                value = RealmValue.Null;
                return false;
            }
        }

        /// <summary>
        /// Every property here goes through the base GetValue and SetValue using the stored name,
        /// so nothing is cached and each read reflects the realm at that moment.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.Preserve(AllMembers = true)]
        private class ContactInfoManagedAccessor : ManagedAccessor, IContactInfoAccessor
        {
            public string City
            {
                // The string literal is the stored name from the schema. Changing it alone would
                // point this getter at a property that does not exist.
                get { return (string)GetValue("city"); }
                // Writes straight to the stored object. Any realm rules on when writes are allowed
                // apply here, which is not the case for the unmanaged accessor.
                set { SetValue("city", value); }
            }


            public string ContactName
            {
                get { return (string)GetValue("contactName"); }
                set { SetValue("contactName", value); }
            }


            public string Country
            {
                get { return (string)GetValue("country"); }
                set { SetValue("country", value); }
            }


            public string Email
            {
                get { return (string)GetValue("email"); }
                set { SetValue("email", value); }
            }


            public string FacebookUrl
            {
                get { return (string)GetValue("facebookUrl"); }
                set { SetValue("facebookUrl", value); }
            }


            public string InstagramUrl
            {
                get { return (string)GetValue("instagramUrl"); }
                set { SetValue("instagramUrl", value); }
            }


            public string PinterestUrl
            {
                get { return (string)GetValue("pinterestUrl"); }
                set { SetValue("pinterestUrl", value); }
            }


            public string PostalCode
            {
                get { return (string)GetValue("postalCode"); }
                set { SetValue("postalCode", value); }
            }


            public string SnapchatUrl
            {
                get { return (string)GetValue("snapchatUrl"); }
                set { SetValue("snapchatUrl", value); }
            }


            public string StateProvince
            {
                get { return (string)GetValue("stateProvince"); }
                set { SetValue("stateProvince", value); }
            }


            public string StreetAddress1
            {
                get { return (string)GetValue("streetAddress1"); }
                set { SetValue("streetAddress1", value); }
            }


            public string StreetAddress2
            {
                get { return (string)GetValue("streetAddress2"); }
                set { SetValue("streetAddress2", value); }
            }


            public string Telephone
            {
                get { return (string)GetValue("telephone"); }
                set { SetValue("telephone", value); }
            }


            public string TwitterUrl
            {
                get { return (string)GetValue("twitterUrl"); }
                set { SetValue("twitterUrl", value); }
            }


            public string YoutubeUrl
            {
                get { return (string)GetValue("youtubeUrl"); }
                set { SetValue("youtubeUrl", value); }
            }


            public string SmsNumber
            {
                get { return (string)GetValue("smsNumber"); }
                set { SetValue("smsNumber", value); }
            }


            /// <summary>
            /// Uses the same pattern as the other properties; the literal must stay equal to the
            /// schema's "secondaryEmail".
            /// </summary>
            public string SecondaryEmail
            {
                get { return (string)GetValue("secondaryEmail"); }
                set { SetValue("secondaryEmail", value); }
            }

        }

        /// <summary>
        /// Holds the values of an object not yet in a realm, one private field per schema property.
        /// These fields are what SetManagedAccessor copies from.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.Preserve(AllMembers = true)]
        private class ContactInfoUnmanagedAccessor : UnmanagedAccessor, IContactInfoAccessor
        {
            /// <summary>
            /// All fields start as null, which matches the nullable schema entries.
            /// </summary>
            private string _city;
            private string _contactName;
            private string _country;
            private string _email;
            private string _facebookUrl;
            private string _instagramUrl;
            private string _pinterestUrl;
            private string _postalCode;
            private string _snapchatUrl;
            private string _stateProvince;
            private string _streetAddress1;
            private string _streetAddress2;
            private string _telephone;
            private string _twitterUrl;
            private string _youtubeUrl;
            private string _smsNumber;
            private string _secondaryEmail;

            /// <summary>
            /// Returns the static schema, so a detached object can be inspected the same way as an
            /// attached one.
            /// </summary>
            public override ObjectSchema ObjectSchema => RealmSchema;
            public string City
            {
                get { return _city; }
                set
                {
                    _city = value;
                    // Raised on every assignment with no comparison against the old value, so
                    // setting City to its current value still notifies subscribers.
                    RaisePropertyChanged();
                }
            }
            public string ContactName
            {
                get { return _contactName; }
                set
                {
                    _contactName = value;
                    RaisePropertyChanged();
                }
            }
            public string Country
            {
                get { return _country; }
                set
                {
                    _country = value;
                    RaisePropertyChanged();
                }
            }
            public string Email
            {
                get { return _email; }
                set
                {
                    _email = value;
                    RaisePropertyChanged();
                }
            }
            public string FacebookUrl
            {
                get { return _facebookUrl; }
                set
                {
                    _facebookUrl = value;
                    RaisePropertyChanged();
                }
            }
            public string InstagramUrl
            {
                get { return _instagramUrl; }
                set
                {
                    _instagramUrl = value;
                    RaisePropertyChanged();
                }
            }
            public string PinterestUrl
            {
                get { return _pinterestUrl; }
                set
                {
                    _pinterestUrl = value;
                    RaisePropertyChanged();
                }
            }
            public string PostalCode
            {
                get { return _postalCode; }
                set
                {
                    _postalCode = value;
                    RaisePropertyChanged();
                }
            }
            public string SnapchatUrl
            {
                get { return _snapchatUrl; }
                set
                {
                    _snapchatUrl = value;
                    RaisePropertyChanged();
                }
            }
            public string StateProvince
            {
                get { return _stateProvince; }
                set
                {
                    _stateProvince = value;
                    RaisePropertyChanged();
                }
            }
            public string StreetAddress1
            {
                get { return _streetAddress1; }
                set
                {
                    _streetAddress1 = value;
                    RaisePropertyChanged();
                }
            }
            public string StreetAddress2
            {
                get { return _streetAddress2; }
                set
                {
                    _streetAddress2 = value;
                    RaisePropertyChanged();
                }
            }
            public string Telephone
            {
                get { return _telephone; }
                set
                {
                    _telephone = value;
                    RaisePropertyChanged();
                }
            }
            public string TwitterUrl
            {
                get { return _twitterUrl; }
                set
                {
                    _twitterUrl = value;
                    RaisePropertyChanged();
                }
            }
            public string YoutubeUrl
            {
                get { return _youtubeUrl; }
                set
                {
                    _youtubeUrl = value;
                    RaisePropertyChanged();
                }
            }
            public string SmsNumber
            {
                get { return _smsNumber; }
                set
                {
                    _smsNumber = value;
                    RaisePropertyChanged();
                }
            }
            public string SecondaryEmail
            {
                get { return _secondaryEmail; }
                set
                {
                    _secondaryEmail = value;
                    RaisePropertyChanged();
                }
            }
            /// <summary>
            /// The object type goes to the base accessor; this class keeps no state of its own
            /// beyond the fields.
            /// </summary>
            public ContactInfoUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }
            /// <summary>
            /// Dynamic read by stored name. Each field converts implicitly from string to
            /// RealmValue. An unknown name, including a C# name such as "City", throws
            /// MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "city":
                        return _city;
                    case "contactName":
                        return _contactName;
                    case "country":
                        return _country;
                    case "email":
                        return _email;
                    case "facebookUrl":
                        return _facebookUrl;
                    case "instagramUrl":
                        return _instagramUrl;
                    case "pinterestUrl":
                        return _pinterestUrl;
                    case "postalCode":
                        return _postalCode;
                    case "snapchatUrl":
                        return _snapchatUrl;
                    case "stateProvince":
                        return _stateProvince;
                    case "streetAddress1":
                        return _streetAddress1;
                    case "streetAddress2":
                        return _streetAddress2;
                    case "telephone":
                        return _telephone;
                    case "twitterUrl":
                        return _twitterUrl;
                    case "youtubeUrl":
                        return _youtubeUrl;
                    case "smsNumber":
                        return _smsNumber;
                    case "secondaryEmail":
                        return _secondaryEmail;
                    default:
                        throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName);
                }
            }
            /// <summary>
            /// Dynamic write by stored name. It routes through the property setters rather than the
            /// fields, so each write also raises a change notification.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "city":
                        // The explicit cast turns the RealmValue into a string before the setter
                        // stores it.
                        City = (string)val;
                        break;
                    case "contactName":
                        ContactName = (string)val;
                        break;
                    case "country":
                        Country = (string)val;
                        break;
                    case "email":
                        Email = (string)val;
                        break;
                    case "facebookUrl":
                        FacebookUrl = (string)val;
                        break;
                    case "instagramUrl":
                        InstagramUrl = (string)val;
                        break;
                    case "pinterestUrl":
                        PinterestUrl = (string)val;
                        break;
                    case "postalCode":
                        PostalCode = (string)val;
                        break;
                    case "snapchatUrl":
                        SnapchatUrl = (string)val;
                        break;
                    case "stateProvince":
                        StateProvince = (string)val;
                        break;
                    case "streetAddress1":
                        StreetAddress1 = (string)val;
                        break;
                    case "streetAddress2":
                        StreetAddress2 = (string)val;
                        break;
                    case "telephone":
                        Telephone = (string)val;
                        break;
                    case "twitterUrl":
                        TwitterUrl = (string)val;
                        break;
                    case "youtubeUrl":
                        YoutubeUrl = (string)val;
                        break;
                    case "smsNumber":
                        SmsNumber = (string)val;
                        break;
                    case "secondaryEmail":
                        SecondaryEmail = (string)val;
                        break;
                    default:
                        // An unknown or misspelled name throws here instead of being ignored.
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }
            /// <summary>
            /// Always throws, because this schema has no primary key property.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }
            /// <summary>
            /// This type has no list, set or dictionary properties, so these three lookups throw
            /// for every name.
            /// </summary>
            public override System.Collections.Generic.IList<T> GetListValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);
            }
            public override System.Collections.Generic.ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }
            public override System.Collections.Generic.IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }

        /// <summary>
        /// The contract both accessors share, one property per schema field. It lets ContactInfo
        /// swap its accessor without changing any property code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.Preserve(AllMembers = true)]
        internal interface IContactInfoAccessor : IRealmAccessor
        {
            string City { get; set; }
            string ContactName { get; set; }
            string Country { get; set; }
            string Email { get; set; }
            string FacebookUrl { get; set; }
            string InstagramUrl { get; set; }
            string PinterestUrl { get; set; }
            string PostalCode { get; set; }
            string SnapchatUrl { get; set; }
            string StateProvince { get; set; }
            string StreetAddress1 { get; set; }
            string StreetAddress2 { get; set; }
            string Telephone { get; set; }
            string TwitterUrl { get; set; }
            string YoutubeUrl { get; set; }
            string SmsNumber { get; set; }
            string SecondaryEmail { get; set; }
        }

        /// <summary>
        /// The BSON serializer registered in the static constructor. It writes and reads the fields
        /// under their stored names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.Preserve(AllMembers = true)]
        private class ContactInfoSerializer : RealmObjectSerializerBase<ContactInfo>
        {
            /// <summary>
            /// Must equal the name given to the schema builder so that this serializer matches the
            /// schema.
            /// </summary>
            public override string SchemaName => "ContactInfo";

            protected override void SerializeValue(MongoDB.Bson.Serialization.BsonSerializationContext context, MongoDB.Bson.Serialization.BsonSerializationArgs args, ContactInfo value)
            {
                // Writes one BSON document, with all seventeen fields in a fixed order between the
                // start and end markers.
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "city", value.City);
                WriteValue(context, args, "contactName", value.ContactName);
                WriteValue(context, args, "country", value.Country);
                WriteValue(context, args, "email", value.Email);
                WriteValue(context, args, "facebookUrl", value.FacebookUrl);
                WriteValue(context, args, "instagramUrl", value.InstagramUrl);
                WriteValue(context, args, "pinterestUrl", value.PinterestUrl);
                WriteValue(context, args, "postalCode", value.PostalCode);
                WriteValue(context, args, "snapchatUrl", value.SnapchatUrl);
                WriteValue(context, args, "stateProvince", value.StateProvince);
                WriteValue(context, args, "streetAddress1", value.StreetAddress1);
                WriteValue(context, args, "streetAddress2", value.StreetAddress2);
                WriteValue(context, args, "telephone", value.Telephone);
                WriteValue(context, args, "twitterUrl", value.TwitterUrl);
                WriteValue(context, args, "youtubeUrl", value.YoutubeUrl);
                WriteValue(context, args, "smsNumber", value.SmsNumber);
                WriteValue(context, args, "secondaryEmail", value.SecondaryEmail);

                // Closes the document opened at the start, so every call leaves the writer
                // balanced.
                context.Writer.WriteEndDocument();
            }

            /// <summary>
            /// The base class uses this to get a fresh, detached instance, which is then filled in
            /// through ReadValue.
            /// </summary>
            protected override ContactInfo CreateInstance() => new ContactInfo();

            /// <summary>
            /// Called once per field name read from the document. Known names are decoded as
            /// strings and set through the public properties, so values go into whatever accessor
            /// the instance currently has.
            /// </summary>
            protected override void ReadValue(ContactInfo instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "city":
                        // Looks up the registered BSON string serializer for each value. A BSON
                        // value that this serializer cannot read as a string makes it throw here.
                        instance.City = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "contactName":
                        instance.ContactName = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "country":
                        instance.Country = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "email":
                        instance.Email = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "facebookUrl":
                        instance.FacebookUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "instagramUrl":
                        instance.InstagramUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "pinterestUrl":
                        instance.PinterestUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "postalCode":
                        instance.PostalCode = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "snapchatUrl":
                        instance.SnapchatUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "stateProvince":
                        instance.StateProvince = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "streetAddress1":
                        instance.StreetAddress1 = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "streetAddress2":
                        instance.StreetAddress2 = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "telephone":
                        instance.Telephone = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "twitterUrl":
                        instance.TwitterUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "youtubeUrl":
                        instance.YoutubeUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "smsNumber":
                        instance.SmsNumber = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    case "secondaryEmail":
                        instance.SecondaryEmail = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<System.String>().Deserialize(context);
                        break;
                    default:
                        // An unknown field is consumed and dropped, which keeps the reader
                        // positioned on the next field. For example, a document with "city" and an
                        // extra "fax" field sets City and ignores "fax".
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// No property is an array, so there is nothing for this hook to read.
            /// </summary>
            protected override void ReadArrayElement(ContactInfo instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }

            /// <summary>
            /// No property holds nested fields, so this hook has nothing to set.
            /// </summary>
            protected override void ReadDocumentField(ContactInfo instance, string name, string fieldName, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }
        }

        #endregion //Helper Types Section
    }
}
