/*
 * Realm embedded object for a top-level category: it holds a list of CategoryLevel2 children plus
 * a nullable id, name and display name. Every public property forwards to an accessor. Until Realm
 * attaches the object, a lazily created unmanaged accessor keeps the values in plain fields.
 * SetManagedAccessor then swaps in a managed accessor that reads and writes the database, copying
 * the old values across. Change notifications are subscribed on whichever accessor is current, and
 * only while at least one handler is attached. The static constructor builds the schema and
 * registers the BSON serializer.
 */
using System;
using System.Collections.Generic;
using PropertyChanged;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Realms;
using MongoDB.Bson.Serialization;
using Realms.Schema;
using Realms.Weaving;
using Realms.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson;
using Realms.Sync;
using System.Runtime.Serialization;
using System.Collections;
using System.Reflection;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Category;

namespace EvsaVia.OblaDor.Shared.Realm.Category
{
    [Generated]
    [Woven(typeof(CategoryLevel1ObjectHelper))]
    [Realms.Preserve(AllMembers = true)]
    public partial class CategoryLevel1 : IEmbeddedObject, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Built once in the static constructor; the unmanaged accessor reports it as its
        /// ObjectSchema before the object is attached to a realm.
        /// </summary>
        public static ObjectSchema RealmSchema;

        [Realms.MapTo("categories")]
        public IList<CategoryLevel2> Categories => Accessor.Categories;

        [Realms.MapTo("categoryId")]
        [PropertyChanged.DoNotNotify]
        public int? CategoryId
        {
            get { return Accessor.CategoryId; }
            set { Accessor.CategoryId = value; }
        }

        [Realms.MapTo("categoryName")]
        [PropertyChanged.DoNotNotify]
        public string CategoryName
        {
            get { return Accessor.CategoryName; }
            set { Accessor.CategoryName = value; }
        }

        [Realms.MapTo("displayName")]
        [PropertyChanged.DoNotNotify]
        public string DisplayName
        {
            get { return Accessor.DisplayName; }
            set { Accessor.DisplayName = value; }
        }

        /// <summary>
        /// A type initializer to register the Realm schema and the MongoDB serializer.
        /// </summary>
        [Realms.Preserve]
        static CategoryLevel1()
        {
            // Declared as an embedded object and every property has isPrimaryKey false, which is
            // why the helper reports no primary key and SetValueUnique throws. Each property pairs
            // the stored name with the C# name through managedName.
            var schemaBuilder = new ObjectSchema.Builder("CategoryLevel1", ObjectSchema.ObjectType.EmbeddedObject);
            schemaBuilder.Add(Property.ObjectList("categories", "CategoryLevel2", nameof(Categories)));
            schemaBuilder.Add(Property.Primitive("categoryId", RealmValueType.Int, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: nameof(CategoryId)));
            schemaBuilder.Add(Property.Primitive("categoryName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: nameof(CategoryName)));
            schemaBuilder.Add(Property.Primitive("displayName", RealmValueType.String, isPrimaryKey: false, indexType: IndexType.None, isNullable: true, managedName: nameof(DisplayName)));

            RealmSchema = schemaBuilder.Build();

            // Registering here makes the BSON serializer available as soon as the type is first
            // touched, before any CategoryLevel1 is serialized.
            RealmObjectSerializer.Register(new CategoryLevel1Serializer());
        }

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Created on first use, so a new CategoryLevel1 stores its values in memory until
        /// SetManagedAccessor replaces the accessor.
        /// </summary>
        private ICategoryLevel1Accessor Accessor => _accessor ?? (_accessor = new CategoryLevel1UnmanagedAccessor(typeof(CategoryLevel1)));
        private ICategoryLevel1Accessor _accessor;

        /// <summary>
        /// Values are copied only when there was a previous accessor and a helper was passed. With
        /// skipDefaults the target list is not cleared first, and CategoryId is copied only if it
        /// has a value. For example, an unmanaged CategoryId of null leaves the managed value as it
        /// was. The two strings are copied in every case, even when null.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (ICategoryLevel1Accessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;
            if (helper != null && oldAccessor != null)
            {
                if (!skipDefaults)
                {
                    newAccessor.Categories.Clear();
                }
                ((ICollection<CategoryLevel2>)oldAccessor.Categories).PopulateCollection((ICollection<CategoryLevel2>)newAccessor.Categories, update, skipDefaults);
                if (!skipDefaults || oldAccessor.CategoryId.HasValue)
                {
                    newAccessor.CategoryId = oldAccessor.CategoryId;
                }

                newAccessor.CategoryName = oldAccessor.CategoryName;
                newAccessor.DisplayName = oldAccessor.DisplayName;
            }

            // Existing handlers were subscribed through the old accessor, so they are subscribed
            // again on the new one to keep events firing after the swap.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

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

        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The accessor is subscribed only when the first handler is added. Further
                // handlers just join the delegate, so one accessor subscription serves all of
                // them.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;

                // When the last handler is removed the delegate becomes null, and the accessor
                // subscription is dropped along with it.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// Passed to the accessor as the callback that turns its change reports into
        /// PropertyChanged events on this object.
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
        /// A null RealmValue converts to a null reference, and the two operators below turn a null
        /// reference into RealmValue.Null, so null round-trips in both directions.
        /// </summary>
        public static explicit operator CategoryLevel1(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<CategoryLevel1>();
        public static implicit operator RealmValue(CategoryLevel1 val) => val == null ? RealmValue.Null : RealmValue.Object(val);
        public static implicit operator QueryArgument(CategoryLevel1 val) => val == null ? RealmValue.Null : RealmValue.Object(val);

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

            // Comparing against InvalidObject is true exactly when this object is no longer valid.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            if (!(obj is IRealmObjectBase other))
            {
                return false;
            }

            // Any other Realm object is compared through the accessors, so the result depends on
            // what the accessors hold rather than on which wrapper instance is used.
            return Accessor.Equals(other.Accessor);
        }

        /// <summary>
        /// A managed object hashes through its accessor, matching the accessor-based Equals. An
        /// unmanaged one falls back to reference identity.
        /// </summary>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        public override string ToString() => Accessor.ToString();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class CategoryLevel1ObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                // Values reach the realm through SetManagedAccessor copying from the previous
                // accessor; this path throws if it is ever called.
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public ManagedAccessor CreateAccessor() => new CategoryLevel1ManagedAccessor();

            public IRealmObjectBase CreateInstance() => new CategoryLevel1();

            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                // The object has no primary key, so the key is always reported as absent with a
                // Null value.
                value = RealmValue.Null;
                return false;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class CategoryLevel1ManagedAccessor : ManagedAccessor, ICategoryLevel1Accessor
        {
            private IList<CategoryLevel2> _categories;
            /// <summary>
            /// The realm-backed list is fetched once by its schema name and cached, so repeated
            /// reads return the same list instance.
            /// </summary>
            public IList<CategoryLevel2> Categories => _categories ?? (_categories = GetListValue<CategoryLevel2>("categories"));

            public int? CategoryId
            {
                // Each scalar is read and written by its schema name, and the RealmValue is cast
                // to the property's type. Nullable types let a stored null come back as null.
                get { return (int?)GetValue("categoryId"); }
                set { SetValue("categoryId", value); }
            }

            public string CategoryName
            {
                get { return (string)GetValue("categoryName"); }
                set { SetValue("categoryName", value); }
            }

            public string DisplayName
            {
                get { return (string)GetValue("displayName"); }
                set { SetValue("displayName", value); }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class CategoryLevel1UnmanagedAccessor : UnmanagedAccessor, ICategoryLevel1Accessor
        {
            public override ObjectSchema ObjectSchema => RealmSchema;

            /// <summary>
            /// Backing fields for the detached object. They hold values until SetManagedAccessor
            /// copies them into the managed accessor.
            /// </summary>
            private int? _categoryId;
            private string _categoryName;
            private string _displayName;

            /// <summary>
            /// A plain List, so adding or removing children while detached raises no
            /// property-change report.
            /// </summary>
            public IList<CategoryLevel2> Categories { get; } = new List<CategoryLevel2>();

            public int? CategoryId
            {
                get { return _categoryId; }
                set
                {
                    _categoryId = value;
                    // The base accessor's change reporting runs after each assignment, including
                    // when the new value equals the old one.
                    RaisePropertyChanged();
                }
            }

            public string CategoryName
            {
                get { return _categoryName; }
                set
                {
                    _categoryName = value;
                    RaisePropertyChanged();
                }
            }

            public string DisplayName
            {
                get { return _displayName; }
                set
                {
                    _displayName = value;
                    RaisePropertyChanged();
                }
            }

            public CategoryLevel1UnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Only scalars are reachable here; "categories" is not listed and throws
            /// MissingMemberException, so the list must be read through GetListValue.
            /// </summary>
            public override RealmValue GetValue(string propertyName) => propertyName switch
            {
                "categoryId" => _categoryId,
                "categoryName" => _categoryName,
                "displayName" => _displayName,
                _ => throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
            };

            /// <summary>
            /// The assignments go through the properties rather than the fields, so values set by
            /// name still trigger the change report.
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
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// With no primary key property, unique setting is rejected for every name.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val) => throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");

            /// <summary>
            /// The list is cast to IList&lt;T&gt;, so a call with any T other than CategoryLevel2
            /// fails the cast.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => propertyName switch
            {
                "categories" => (IList<T>)Categories,
                _ => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName),
            };

            /// <summary>
            /// The type has no set or dictionary properties, so both lookups throw for any name.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        internal interface ICategoryLevel1Accessor : IRealmAccessor
        {
            /// <summary>
            /// This common surface lets the public properties work the same way through either the
            /// managed or the unmanaged accessor.
            /// </summary>
            IList<CategoryLevel2> Categories { get; }

            int? CategoryId { get; set; }

            string CategoryName { get; set; }

            string DisplayName { get; set; }
        }
    }
}
