/*
 * Defines an embedded Realm object that holds three nullable strings: a brief description, a
 * website URL and a complete description. Each public property reads and writes through an
 * accessor. Until the library hands the object a managed accessor, a lazily created in-memory
 * accessor keeps the values. When the managed accessor arrives, SetManagedAccessor swaps it in,
 * can copy the held values across, and moves any PropertyChanged subscription to it. The static
 * constructor builds the schema and registers a BSON serializer for the type.
 */
#pragma warning disable 0067
using System;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Realms;
using Realms.Schema;
using Realms.Weaving;
using Realms.Helpers;
using Realms.Serialization;
using PropertyChanged;
using System.Collections;
using System.Dynamic;
using System.Xml.Serialization;
using CompanyInformation = EvsaVia.OblaDor.Realm.CompanyInformation;
namespace EvsaVia.OblaDor.Realm
{
    // CompanyInformation
    [Realms.GeneratedAttribute]
    [Realms.WovenAttribute(typeof(CompanyInformation.CompanyInformationObjectHelper))]
    [Realms.PreserveAttribute(AllMembers = true)]
    public class CompanyInformation : IEmbeddedObject, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Factory that the library uses to create accessors and fresh instances of this type. The
        /// schema declares no primary key, so primary-key lookups never succeed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), PreserveAttribute(AllMembers = true)]
        private class CompanyInformationObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Every call throws, so values are never copied through this path.
                // SetManagedAccessor below does the copying when the object becomes managed.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public Realms.ManagedAccessor CreateAccessor()
            {
                return new CompanyInformationManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new CompanyInformation();
            }

            /// <summary>
            /// This holds for every instance: the result is false and the out value is Null.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }

        /// <summary>
        /// Reads and writes go through the base GetValue and SetValue using the stored camelCase
        /// names. These names must stay in step with the schema built in the static constructor, or
        /// lookups fail.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), PreserveAttribute(AllMembers = true)]
        private class CompanyInformationManagedAccessor : Realms.ManagedAccessor, ICompanyInformationAccessor
        {
            public string BriefDescription
            {
                get { return (string)GetValue("briefDescription"); }
                set { SetValue("briefDescription", value); }
            }

            public string CompanyWebsiteUrl
            {
                get { return (string)GetValue("companyWebsiteUrl"); }
                set { SetValue("companyWebsiteUrl", value); }
            }

            public string CompleteDescription
            {
                get { return (string)GetValue("completeDescription"); }
                set { SetValue("completeDescription", value); }
            }
        }

        /// <summary>
        /// Keeps the values in plain fields while the object is not in a database. Each setter
        /// raises a change event under the public PascalCase name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), PreserveAttribute(AllMembers = true)]
        private class CompanyInformationUnmanagedAccessor : Realms.UnmanagedAccessor, ICompanyInformationAccessor
        {
            private string _briefDescription;
            private string _companyWebsiteUrl;
            private string _completeDescription;

            /// <summary>
            /// Reports the same static schema as the managed form, so schema-based code behaves the
            /// same before and after the object is added.
            /// </summary>
            public override ObjectSchema ObjectSchema => CompanyInformation.RealmSchema;

            public string BriefDescription
            {
                get { return _briefDescription; }
                set
                {
                    _briefDescription = value;
                    // The event carries the public property name, not the stored name
                    // "briefDescription".
                    RaisePropertyChanged("BriefDescription");
                }
            }

            public string CompanyWebsiteUrl
            {
                get { return _companyWebsiteUrl; }
                set
                {
                    _companyWebsiteUrl = value;
                    RaisePropertyChanged("CompanyWebsiteUrl");
                }
            }

            public string CompleteDescription
            {
                get { return _completeDescription; }
                set
                {
                    _completeDescription = value;
                    RaisePropertyChanged("CompleteDescription");
                }
            }

            public CompanyInformationUnmanagedAccessor(System.Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Lookup is by stored name only. For example, GetValue("briefDescription") returns the
            /// field, converted implicitly from string. GetValue("BriefDescription") throws
            /// MissingMemberException because the case differs.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "briefDescription" => _briefDescription,
                    "companyWebsiteUrl" => _companyWebsiteUrl,
                    "completeDescription" => _completeDescription,
                    _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
                };
            }

            /// <summary>
            /// Assigns through the properties rather than the fields, so a set by name still raises
            /// PropertyChanged. The (string) cast turns the RealmValue back into a string.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "briefDescription":
                        BriefDescription = (string)val;
                        break;
                    case "companyWebsiteUrl":
                        CompanyWebsiteUrl = (string)val;
                        break;
                    case "completeDescription":
                        CompleteDescription = (string)val;
                        break;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// No property here is a primary key, so this throws for any name.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            /// <summary>
            /// The type has no list, set or dictionary properties. Each of these three getters
            /// throws for any name it is given.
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
        /// Shared shape of both accessors. It lets the public properties and SetManagedAccessor
        /// work the same way whichever accessor is current.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), PreserveAttribute(AllMembers = true)]
        internal interface ICompanyInformationAccessor : IRealmAccessor
        {
            string BriefDescription { get; set; }
            string CompanyWebsiteUrl { get; set; }
            string CompleteDescription { get; set; }
        }

        /// <summary>
        /// Assigned once by the static constructor before any instance exists. It is a public,
        /// writable field.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema;

        [PreserveAttribute]
        static CompanyInformation()
        {
            // The object is declared as embedded, so it has no identity of its own. Each property
            // pairs a stored name with its managedName, and all three are nullable strings.
            var schemaBuilder = new Realms.Schema.ObjectSchema.Builder("CompanyInformation", Realms.Schema.ObjectSchema.ObjectType.EmbeddedObject);
            schemaBuilder.Add(Realms.Schema.Property.Primitive("briefDescription", Realms.RealmValueType.String, isNullable: true, managedName: "BriefDescription"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("companyWebsiteUrl", Realms.RealmValueType.String, isNullable: true, managedName: "CompanyWebsiteUrl"));
            schemaBuilder.Add(Realms.Schema.Property.Primitive("completeDescription", Realms.RealmValueType.String, isNullable: true, managedName: "CompleteDescription"));
            RealmSchema = schemaBuilder.Build();

            // Because this runs in the static constructor, BSON serialization of the type is
            // available once the class is first touched.
            RealmObjectSerializer.Register(new CompanyInformationSerializer());
        }
        Realms.IRealmAccessor IRealmObjectBase.Accessor => Accessor;
        /// <summary>
        /// A new instance is unmanaged until SetManagedAccessor replaces _accessor. Reading any
        /// property before then creates the in-memory accessor.
        /// </summary>
        private ICompanyInformationAccessor Accessor => _accessor ??= new CompanyInformationUnmanagedAccessor(typeof(CompanyInformation));

        /// <summary>
        /// These state members are excluded from data-contract and XML serialization, so only the
        /// three data properties are written.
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

        [IgnoreDataMember, XmlIgnore]
        public IRealmObjectBase Parent => Accessor.GetParent();

        /// <summary>
        /// DoNotNotify keeps the PropertyChanged library from adding notification code here,
        /// because the accessor raises the events. MapTo ties the property to its stored name.
        /// </summary>
        [DoNotNotify]
        [MapTo("briefDescription")]
        public string BriefDescription
        {
            get { return Accessor.BriefDescription; }
            set { Accessor.BriefDescription = value; }
        }

        [DoNotNotify]
        [MapTo("companyWebsiteUrl")]
        public string CompanyWebsiteUrl
        {
            get { return Accessor.CompanyWebsiteUrl; }
            set { Accessor.CompanyWebsiteUrl = value; }
        }

        [DoNotNotify]
        [MapTo("completeDescription")]
        public string CompleteDescription
        {
            get { return Accessor.CompleteDescription; }
            set { Accessor.CompleteDescription = value; }
        }

        /// <summary>
        /// The new accessor is installed first, then the old values are copied into it. Copying
        /// happens only when a helper is passed and an old accessor exists. If the old accessor is
        /// null, no property was ever touched, so there is nothing to copy.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(Realms.IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (ICompanyInformationAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;
            if (helper != null && oldAccessor != null)
            {
                newAccessor.BriefDescription = oldAccessor.BriefDescription;
                newAccessor.CompanyWebsiteUrl = oldAccessor.CompanyWebsiteUrl;
                newAccessor.CompleteDescription = oldAccessor.CompleteDescription;
            }

            // Existing listeners were registered with the old accessor, so they are subscribed
            // again on the new one.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Holds the actual handlers. The public event wraps it so the accessor subscription
        /// follows the number of listeners.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler starts accessor notifications. Later handlers just join
                // the delegate.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                // When the last handler is removed, the accessor stops notifying.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// The accessor calls this with a property name. CallerMemberName only fills the name in
        /// when the method is called directly without one.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications()
        {
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            Accessor.UnsubscribeFromNotifications();
        }

        /// <summary>
        /// A Null RealmValue becomes a null reference. Anything else is read as a
        /// CompanyInformation object.
        /// </summary>
        public static explicit operator CompanyInformation(RealmValue val)
        {
            return val.Type == RealmValueType.Null ? null : val.AsRealmObject<CompanyInformation>();
        }

        public static implicit operator RealmValue(CompanyInformation val)
        {
            // A null reference maps to RealmValue.Null rather than an object value, which mirrors
            // the explicit conversion above.
            return val == null ? RealmValue.Null : RealmValue.Object(val);
        }

        public static implicit operator QueryArgument(CompanyInformation val)
        {
            // Goes through the RealmValue conversion, so a null reference becomes a Null query
            // argument.
            return (RealmValue)val;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }

        private ICompanyInformationAccessor _accessor;

        /// <summary>
        /// The checks run in order: null, same reference, then InvalidObject. InvalidObject counts
        /// as equal only when this object is no longer valid. A non-Realm object is unequal, and
        /// otherwise the two accessors decide.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj is InvalidObject)
                return !IsValid;
            if (!(obj is IRealmObjectBase o))
                return false;

            return Accessor.Equals(o.Accessor);
        }

        public override int GetHashCode()
        {
            // The hash comes from the accessor while the object is managed and from reference
            // identity otherwise. If IsManaged changes, the hash changes with it.
            return IsManaged ? Accessor.GetHashCode() : base.GetHashCode();
        }

        public override string ToString() => Accessor.ToString();

        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class CompanyInformationSerializer : RealmObjectSerializerBase<CompanyInformation>
        {
            /// <summary>
            /// Matches the schema name given to the builder in the static constructor.
            /// </summary>
            public override string SchemaName => "CompanyInformation";

            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, CompanyInformation value)
            {
                // Writes one BSON document whose fields use the stored names, in schema order.
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "briefDescription", value.BriefDescription);
                WriteValue(context, args, "companyWebsiteUrl", value.CompanyWebsiteUrl);
                WriteValue(context, args, "completeDescription", value.CompleteDescription);
                context.Writer.WriteEndDocument();
            }

            protected override CompanyInformation CreateInstance() => new CompanyInformation();

            protected override void ReadValue(CompanyInformation instance, string name, BsonDeserializationContext context)
            {
                // Each known stored name is read as a string into the matching property. Unknown
                // fields are skipped with SkipValue so the reader stays positioned on the next
                // field.
                switch (name)
                {
                    case "briefDescription":
                        instance.BriefDescription = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "companyWebsiteUrl":
                        instance.CompanyWebsiteUrl = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "completeDescription":
                        instance.CompleteDescription = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// No property is a list or a nested document, so array elements and nested fields are
            /// ignored.
            /// </summary>
            protected override void ReadArrayElement(CompanyInformation instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(CompanyInformation instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
#pragma warning restore 0067
