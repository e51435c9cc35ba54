/*
 * CategoryLevel2 is an embedded Realm object that holds a list of CategoryLevel3 children plus an
 * id, a name, a display name and a parent id, and it has no primary key. Every property and status
 * member goes through an accessor. Until the object is added to a realm, an unmanaged accessor
 * keeps the values in fields. SetManagedAccessor then swaps in a managed accessor that reads and
 * writes the database and copies the earlier values across. Change notifications follow whichever
 * accessor is current, and the static constructor builds the schema and registers a BSON
 * serializer for the same five fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms;
using Realms.Schema;
using Realms.Weaving;

namespace EvsaVia.OblaDor.Shared.Realm.Category
{
    public partial class CategoryLevel2 : IEmbeddedObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built once in the static constructor; the unmanaged accessor returns it as its
        /// ObjectSchema, so a standalone instance reports the same schema as a managed one.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema;
        /// <summary>
        /// Null until first use; Accessor fills it with an unmanaged accessor, and
        /// SetManagedAccessor replaces it with a managed one.
        /// </summary>
        private ICategoryLevel2Accessor _accessor;

        [Preserve]
        static CategoryLevel2()
        {
            // Embedded objects live inside a parent object rather than standing alone, which is
            // why the helper below reports no primary key.
            var builder = new Realms.Schema.ObjectSchema.Builder("CategoryLevel2", Realms.Schema.ObjectSchema.ObjectType.EmbeddedObject);
            // The first name is the stored property name; the last is the C# property it maps to,
            // matching the MapTo attributes.
            builder.Add(Property.ObjectList("categories", "CategoryLevel3", "Categories"));
            // The arguments mean not a primary key, no index and nullable, matching the int? type
            // of CategoryId.
            builder.Add(Property.Primitive("categoryId", RealmValueType.Int, false, IndexType.None, true, "CategoryId"));
            builder.Add(Property.Primitive("categoryName", RealmValueType.String, false, IndexType.None, true, "CategoryName"));
            builder.Add(Property.Primitive("displayName", RealmValueType.String, false, IndexType.None, true, "DisplayName"));
            builder.Add(Property.Primitive("parentId", RealmValueType.Int, false, IndexType.None, true, "ParentId"));
            // All properties must be added before Build, because the built schema is what both
            // accessors and the serializer rely on.
            RealmSchema = builder.Build();
            // Registering here ties the serializer to type initialization, so it is available
            // before any CategoryLevel2 is serialized.
            Realms.Serialization.RealmObjectSerializer.Register(new CategoryLevel2Serializer());
        }

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Creating the unmanaged accessor lazily lets a plain new CategoryLevel2() hold values
        /// before it is ever managed.
        /// </summary>
        private ICategoryLevel2Accessor Accessor => _accessor ?? (_accessor = new CategoryLevel2UnmanagedAccessor(typeof(CategoryLevel2)));

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public bool IsManaged => Accessor.IsManaged;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public bool IsValid => Accessor.IsValid;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public bool IsFrozen => Accessor.IsFrozen;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public Realms.Realm Realm => Accessor.Realm;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public Realms.Schema.ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public int BacklinksCount => Accessor.BacklinksCount;

        [System.Runtime.Serialization.IgnoreDataMemberAttribute,System.Xml.Serialization.XmlIgnoreAttribute]
        public IRealmObjectBase Parent => Accessor.GetParent();

        /// <summary>
        /// Switches the object onto its managed accessor and optionally copies the unmanaged values
        /// into it; the cast throws if a different accessor type is passed.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (ICategoryLevel2Accessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;
            // Copying happens only when a helper is given and an earlier accessor existed; an
            // object whose accessor was never created had nothing set.
            if (helper != null && oldAccessor != null)
            {
                // Without skipDefaults the managed list is cleared first, so it ends up exactly
                // equal to the old list; with skipDefaults the old items are added to whatever is
                // already there.
                if (!skipDefaults)
                {
                    newAccessor.Categories.Clear();
                }

                oldAccessor.Categories.PopulateCollection(newAccessor.Categories, update, skipDefaults);
                // With skipDefaults, a null value (the default of int?) is not written, so the
                // stored value stays. For example, an old CategoryId of null leaves the managed
                // value alone, while 5 overwrites it.
                if (!skipDefaults || oldAccessor.CategoryId != default)
                {
                    newAccessor.CategoryId = oldAccessor.CategoryId;
                }

                // Both string properties are copied without a skipDefaults check, so a null name
                // overwrites the stored one.
                newAccessor.CategoryName = oldAccessor.CategoryName;
                newAccessor.DisplayName = oldAccessor.DisplayName;
                if (!skipDefaults || oldAccessor.ParentId != default)
                {
                    newAccessor.ParentId = oldAccessor.ParentId;
                }
            }

            // Handlers attached while unmanaged were subscribed on the old accessor, so they are
            // subscribed again on the new one to keep receiving changes.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        private event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The first handler added starts accessor notifications and removing the last one stops
        /// them, so the accessor listens only while someone is attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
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
        /// Accessors call this with the property name they changed; the CallerMemberName default
        /// covers calls from inside a property.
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
        /// Explicit conversion operator from Realms.RealmValue to EvsaVia.OblaDor.Shared.Realm.Category.CategoryLevel2
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The value as EvsaVia.OblaDor.Shared.Realm.Category.CategoryLevel2 or null if value is null.</returns>
        /// <exception cref="Realms.RealmInvalidCastException">Thrown if value cannot be converted.</exception>
        public static explicit operator CategoryLevel2(RealmValue val)
        {
            if (val.Type == RealmValueType.Null)
            {
                return null;
            }
            return val.AsRealmObject<CategoryLevel2>();
        }

        /// <summary>
        /// Implicit conversion operator from EvsaVia.OblaDor.Shared.Realm.Category.CategoryLevel2 to Realms.RealmValue.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The value as Realms.RealmValue.</returns>
        public static implicit operator RealmValue(CategoryLevel2 val)
        {
            if (val == null)
            {
                return RealmValue.Null;
            }
            return RealmValue.Object(val);
        }

        /// <summary>
        ///  Implicit conversion operator from EvsaVia.OblaDor.Shared.Realm.Category.CategoryLevel2 to Realms.QueryArgument.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The value as Realms.QueryArgument.</returns>
        public static implicit operator QueryArgument(CategoryLevel2 val)
        {
            // This goes through the RealmValue conversion above, so a null object becomes a null
            // query argument.
            return (RealmValue)val;
        }

        /// <summary>
        /// Returns the TypeInfo for this instance. Implementation of System.Reflection.IReflectableType.GetTypeInfo
        /// </summary>
        /// <returns>The TypeInfo for this instance.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// Checks run in order: null, same reference, a deleted-object placeholder (equal only if
        /// this object is no longer valid), a non-Realm object, and finally a comparison of the two
        /// accessors.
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

            if (!(obj is IRealmObjectBase iro))
            {
                return false;
            }

            return Accessor.Equals(iro.Accessor);
        }

        /// <summary>
        /// An unmanaged object falls back to reference hashing; a managed one uses its accessor's
        /// hash, keeping it in step with the accessor-based Equals.
        /// </summary>
        public override int GetHashCode()
        {
            if (!IsManaged)
            {
                return base.GetHashCode();
            }

            return Accessor.GetHashCode();
        }

        public override string ToString()
        {
            return Accessor.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryLevel2"/> class. This is the default constructor required by Realm.
        /// </summary>
        public CategoryLevel2()
        {
        }

        /// <summary>
        /// The Woven attribute points the Realm runtime here to create instances and managed
        /// accessors of this type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class CategoryLevel2ObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Always throws; values are not copied into a realm through this method for this
                // type.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor()
            {
                return new CategoryLevel2ManagedAccessor();
            }

            public IRealmObjectBase CreateInstance()
            {
                return new CategoryLevel2();
            }

            /// <summary>
            /// Always reports no primary key, because the schema declares none for an embedded
            /// object.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = RealmValue.Null;
                return false;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class CategoryLevel2ManagedAccessor : ManagedAccessor, ICategoryLevel2Accessor
        {
            private IList<CategoryLevel3> _categories;
            /// <summary>
            /// The list is fetched once and cached, so later reads return the same live collection.
            /// </summary>
            public IList<CategoryLevel3> Categories => _categories ?? (_categories = GetListValue<CategoryLevel3>("categories"));
            public int? CategoryId
            {
                // A null stored value stays null after the cast to int?.
                get => (int?)GetValue("categoryId");
                set => SetValue("categoryId", value);
            }

            public string CategoryName
            {
                get => (string)GetValue("categoryName");
                set => SetValue("categoryName", value);
            }

            public string DisplayName
            {
                get => (string)GetValue("displayName");
                set => SetValue("displayName", value);
            }

            public int? ParentId
            {
                get => (int?)GetValue("parentId");
                set => SetValue("parentId", value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class CategoryLevel2UnmanagedAccessor : UnmanagedAccessor, ICategoryLevel2Accessor
        {
            public override Realms.Schema.ObjectSchema ObjectSchema => RealmSchema;
            /// <summary>
            /// Read-only, so the same List instance is used for the object's whole unmanaged life;
            /// copying and deserializing fill it with Add.
            /// </summary>
            public IList<CategoryLevel3> Categories { get; } = new List<CategoryLevel3>();

            private int? _categoryId;

            public int? CategoryId
            {
                get => _categoryId;
                set
                {
                    _categoryId = value;
                    // Each setter raises the change under the C# property name, not the stored
                    // name.
                    RaisePropertyChanged("CategoryId");
                }
            }

            private string _categoryName;

            public string CategoryName
            {
                get => _categoryName;
                set
                {
                    _categoryName = value;
                    RaisePropertyChanged("CategoryName");
                }
            }

            private string _displayName;

            public string DisplayName
            {
                get => _displayName;
                set
                {
                    _displayName = value;
                    RaisePropertyChanged("DisplayName");
                }
            }

            private int? _parentId;

            public int? ParentId
            {
                get => _parentId;
                set
                {
                    _parentId = value;
                    RaisePropertyChanged("ParentId");
                }
            }

            public CategoryLevel2UnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Lookups use stored names. The list property "categories" is not served here and
            /// throws, because lists go through GetListValue.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "categoryId" => _categoryId,
                    "categoryName" => _categoryName,
                    "displayName" => _displayName,
                    "parentId" => _parentId,
                    _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
                };
            }

            /// <summary>
            /// Values are assigned through the properties rather than the fields, so setting by
            /// name also raises change notifications.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "categoryId":
                        CategoryId = (int?)val;
                        return;
                    case "categoryName":
                        CategoryName = (string)val;
                        return;
                    case "displayName":
                        DisplayName = (string)val;
                        return;
                    case "parentId":
                        ParentId = (int?)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// The schema has no primary key, so this always throws.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            public override IList<T> GetListValue<T>(string propertyName)
            {
                return propertyName switch
                {
                    "categories" => (IList<T>)Categories,
                    _ => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName),
                };
            }

            /// <summary>
            /// The schema has no set or dictionary properties, so this and GetDictionaryValue
            /// always throw.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        private class CategoryLevel2Serializer : Realms.Serialization.RealmObjectSerializerBase<CategoryLevel2>
        {
            public override string SchemaName => "CategoryLevel2";

            /// <summary>
            /// Writes the fields in schema order inside one BSON document; null values are passed
            /// to WriteValue as they are.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, CategoryLevel2 value)
            {
                context.Writer.WriteStartDocument();
                WriteList(context, args, "categories", value.Categories);
                WriteValue(context, args, "categoryId", value.CategoryId);
                WriteValue(context, args, "categoryName", value.CategoryName);
                WriteValue(context, args, "displayName", value.DisplayName);
                WriteValue(context, args, "parentId", value.ParentId);
                context.Writer.WriteEndDocument();
            }

            protected override CategoryLevel2 CreateInstance() => new CategoryLevel2();

            /// <summary>
            /// Fields are matched by stored name. Unknown fields are skipped, so extra fields in
            /// the input do not stop deserialization.
            /// </summary>
            protected override void ReadValue(CategoryLevel2 instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categoryId":
                        instance.CategoryId = BsonSerializer.LookupSerializer<int?>().Deserialize(context);
                        break;
                    case "categoryName":
                        instance.CategoryName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "displayName":
                        instance.DisplayName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "parentId":
                        instance.ParentId = BsonSerializer.LookupSerializer<int?>().Deserialize(context);
                        break;
                    case "categories":
                        // The base class walks the array and calls ReadArrayElement once per
                        // element.
                        ReadArray(instance, name, context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Each element is deserialized as a CategoryLevel3 and appended to Categories. Names
            /// other than "categories" are ignored.
            /// </summary>
            protected override void ReadArrayElement(CategoryLevel2 instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categories":
                        instance.Categories.Add(BsonSerializer.LookupSerializer<CategoryLevel3>().Deserialize(context));
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Left empty because the schema has no dictionary properties whose fields would arrive
            /// here.
            /// </summary>
            protected override void ReadDocumentField(CategoryLevel2 instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }

        /// <summary>
        /// Both accessors implement this interface, which lets the class swap one for the other
        /// without its properties changing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [PreserveAttribute(AllMembers = true)]
        internal interface ICategoryLevel2Accessor : IRealmAccessor
        {
            IList<CategoryLevel3> Categories { get; }

            int? CategoryId { get; set; }

            string CategoryName { get; set; }

            string DisplayName { get; set; }

            int? ParentId { get; set; }
        }
    }
}
