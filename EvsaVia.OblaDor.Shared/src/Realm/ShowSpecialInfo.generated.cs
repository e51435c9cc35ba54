/*
 * Gives ShowSpecialInfo its Realm storage as four nullable values: description, line name and show
 * specials id strings, and an optional int brand id stored as "velvizaBrandId". An unmanaged
 * accessor holds them in fields until SetManagedAccessor swaps in the managed one and copies all
 * four across with no condition. The lack of a primary key shows throughout: the helper reports
 * none, SetValueUnique always throws and the serializer has no "_id" field. Parent returns the
 * owning object through the accessor, and PropertyChanged handlers are subscribed again across the
 * swap.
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

// The generated half of ShowSpecialInfo, in the pattern of its siblings (Floor, Showroom, MarketPlan): schema,
// accessors, object helper, serializer and RealmValue operators.
// An embedded object: it has no primary key and lives only inside the exhibitor that lists it.
namespace EvsaVia.OblaDor.Realm
{
    [Generated, Woven(typeof(ShowSpecialInfoObjectHelper))]
    public partial class ShowSpecialInfo : INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built once in the static constructor and returned by the unmanaged accessor as its
        /// schema.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Null until Accessor is first used or SetManagedAccessor assigns the managed accessor.
        /// </summary>
        private IShowSpecialInfoAccessor _accessor;

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Created on first use, so a new object holds its values in memory until SetManagedAccessor
        /// swaps in a managed accessor.
        /// </summary>
        private IShowSpecialInfoAccessor Accessor => _accessor ??= new ShowSpecialInfoUnmanagedAccessor(typeof(ShowSpecialInfo));

        [Realms.Preserve]
        static ShowSpecialInfo()
        {
            // EmbeddedObject, unlike the RealmObject used for ExhibitorFilters, goes with a schema
            // that declares no primary key.
            var builder = new ObjectSchema.Builder("ShowSpecialInfo", ObjectSchema.ObjectType.EmbeddedObject);
            // All four properties are nullable, which is why the brand id is int? and the strings
            // may hold null.
            builder.Add(Property.Primitive("description", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "Description"));
            builder.Add(Property.Primitive("velvizaBrandId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "VelvizaBrandId"));
            builder.Add(Property.Primitive("lineName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "LineName"));
            builder.Add(Property.Primitive("showSpecialsId", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "ShowSpecialsId"));
            RealmSchema = builder.Build();
            // Registered once, when the type is first used, so the serializer is in place before
            // any instance is written.
            RealmObjectSerializer.Register(new ShowSpecialInfoSerializer());
        }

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
        /// Reads the owner through the accessor rather than from a field on this instance, so it
        /// reflects whichever accessor is currently in place.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public IRealmObjectBase Parent => Accessor.GetParent();

        /// <summary>
        /// The field is swapped before copying, so the reads below come from the old in-memory
        /// accessor and the writes go to the stored object.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IShowSpecialInfoAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            // Values set before the object was added are carried into the managed accessor.
            if (helper != null && oldAccessor != null)
            {
                // Unlike the keyed types, there is no skipDefaults check here: each value, null
                // included, is written across.
                newAccessor.Description = oldAccessor.Description;
                newAccessor.VelvizaBrandId = oldAccessor.VelvizaBrandId;
                newAccessor.LineName = oldAccessor.LineName;
                newAccessor.ShowSpecialsId = oldAccessor.ShowSpecialsId;
            }

            // Handlers attached before the swap were registered on the old accessor, so they are
            // subscribed again on the new one.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// The combined handlers; null means none are attached, which add and remove test.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Only the first handler subscribes the accessor, so it is subscribed once however
                // many handlers are added.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
                // When the last handler is removed, the delegate is null and the accessor is
                // unsubscribed.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// Given to the accessor as its change callback, which passes the property name.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// A Null RealmValue gives null; any other value is read as a ShowSpecialInfo.
        /// </summary>
        public static explicit operator ShowSpecialInfo(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<ShowSpecialInfo>();

        /// <summary>
        /// null maps to RealmValue.Null, so the two casts keep null as null in a round trip.
        /// </summary>
        public static implicit operator RealmValue(ShowSpecialInfo val) => val == null ? RealmValue.Null : RealmValue.Object(val);

        public static implicit operator QueryArgument(ShowSpecialInfo val) => (RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// Equal when both are the same instance or their accessors are equal. An InvalidObject
        /// equals this one only when this one is no longer valid.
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
        /// Managed instances hash through the accessor to match Equals, and unmanaged ones use the
        /// reference hash. The hash code therefore changes once the object becomes managed.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        /// <summary>
        /// Hands the library the accessor and instance factories for this type. CopyToRealm throws
        /// because values move through SetManagedAccessor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowSpecialInfoObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new ShowSpecialInfoManagedAccessor();

            public IRealmObjectBase CreateInstance() => new ShowSpecialInfo();

            /// <summary>
            /// Reports no key and a Null value, since the schema declares no primary key.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }

        /// <summary>
        /// Shared surface of both accessors, used by SetManagedAccessor to copy values without
        /// knowing which kind is in place.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        internal interface IShowSpecialInfoAccessor : IRealmAccessor
        {
            string Description { get; set; }

            int? VelvizaBrandId { get; set; }

            string LineName { get; set; }

            string ShowSpecialsId { get; set; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowSpecialInfoManagedAccessor : ManagedAccessor, IShowSpecialInfoAccessor
        {
            public string Description
            {
                get => (string)GetValue("description");
                set => SetValue("description", value);
            }

            public int? VelvizaBrandId
            {
                // The int? cast keeps a stored null as null rather than turning it into 0.
                get => (int?)GetValue("velvizaBrandId");
                set => SetValue("velvizaBrandId", value);
            }

            public string LineName
            {
                get => (string)GetValue("lineName");
                set => SetValue("lineName", value);
            }

            public string ShowSpecialsId
            {
                get => (string)GetValue("showSpecialsId");
                set => SetValue("showSpecialsId", value);
            }
        }

        /// <summary>
        /// Holds values in fields until the object is managed; each setter raises a change under
        /// the C# property name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowSpecialInfoUnmanagedAccessor : UnmanagedAccessor, IShowSpecialInfoAccessor
        {
            public override ObjectSchema ObjectSchema => ShowSpecialInfo.RealmSchema;

            private string _description;
            public string Description
            {
                get => _description;
                set
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }

            private int? _velvizaBrandId;
            public int? VelvizaBrandId
            {
                get => _velvizaBrandId;
                set
                {
                    _velvizaBrandId = value;
                    RaisePropertyChanged("VelvizaBrandId");
                }
            }

            private string _lineName;
            public string LineName
            {
                get => _lineName;
                set
                {
                    _lineName = value;
                    RaisePropertyChanged("LineName");
                }
            }

            private string _showSpecialsId;
            public string ShowSpecialsId
            {
                get => _showSpecialsId;
                set
                {
                    _showSpecialsId = value;
                    RaisePropertyChanged("ShowSpecialsId");
                }
            }

            public ShowSpecialInfoUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Keyed by stored names such as "velvizaBrandId"; the C# names and any other string
            /// raise MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "description" => _description,
                "velvizaBrandId" => _velvizaBrandId,
                "lineName" => _lineName,
                "showSpecialsId" => _showSpecialsId,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
            };

            /// <summary>
            /// Each property is set through its C# property so every change is announced. There is
            /// no "_id" case because the type has no key.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "description":
                        Description = (string)val;
                        return;
                    case "velvizaBrandId":
                        VelvizaBrandId = (int?)val;
                        return;
                    case "lineName":
                        LineName = (string)val;
                        return;
                    case "showSpecialsId":
                        ShowSpecialsId = (string)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Always throws, whatever the name, since no property here is a primary key.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            /// <summary>
            /// No list, set or dictionary properties exist, so each of these throws for every name.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);

            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Realms.Preserve(AllMembers = true)]
        private class ShowSpecialInfoSerializer : RealmObjectSerializerBase<ShowSpecialInfo>
        {
            public override string SchemaName => "ShowSpecialInfo";

            /// <summary>
            /// Writes one BSON document with all four stored names, in schema order.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ShowSpecialInfo value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "description", value.Description);
                WriteValue(context, args, "velvizaBrandId", value.VelvizaBrandId);
                WriteValue(context, args, "lineName", value.LineName);
                WriteValue(context, args, "showSpecialsId", value.ShowSpecialsId);
                context.Writer.WriteEndDocument();
            }

            protected override ShowSpecialInfo CreateInstance() => new ShowSpecialInfo();

            /// <summary>
            /// One call per incoming field. Unknown names are skipped, and a field that is absent
            /// leaves its property null.
            /// </summary>
            protected override void ReadValue(ShowSpecialInfo instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "description":
                        instance.Description = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "velvizaBrandId":
                        // Uses the nullable int serializer, matching the int? property.
                        instance.VelvizaBrandId = BsonSerializer.LookupSerializer<int?>().Deserialize(context);
                        break;
                    case "lineName":
                        instance.LineName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "showSpecialsId":
                        instance.ShowSpecialsId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Empty because the type has no array fields.
            /// </summary>
            protected override void ReadArrayElement(ShowSpecialInfo instance, string name, BsonDeserializationContext context)
            {
            }

            /// <summary>
            /// Empty; no field of this type is read through this path.
            /// </summary>
            protected override void ReadDocumentField(ShowSpecialInfo instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
