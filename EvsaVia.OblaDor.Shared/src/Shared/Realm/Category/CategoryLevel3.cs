/*
 * Defines an embedded Realm object with four nullable fields: a category id, a category name, a
 * display name and a parent id. Every public property forwards to an accessor. Until the object is
 * stored, that accessor is an unmanaged one that keeps values in plain fields.
 * `SetManagedAccessor` then swaps in a managed accessor that reads and writes the database by
 * stored name, copying the old values across. The static constructor builds the schema and
 * registers a BSON serializer, and `PropertyChanged` listeners are attached to whichever accessor
 * is current and moved over when it is swapped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using PropertyChanged;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;

namespace EvsaVia.OblaDor.Shared.Realm.Category
{
    [Realms.GeneratedAttribute]
    [Realms.WovenAttribute(typeof(CategoryLevel3.CategoryLevel3ObjectHelper))]
    [Realms.PreserveAttribute(AllMembers = true)]
    public class CategoryLevel3 : Realms.IEmbeddedObject, Realms.IRealmObjectBase, Realms.ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Assigned once by the static constructor; the unmanaged accessor returns this as its
        /// `ObjectSchema`, so it must be built before any instance is used.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema;
        Realms.IRealmAccessor Realms.IRealmObjectBase.Accessor => Accessor;
        /// <summary>
        /// Lazily creates an unmanaged accessor on first access, so a freshly constructed instance
        /// holds its values locally until `SetManagedAccessor` replaces `_accessor`.
        /// </summary>
        private CategoryLevel3.ICategoryLevel3Accessor Accessor => _accessor ?? (_accessor = new CategoryLevel3.CategoryLevel3UnmanagedAccessor(typeof(CategoryLevel3)));
        private CategoryLevel3.ICategoryLevel3Accessor _accessor;

        #region Forwarding properties

        /// <summary>
        /// The mapped name "categoryId" must match the schema entry, the managed accessor keys, the
        /// unmanaged `GetValue`/`SetValue` switches and the serializer; renaming only one of them
        /// breaks lookups. Change notifications come from the accessor, not from this setter.
        /// </summary>
        [Realms.MapToAttribute("categoryId")]
        [DoNotNotify]
        public System.Nullable<int> CategoryId
        {
            get => Accessor.CategoryId;
            set => Accessor.CategoryId = value;
        }

        [Realms.MapToAttribute("categoryName")]
        [DoNotNotify]
        public string CategoryName
        {
            get => Accessor.CategoryName;
            set => Accessor.CategoryName = value;
        }

        [Realms.MapToAttribute("displayName")]
        [DoNotNotify]
        public string DisplayName
        {
            get => Accessor.DisplayName;
            set => Accessor.DisplayName = value;
        }

        [Realms.MapToAttribute("parentId")]
        [DoNotNotify]
        public System.Nullable<int> ParentId
        {
            get => Accessor.ParentId;
            set => Accessor.ParentId = value;
        }



        #endregion

        #region Base overrides

        /// <summary>
        /// Each of these members delegates to the current accessor, so the answers differ before
        /// and after the object becomes managed.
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
        public Realms.IRealmObjectBase Parent => Accessor.GetParent();

        #endregion

        [Realms.Preserve]
        static CategoryLevel3()
        {
            // Declared as an embedded object, so instances live inside a parent object rather than
            // on their own; no property is a primary key.
            var _schemaBuilder = new ObjectSchema.Builder("CategoryLevel3", ObjectSchema.ObjectType.EmbeddedObject);
            // All four properties are nullable and unindexed; `managedName` links each stored name
            // back to its C# property.
            _schemaBuilder.Add(Property.Primitive("categoryId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "CategoryId"));
            _schemaBuilder.Add(Property.Primitive("categoryName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "CategoryName"));
            _schemaBuilder.Add(Property.Primitive("displayName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "DisplayName"));
            _schemaBuilder.Add(Property.Primitive("parentId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: "ParentId"));
            RealmSchema = _schemaBuilder.Build();
            // Registering here makes the serializer available as soon as the type is first
            // touched, before any instance exists.
            Realms.Serialization.RealmObjectSerializer.Register(new CategoryLevel3Serializer());
        }

        /// <summary>
        /// Runs when the object becomes managed. It installs the new accessor and, when both a
        /// helper and a previous accessor exist, copies the old values into it. With
        /// `skipDefaults`, a null `CategoryId` or `ParentId` is not written, so a null `CategoryId`
        /// leaves the managed value as it was; the two strings are copied unconditionally.
        /// </summary>
        void Realms.ISettableManagedAccessor.SetManagedAccessor(Realms.IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (CategoryLevel3.ICategoryLevel3Accessor)managedAccessor;
            // The old accessor is kept before `_accessor` is overwritten so its values can still
            // be read for the copy.
            var oldAccessor = _accessor;
            _accessor = newAccessor;
            if (helper != null && oldAccessor != null)
            {
                if (!skipDefaults || oldAccessor.CategoryId != null) newAccessor.CategoryId = oldAccessor.CategoryId;
                newAccessor.CategoryName = oldAccessor.CategoryName;
                newAccessor.DisplayName = oldAccessor.DisplayName;
                if (!skipDefaults || oldAccessor.ParentId != null) newAccessor.ParentId = oldAccessor.ParentId;
            }

            // Existing listeners were subscribed on the old accessor; subscribing again on the new
            // one keeps them receiving changes after the swap.
            if (this.propertyChanged != null)
            {
                this.SubscribeForNotifications();
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Backing delegate for the public event; null means there are no listeners, which decides
        /// when to subscribe or unsubscribe with the accessor.
        /// </summary>
        private event PropertyChangedEventHandler propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Subscribes only when the first handler arrives, so the accessor holds a single
                // callback no matter how many handlers are attached.
                if (this.propertyChanged == null)
                {
                    this.SubscribeForNotifications();
                }

                this.propertyChanged += value;
            }

            remove
            {
                this.propertyChanged -= value;
                // Once the last handler is removed the delegate becomes null, and only then is the
                // accessor subscription dropped.
                if (this.propertyChanged == null)
                {
                    this.UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// The accessor invokes this with a property name; `CallerMemberName` fills the name only
        /// when it is called without one.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            this.Accessor.SubscribeForNotifications(this.RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            this.Accessor.UnsubscribeFromNotifications();
        }

        #endregion

        #region converters

        /// <summary>
        /// A Null `RealmValue` becomes a null reference; any other value goes through
        /// `AsRealmObject`.
        /// </summary>
        public static explicit operator CategoryLevel3(RealmValue val) => val.Type != RealmValueType.Null ? val.AsRealmObject<CategoryLevel3>() : null;
        /// <summary>
        /// A null instance maps to `RealmValue.Null`, so casting back with the explicit operator
        /// yields null again.
        /// </summary>
        public static implicit operator Realms.RealmValue(CategoryLevel3 val) => val != null ? RealmValue.Object(val) : RealmValue.Null;
        /// <summary>
        /// Goes through the `RealmValue` conversion, so a query argument follows the same null
        /// handling.
        /// </summary>
        public static implicit operator Realms.QueryArgument(CategoryLevel3 val) => (RealmValue)val;

        #endregion

        #region Equality & GetHashCode

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object.</param>
        /// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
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

            // An `InvalidObject` counts as equal only when this object is itself no longer valid.
            if (obj is InvalidObject)
            {
                return !this.IsValid;
            }

            if (!(obj is IRealmObjectBase managedObject))
            {
                return false;
            }

            // Distinct instances compare equal when their accessors compare equal, for example two
            // wrappers that report equal accessors.
            return this.Accessor.Equals(managedObject.Accessor);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. Helps maintain hash algorithms by providing stability.
        /// </summary>
        /// <returns>A hash code for the current System.Object.</returns>
        public override int GetHashCode()
        {
            // Unmanaged objects use the reference hash and managed ones use the accessor hash. The
            // hash therefore changes when the object becomes managed, so it should not sit in a
            // hash-based collection across that change.
            if (!this.IsManaged)
            {
                return base.GetHashCode();
            }

            return this.Accessor.GetHashCode();
        }

        #endregion

        #region IReflectableType implementation

        /// <summary>
        /// This API supports Realm infrastructure and is not intended to be used directly from your code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => this.Accessor.GetTypeInfo(this);

        #endregion


        /// <summary>
        /// Returns the string representation of the Realms.IRealmObject.
        /// </summary>
        /// <returns>The string representation of the Realms.IRealmObject</returns>
        public override string ToString()
        {
            // The text comes from whichever accessor is current, so it differs between managed and
            // unmanaged states.
            return Accessor.ToString();
        }

        /// <summary>
        /// This API supports Realm infrastructure and is not intended to be used directly from your code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class CategoryLevel3ObjectHelper : Realms.Weaving.IRealmObjectHelper
        {
            /// <summary>
            /// Always throws; this helper is used only to create accessors and instances.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public Realms.ManagedAccessor CreateAccessor()
            {
                // Returns a managed accessor with no object attached; `SetManagedAccessor` later
                // receives it as the new accessor.
                return new CategoryLevel3.CategoryLevel3ManagedAccessor();
            }

            public Realms.IRealmObjectBase CreateInstance()
            {
                return new CategoryLevel3();
            }

            /// <summary>
            /// The schema has no primary key, so this always reports false with a Null value.
            /// </summary>
            public bool TryGetPrimaryKeyValue(Realms.IRealmObjectBase instance, out Realms.RealmValue value)
            {
                value = Realms.RealmValue.Null;
                return false;
            }
        }

        /// <summary>
        /// Reads and writes by stored name through the base `ManagedAccessor`; each cast from
        /// `RealmValue` must match the type declared in the schema, for example `int?` for
        /// "categoryId".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class CategoryLevel3ManagedAccessor : Realms.ManagedAccessor, CategoryLevel3.ICategoryLevel3Accessor
        {
            public System.Nullable<int> CategoryId
            {
                get => (System.Nullable<int>)this.GetValue("categoryId");
                set => this.SetValue("categoryId", value);
            }

            public string CategoryName
            {
                get => (string)this.GetValue("categoryName");
                set => this.SetValue("categoryName", value);
            }

            public string DisplayName
            {
                get => (string)this.GetValue("displayName");
                set => this.SetValue("displayName", value);
            }

            public System.Nullable<int> ParentId
            {
                get => (System.Nullable<int>)this.GetValue("parentId");
                set => this.SetValue("parentId", value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class CategoryLevel3UnmanagedAccessor : Realms.UnmanagedAccessor, CategoryLevel3.ICategoryLevel3Accessor
        {
            /// <summary>
            /// Exposes the static schema, so an unmanaged object reports the same schema as a
            /// stored one.
            /// </summary>
            public override Realms.Schema.ObjectSchema ObjectSchema => CategoryLevel3.RealmSchema;
            private System.Nullable<int> _categoryId;
public System.Nullable<int> CategoryId
            {
                get => _categoryId;
                set
                {
                    _categoryId = value;
                    // Raises the notification under the C# property name, for example
                    // "CategoryId", not the stored name "categoryId".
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
            private System.Nullable<int> _parentId;
public System.Nullable<int> ParentId
            {
                get => _parentId;
                set
                {
                    _parentId = value;
                    RaisePropertyChanged("ParentId");
                }
            }
            public CategoryLevel3UnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Looks fields up by stored name and converts them implicitly to `RealmValue`; any
            /// other name throws `MissingMemberException`.
            /// </summary>
            public override Realms.RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "categoryId" => _categoryId,
                    "categoryName" => _categoryName,
                    "displayName" => _displayName,
                    "parentId" => _parentId,
                    _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName)
                };
            }

            /// <summary>
            /// Routes through the property setters rather than the fields, so each successful set
            /// also raises its change notification; an unknown name throws.
            /// </summary>
            public override void SetValue(string propertyName, Realms.RealmValue val)
            {
                switch (propertyName)
                {
                    case "categoryId":
                        // The explicit cast turns a Null `RealmValue` into a null `int?`.
                        this.CategoryId = (System.Nullable<int>)val;
                        break;
case "categoryName":
                        this.CategoryName = (string)val;
                        break;
case "displayName":
                        this.DisplayName = (string)val;
                        break;
case "parentId":
                        this.ParentId = (System.Nullable<int>)val;
                        break;
default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Always throws, because no property is a primary key.
            /// </summary>
            public override void SetValueUnique(string propertyName, Realms.RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            /// <summary>
            /// The schema has no list, set or dictionary properties, so these three lookups always
            /// throw for any name.
            /// </summary>
            public override IList<T> GetListValue<T>([CallerMemberName] string propertyName = null)
            {
                throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);
            }

            public override ISet<T> GetSetValue<T>([CallerMemberName] string propertyName = null)
            {
                throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>([CallerMemberName] string propertyName = null)
            {
                throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class CategoryLevel3Serializer : RealmObjectSerializerBase<CategoryLevel3>
        {
            /// <summary>
            /// Must equal the name given to `ObjectSchema.Builder` in the static constructor.
            /// </summary>
            public override string SchemaName => "CategoryLevel3";
            /// <summary>
            /// Writes one BSON document with the four fields in a fixed order, passing null values
            /// to `WriteValue` unchanged.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, CategoryLevel3 value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "categoryId", value.CategoryId);
WriteValue(context, args, "categoryName", value.CategoryName);
WriteValue(context, args, "displayName", value.DisplayName);
WriteValue(context, args, "parentId", value.ParentId);
                context.Writer.WriteEndDocument();
            }

            protected override CategoryLevel3 CreateInstance() => new CategoryLevel3();

            /// <summary>
            /// Assigns each known field through the public property, so the value lands in
            /// whichever accessor the instance has.
            /// </summary>
            protected override void ReadValue(CategoryLevel3 instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categoryId":
                        instance.CategoryId = BsonSerializer.LookupSerializer<System.Nullable<int>>().Deserialize(context);
                        break;
                    case "categoryName":
                        instance.CategoryName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "displayName":
                        instance.DisplayName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "parentId":
                        instance.ParentId = BsonSerializer.LookupSerializer<System.Nullable<int>>().Deserialize(context);
                        break;
                    default:
                        // Unknown fields are skipped so the reader moves past their value and
                        // stays aligned with the next field name.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Left empty because the object has no array or dictionary fields to fill.
            /// </summary>
            protected override void ReadArrayElement(CategoryLevel3 instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(CategoryLevel3 instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }

        /// <summary>
        /// Shared by the managed and unmanaged accessors, so the forwarding properties work the
        /// same through either one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        internal interface ICategoryLevel3Accessor : Realms.IRealmAccessor
        {
            System.Nullable<int> CategoryId { get; set; }
            string CategoryName { get; set; }
            string DisplayName { get; set; }
            System.Nullable<int> ParentId { get; set; }

        }
    }
}
