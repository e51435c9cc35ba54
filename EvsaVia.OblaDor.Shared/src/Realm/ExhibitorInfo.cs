/*
 * Maps an exhibitor record onto a Realm database object and to and from BSON documents. Each
 * public property reads and writes through an accessor held in a single field. A new instance
 * lazily gets an unmanaged accessor that keeps values in plain fields and lists.
 * SetManagedAccessor then installs a managed accessor and copies the old values across. The static
 * constructor builds the object schema once and registers the BSON serializer. Property-change
 * events are forwarded from whichever accessor is current, but only while at least one handler is
 * attached.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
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
using EvsaVia.OblaDor.Shared.Realm.Brand;

namespace EvsaVia.OblaDor.Realm
{
    /// <summary>
    /// The Woven attribute names ExhibitorInfoObjectHelper as this type's helper. Every persisted
    /// property below is a thin wrapper over Accessor, so its behaviour depends on whether the
    /// managed or the unmanaged accessor is installed at the time of the call.
    /// </summary>
    [Generated]
    [Woven(typeof(ExhibitorInfo.ExhibitorInfoObjectHelper))]
    [Preserve(AllMembers = true)]
    public class ExhibitorInfo : IRealmObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// Assigned once by the static constructor and returned as ObjectSchema by the unmanaged
        /// accessor. Property names here must match the MapTo names and the string keys used by
        /// both accessors and the serializer.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Stays null until the first read of Accessor or a call to SetManagedAccessor.
        /// SetManagedAccessor checks for null to decide whether there are earlier values to copy.
        /// </summary>
        private IExhibitorInfoAccessor? _accessor;

        /// <summary>
        /// The DoNotNotify attributes keep the PropertyChanged weaver from adding its own change
        /// code here. Change events instead come from the accessor, through
        /// SubscribeForNotifications or the unmanaged accessor's setters.
        /// </summary>
        [PrimaryKey]
        [MapTo("_id")]
        [DoNotNotify]
        public ObjectId Id
        {
            get => Accessor.Id;
            // On a managed object this goes through SetValueUnique, the only route that accepts
            // "_id". On an unmanaged object the value is simply stored.
            set => Accessor.Id = value;
        }

        /// <summary>
        /// Required, and registered in the schema as a non-nullable string, although the accessor
        /// interface types it as string?.
        /// </summary>
        [MapTo("_partition")]
        [Required]
        [DoNotNotify]
        public string Partition
        {
            get => Accessor.Partition;
            set => Accessor.Partition = value;
        }

        /// <summary>
        /// A link to a separate Brand object, stored under "_brand_id". SetManagedAccessor adds the
        /// linked Brand to the realm before assigning it, and the serializer reads it back by id.
        /// </summary>
        [MapTo("_brand_id")]
        [DoNotNotify]
        public Brand? MainBrand
        {
            get => Accessor.MainBrand;
            set => Accessor.MainBrand = value;
        }

        [MapTo("exhibitorUri")]
        [DoNotNotify]
        public string? ExhibitorUri
        {
            get => Accessor.ExhibitorUri;
            set => Accessor.ExhibitorUri = value;
        }

        [MapTo("companyInformation")]
        [DoNotNotify]
        public CompanyInformation? CompanyInformation
        {
            get => Accessor.CompanyInformation;
            set => Accessor.CompanyInformation = value;
        }

        [MapTo("contactInfo")]
        [DoNotNotify]
        public ContactInfo? ContactInfo
        {
            get => Accessor.ContactInfo;
            set => Accessor.ContactInfo = value;
        }

        /// <summary>
        /// Typed string? here, but marked Required and registered as non-nullable in the schema,
        /// unlike ExhibitorCoreUniversalBrandId, which is nullable.
        /// </summary>
        [MapTo("exhibitorCoreBrandId")]
        [Required]
        [DoNotNotify]
        public string? ExhibitorCoreBrandId
        {
            get => Accessor.ExhibitorCoreBrandId;
            set => Accessor.ExhibitorCoreBrandId = value;
        }

        [MapTo("exhibitorCoreUniversalBrandId")]
        [DoNotNotify]
        public string? ExhibitorCoreUniversalBrandId
        {
            get => Accessor.ExhibitorCoreUniversalBrandId;
            set => Accessor.ExhibitorCoreUniversalBrandId = value;
        }

        /// <summary>
        /// A non-nullable int whose default is 0. When a copy runs with skipDefaults, a value of 0
        /// is treated as unset and is not written.
        /// </summary>
        [MapTo("marketId")]
        [DoNotNotify]
        public int MarketId
        {
            get => Accessor.MarketId;
            set => Accessor.MarketId = value;
        }

        /// <summary>
        /// Nullable, so its default is null rather than false. Under skipDefaults, null is skipped
        /// but false is copied, because false != default(bool?) holds.
        /// </summary>
        [MapTo("newToMarket")]
        [DoNotNotify]
        public bool? NewToMarket
        {
            get => Accessor.NewToMarket;
            set => Accessor.NewToMarket = value;
        }

        /// <summary>
        /// Has a getter only, so callers change the contents in place. The list instance belongs to
        /// the current accessor, so a reference taken before the object becomes managed points at
        /// the old unmanaged list.
        /// </summary>
        [MapTo("showrooms")]
        public IList<Showroom> Showrooms => Accessor.Showrooms;

        /// <summary>
        /// Registered as a list of non-nullable strings, even though the element type is string?.
        /// The same holds for the other three string lists below.
        /// </summary>
        [MapTo("specialProductServiceOfferings")]
        [Required]
        public IList<string?> SpecialProductServiceOfferings => Accessor.SpecialProductServiceOfferings;

        [MapTo("exhibitorBuyingPreferences")]
        [Required]
        public IList<string?> ExhibitorBuyingPreferences => Accessor.ExhibitorBuyingPreferences;

        [MapTo("pricePoints")]
        [Required]
        public IList<string?> PricePoints => Accessor.PricePoints;

        [MapTo("styles")]
        [Required]
        public IList<string?> Styles => Accessor.Styles;

        [MapTo("showSpecials")]
        public IList<ShowSpecialInfo> ShowSpecials => Accessor.ShowSpecials;

        /// <summary>
        /// Runs once, before the type is first used. It registers each persisted property with its
        /// stored name, its value type, whether it is a primary key, its index type, whether it is
        /// nullable, and its C# name. It then registers the BSON serializer for this type, so it
        /// must stay in step with ExhibitorInfoSerializer.
        /// </summary>
        [Preserve]
        static ExhibitorInfo()
        {
            var schemaBuilder = new ObjectSchema.Builder("ExhibitorInfo", ObjectSchema.ObjectType.RealmObject);
            schemaBuilder.Add(Property.Primitive("_id", RealmValueType.ObjectId, true, IndexType.None, false, "Id"));
            schemaBuilder.Add(Property.Primitive("_partition", RealmValueType.String, false, IndexType.None, false, "Partition"));
            schemaBuilder.Add(Property.Object("_brand_id", "Brand", "MainBrand"));
            schemaBuilder.Add(Property.Primitive("exhibitorUri", RealmValueType.String, false, IndexType.None, true, "ExhibitorUri"));
            schemaBuilder.Add(Property.Object("companyInformation", "CompanyInformation", "CompanyInformation"));
            schemaBuilder.Add(Property.Object("contactInfo", "ContactInfo", "ContactInfo"));
            schemaBuilder.Add(Property.Primitive("exhibitorCoreBrandId", RealmValueType.String, false, IndexType.None, false, "ExhibitorCoreBrandId"));
            schemaBuilder.Add(Property.Primitive("exhibitorCoreUniversalBrandId", RealmValueType.String, false, IndexType.None, true, "ExhibitorCoreUniversalBrandId"));
            schemaBuilder.Add(Property.Primitive("marketId", RealmValueType.Int, false, IndexType.None, false, "MarketId"));
            schemaBuilder.Add(Property.Primitive("newToMarket", RealmValueType.Bool, false, IndexType.None, true, "NewToMarket"));
            schemaBuilder.Add(Property.ObjectList("showrooms", "Showroom", "Showrooms"));
            schemaBuilder.Add(Property.PrimitiveList("specialProductServiceOfferings", RealmValueType.String, false, "SpecialProductServiceOfferings"));
            schemaBuilder.Add(Property.PrimitiveList("exhibitorBuyingPreferences", RealmValueType.String, false, "ExhibitorBuyingPreferences"));
            schemaBuilder.Add(Property.PrimitiveList("pricePoints", RealmValueType.String, false, "PricePoints"));
            schemaBuilder.Add(Property.PrimitiveList("styles", RealmValueType.String, false, "Styles"));
            schemaBuilder.Add(Property.ObjectList("showSpecials", "ShowSpecialInfo", "ShowSpecials"));
            RealmSchema = schemaBuilder.Build();

            RealmObjectSerializer.Register(new ExhibitorInfoSerializer());
        }

        /// <summary>
        /// The null-coalescing assignment creates the unmanaged accessor on first use. A plain `new
        /// ExhibitorInfo()` therefore keeps its values in memory until SetManagedAccessor replaces
        /// the accessor.
        /// </summary>
        private IExhibitorInfoAccessor Accessor => _accessor ??= new ExhibitorInfoUnmanagedAccessor(typeof(ExhibitorInfo));

        /// <summary>
        /// This and the following state members are all read through Accessor. Their values change
        /// when SetManagedAccessor swaps the accessor. The attributes leave them out of
        /// data-contract and XML serialization.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        [IgnoreDataMember]
        [XmlIgnore]
        public Realms.Realm? Realm => Accessor.Realm;

        [IgnoreDataMember]
        [XmlIgnore]
        public ObjectSchema? ObjectSchema => Accessor.ObjectSchema;

        [IgnoreDataMember]
        [XmlIgnore]
        public DynamicObjectApi? DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember]
        [XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Exposes the current accessor through IRealmObjectBase. Equals depends on this to compare
        /// another object's accessor with this one.
        /// </summary>
        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        /// <summary>
        /// Installs the new accessor before copying anything, so the copy reads from the old
        /// accessor and writes to the new one. Values are copied only when both a helper and an
        /// earlier accessor exist. If _accessor was never created, there is nothing to carry over.
        /// The cast throws if managedAccessor does not implement IExhibitorInfoAccessor.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper? helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IExhibitorInfoAccessor)managedAccessor;
            var oldAccessor = _accessor;
            _accessor = newAccessor;

            if (helper != null && oldAccessor != null)
            {
                // Without skipDefaults, each managed list is emptied before the populate calls
                // below, so any items it already held are dropped.
                if (!skipDefaults)
                {
                    newAccessor.Showrooms.Clear();
                    newAccessor.SpecialProductServiceOfferings.Clear();
                    newAccessor.ExhibitorBuyingPreferences.Clear();
                    newAccessor.PricePoints.Clear();
                    newAccessor.Styles.Clear();
                    newAccessor.ShowSpecials.Clear();
                }

                // set primary key first
                if (!skipDefaults || oldAccessor.Id != default)
                {
                    newAccessor.Id = oldAccessor.Id;
                }

                // Partition, the link and the strings are copied whatever skipDefaults says. Only
                // Id, MarketId and NewToMarket are checked against their defaults.
                newAccessor.Partition = oldAccessor.Partition;
                // Adds the linked Brand to the same realm first, passing the update flag through,
                // so the assignment below links to an object in that realm. This step is skipped
                // when the Brand is null or the accessor has no Realm.
                if (oldAccessor.MainBrand != null && managedAccessor.Realm != null)
                {
                    managedAccessor.Realm.Add(oldAccessor.MainBrand, update: update);
                }
                newAccessor.MainBrand = oldAccessor.MainBrand;
                newAccessor.ExhibitorUri = oldAccessor.ExhibitorUri;
                // CompanyInformation and ContactInfo are assigned directly, with no separate Add
                // call like the one for MainBrand.
                newAccessor.CompanyInformation = oldAccessor.CompanyInformation;
                newAccessor.ContactInfo = oldAccessor.ContactInfo;
                newAccessor.ExhibitorCoreBrandId = oldAccessor.ExhibitorCoreBrandId;
                newAccessor.ExhibitorCoreUniversalBrandId = oldAccessor.ExhibitorCoreUniversalBrandId;
                // Example: with skipDefaults set and an old MarketId of 0, this block is skipped.
                // With a MarketId of 12, it copies 12.
                if (!skipDefaults || oldAccessor.MarketId != default)
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }

                if (!skipDefaults || oldAccessor.NewToMarket != default)
                {
                    newAccessor.NewToMarket = oldAccessor.NewToMarket;
                }

                // Each list is copied from the old accessor's list into the new accessor's list,
                // with the same update and skipDefaults flags.
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.Showrooms, newAccessor.Showrooms, update, skipDefaults);
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.SpecialProductServiceOfferings, newAccessor.SpecialProductServiceOfferings, update, skipDefaults);
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.ExhibitorBuyingPreferences, newAccessor.ExhibitorBuyingPreferences, update, skipDefaults);
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.PricePoints, newAccessor.PricePoints, update, skipDefaults);
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.Styles, newAccessor.Styles, update, skipDefaults);
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.ShowSpecials, newAccessor.ShowSpecials, update, skipDefaults);
            }

            // If handlers were attached before the swap, they are subscribed again on the new
            // accessor, so events continue to arrive after the object becomes managed.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Holds the attached handlers. Null means there is no subscriber, and the add and remove
        /// accessors test exactly that.
        /// </summary>
        private event PropertyChangedEventHandler? _propertyChanged;
        public event PropertyChangedEventHandler? PropertyChanged
        {
            // Subscribes to the accessor only when the first handler arrives, so adding a second
            // handler does not create a second subscription.
            add
            {
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }

                _propertyChanged += value;
            }

            // After the last handler is removed the delegate becomes null, and the accessor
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
        /// CallerMemberName supplies the caller's name only when no name is passed. The accessor
        /// calls this method as a callback, and the unmanaged setters pass explicit names such as
        /// "MarketId".
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications()
        {
            // Hands RaisePropertyChanged to the accessor as the callback it uses to report
            // changes.
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            Accessor.UnsubscribeFromNotifications();
        }

        /// <summary>
        /// A RealmValue of type Null becomes a null reference, and any other value is read as an
        /// ExhibitorInfo object. The two implicit operators go the other way: null becomes
        /// RealmValue.Null, and the QueryArgument conversion goes through RealmValue, so an
        /// instance can be passed directly as a query argument.
        /// </summary>
        public static explicit operator ExhibitorInfo?(RealmValue val) => val.Type != RealmValueType.Null ? val.AsRealmObject<ExhibitorInfo>() : null;
        public static implicit operator RealmValue(ExhibitorInfo? val) => val == null ? RealmValue.Null : RealmValue.Object(val);
        public static implicit operator QueryArgument(ExhibitorInfo? val) => (RealmValue)val;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "This is internal API that we might need to change without warning.")]
        public System.Reflection.TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <summary>
        /// The checks run in this order. Null is never equal, and the same reference always is. An
        /// InvalidObject counts as equal only when this object is no longer valid. Any object that
        /// is not a Realm object is unequal. Otherwise the two accessors are compared, so two
        /// distinct ExhibitorInfo instances are equal when their accessors are.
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
        /// An unmanaged object uses the reference-based hash, while a managed one uses its
        /// accessor's hash to match the accessor comparison in Equals. An instance's hash code can
        /// therefore differ before and after it becomes managed.
        /// </summary>
        public override int GetHashCode()
        {
            if (!IsManaged)
            {
                return base.GetHashCode();
            }
            else
            {
                return Accessor.GetHashCode();
            }
        }

        public override string ToString()
        {
            // Delegates to the accessor, so the text can change once the object becomes managed.
            return Accessor.ToString();
        }

        /// <summary>
        /// Gives Realm a factory for managed accessors and new instances, plus a way to read the
        /// primary key. The Woven attribute on the class points here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ExhibitorInfoObjectHelper : IRealmObjectHelper
        {
            /// <summary>
            /// Always throws InvalidOperationException. Values move into a managed object through
            /// SetManagedAccessor.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new System.InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new ExhibitorInfoManagedAccessor();

            public IRealmObjectBase CreateInstance() => new ExhibitorInfo();

            /// <summary>
            /// Always returns true, because this type has a primary key. The cast requires the
            /// instance's accessor to implement IExhibitorInfoAccessor.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IExhibitorInfoAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// Reads and writes each value through the ManagedAccessor base, using the stored property
        /// names registered in the schema.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ExhibitorInfoManagedAccessor : ManagedAccessor, IExhibitorInfoAccessor
        {
            /// <summary>
            /// Each list field is filled on its first read and reused afterwards, so GetListValue
            /// runs at most once per list for this accessor.
            /// </summary>
            private IList<Showroom>? _showrooms;
            private IList<string?>? _specialProductServiceOfferings;
            private IList<string?>? _exhibitorBuyingPreferences;
            private IList<string?>? _pricePoints;
            private IList<string?>? _styles;
            private IList<ShowSpecialInfo>? _showSpecials;

            public ObjectId Id
            {
                get => (ObjectId)GetValue("_id");
                // SetValueUnique is used only for the primary key. Every other setter in this
                // class calls SetValue.
                set => SetValueUnique("_id", value);
            }

            public string? Partition
            {
                // The RealmValue is cast to the property's own type. A missing optional value
                // becomes null for the reference and nullable types, such as NewToMarket.
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public Brand? MainBrand
            {
                get => (Brand)GetValue("_brand_id");
                set => SetValue("_brand_id", value);
            }

            public string? ExhibitorUri
            {
                get => (string)GetValue("exhibitorUri");
                set => SetValue("exhibitorUri", value);
            }

            public CompanyInformation? CompanyInformation
            {
                get => (CompanyInformation)GetValue("companyInformation");
                set => SetValue("companyInformation", value);
            }

            public ContactInfo? ContactInfo
            {
                get => (ContactInfo)GetValue("contactInfo");
                set => SetValue("contactInfo", value);
            }

            public string? ExhibitorCoreBrandId
            {
                get => (string)GetValue("exhibitorCoreBrandId");
                set => SetValue("exhibitorCoreBrandId", value);
            }

            public string? ExhibitorCoreUniversalBrandId
            {
                get => (string)GetValue("exhibitorCoreUniversalBrandId");
                set => SetValue("exhibitorCoreUniversalBrandId", value);
            }

            public int MarketId
            {
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public bool? NewToMarket
            {
                get => (bool?)GetValue("newToMarket");
                set => SetValue("newToMarket", value);
            }

            public IList<Showroom> Showrooms
            {
                get
                {
                    // Example: the first read of Showrooms calls
                    // GetListValue<Showroom>("showrooms") and stores the result. Every later read
                    // returns that same instance.
                    if (_showrooms == null)
                    {
                        _showrooms = GetListValue<Showroom>("showrooms");
                    }

                    return _showrooms;
                }
            }

            public IList<string?> SpecialProductServiceOfferings
            {
                get
                {
                    if (_specialProductServiceOfferings == null)
                    {
                        _specialProductServiceOfferings = GetListValue<string?>("specialProductServiceOfferings");
                    }

                    return _specialProductServiceOfferings;
                }
            }

            public IList<string?> ExhibitorBuyingPreferences
            {
                get
                {
                    if (_exhibitorBuyingPreferences == null)
                    {
                        _exhibitorBuyingPreferences = GetListValue<string?>("exhibitorBuyingPreferences");
                    }

                    return _exhibitorBuyingPreferences;
                }
            }

            public IList<string?> PricePoints
            {
                get
                {
                    if (_pricePoints == null)
                    {
                        _pricePoints = GetListValue<string?>("pricePoints");
                    }

                    return _pricePoints;
                }
            }

            public IList<string?> Styles
            {
                get
                {
                    if (_styles == null)
                    {
                        _styles = GetListValue<string?>("styles");
                    }

                    return _styles;
                }
            }

            public IList<ShowSpecialInfo> ShowSpecials
            {
                get
                {
                    if (_showSpecials == null)
                    {
                        _showSpecials = GetListValue<ShowSpecialInfo>("showSpecials");
                    }

                    return _showSpecials;
                }
            }
        }

        /// <summary>
        /// Keeps all values in plain fields and lists until the object becomes managed. Each setter
        /// raises a change event with the property's name on every assignment, even when the new
        /// value is the same as the old one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ExhibitorInfoUnmanagedAccessor : UnmanagedAccessor, IExhibitorInfoAccessor
        {
            /// <summary>
            /// Returns the static schema built by ExhibitorInfo's static constructor.
            /// </summary>
            public override ObjectSchema ObjectSchema => ExhibitorInfo.RealmSchema;

            private ObjectId _id;
            public ObjectId Id
            {
                get => _id;
                set
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }

            private string? _partition;
            public string? Partition
            {
                get => _partition;
                set
                {
                    _partition = value;
                    RaisePropertyChanged("Partition");
                }
            }

            private Brand? _mainBrand;
            public Brand? MainBrand
            {
                get => _mainBrand;
                set
                {
                    _mainBrand = value;
                    RaisePropertyChanged("MainBrand");
                }
            }

            private string? _exhibitorUri;
            public string? ExhibitorUri
            {
                get => _exhibitorUri;
                set
                {
                    _exhibitorUri = value;
                    RaisePropertyChanged("ExhibitorUri");
                }
            }

            private CompanyInformation? _companyInformation;
            public CompanyInformation? CompanyInformation
            {
                get => _companyInformation;
                set
                {
                    _companyInformation = value;
                    RaisePropertyChanged("CompanyInformation");
                }
            }

            private ContactInfo? _contactInfo;
            public ContactInfo? ContactInfo
            {
                get => _contactInfo;
                set
                {
                    _contactInfo = value;
                    RaisePropertyChanged("ContactInfo");
                }
            }

            private string? _exhibitorCoreBrandId;
            public string? ExhibitorCoreBrandId
            {
                get => _exhibitorCoreBrandId;
                set
                {
                    _exhibitorCoreBrandId = value;
                    RaisePropertyChanged("ExhibitorCoreBrandId");
                }
            }

            private string? _exhibitorCoreUniversalBrandId;
            public string? ExhibitorCoreUniversalBrandId
            {
                get => _exhibitorCoreUniversalBrandId;
                set
                {
                    _exhibitorCoreUniversalBrandId = value;
                    RaisePropertyChanged("ExhibitorCoreUniversalBrandId");
                }
            }

            private int _marketId;
            public int MarketId
            {
                get => _marketId;
                set
                {
                    _marketId = value;
                    RaisePropertyChanged("MarketId");
                }
            }

            private bool? _newToMarket;
            public bool? NewToMarket
            {
                get => _newToMarket;
                set
                {
                    _newToMarket = value;
                    RaisePropertyChanged("NewToMarket");
                }
            }

            /// <summary>
            /// Each list is an ordinary List&lt;T&gt; created together with the accessor. The
            /// references cannot be replaced, so callers only change the contents.
            /// </summary>
            public IList<Showroom> Showrooms { get; } = new List<Showroom>();
            public IList<string?> SpecialProductServiceOfferings { get; } = new List<string?>();
            public IList<string?> ExhibitorBuyingPreferences { get; } = new List<string?>();
            public IList<string?> PricePoints { get; } = new List<string?>();
            public IList<string?> Styles { get; } = new List<string?>();
            public IList<ShowSpecialInfo> ShowSpecials { get; } = new List<ShowSpecialInfo>();

            /// <summary>
            /// Passes the model type to the UnmanagedAccessor base.
            /// </summary>
            public ExhibitorInfoUnmanagedAccessor(Type objectType)
                : base(objectType)
            {
            }

            /// <summary>
            /// Maps stored property names to fields, with each value converted implicitly to
            /// RealmValue. List properties are not served here but by GetListValue. Any other name
            /// throws MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                return propertyName switch
                {
                    "_id" => _id,
                    "_partition" => _partition,
                    "_brand_id" => _mainBrand,
                    "exhibitorUri" => _exhibitorUri,
                    "companyInformation" => _companyInformation,
                    "contactInfo" => _contactInfo,
                    "exhibitorCoreBrandId" => _exhibitorCoreBrandId,
                    "exhibitorCoreUniversalBrandId" => _exhibitorCoreUniversalBrandId,
                    "marketId" => _marketId,
                    "newToMarket" => _newToMarket,
                    _ => throw new MissingMemberException($"The object does not have a gettable Realm property with name {propertyName}"),
                };
            }

            /// <summary>
            /// Assigns through the public properties, so each change also raises its event. "_id"
            /// is refused, because the primary key may be set only through SetValueUnique.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        throw new InvalidOperationException($"Cannot set the value of a primary key property with {nameof(SetValue)}. You need to use {nameof(SetValueUnique)}");
                    case "_partition":
                        Partition = (string?)val;
                        break;
                    case "_brand_id":
                        MainBrand = (Brand?)val;
                        break;
                    case "exhibitorUri":
                        ExhibitorUri = (string?)val;
                        break;
                    case "companyInformation":
                        CompanyInformation = (CompanyInformation?)val;
                        break;
                    case "contactInfo":
                        ContactInfo = (ContactInfo?)val;
                        break;
                    case "exhibitorCoreBrandId":
                        ExhibitorCoreBrandId = (string?)val;
                        break;
                    case "exhibitorCoreUniversalBrandId":
                        ExhibitorCoreUniversalBrandId = (string?)val;
                        break;
                    case "marketId":
                        // The cast assumes the RealmValue holds an int.
                        MarketId = (int)val;
                        break;
                    case "newToMarket":
                        NewToMarket = (bool?)val;
                        break;
                    default:
                        throw new MissingMemberException($"The object does not have a settable Realm property with name {propertyName}");
                }
            }

            /// <summary>
            /// The mirror image of SetValue: any name other than "_id" throws
            /// InvalidOperationException.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException($"Cannot set the value of non primary key property ({propertyName}) with {nameof(SetValueUnique)}");
                }

                Id = (ObjectId)val;
            }

            /// <summary>
            /// Returns the stored list cast to IList&lt;T&gt;. If T does not match the list's
            /// element type, for example asking for IList&lt;string&gt; from "showrooms", the cast
            /// throws InvalidCastException.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => propertyName switch
            {
                "showrooms" => (IList<T>)Showrooms,
                "specialProductServiceOfferings" => (IList<T>)SpecialProductServiceOfferings,
                "exhibitorBuyingPreferences" => (IList<T>)ExhibitorBuyingPreferences,
                "pricePoints" => (IList<T>)PricePoints,
                "styles" => (IList<T>)Styles,
                "showSpecials" => (IList<T>)ShowSpecials,
                _ => throw new MissingMemberException($"The object does not have a Realm list property with name {propertyName}"),
            };

            /// <summary>
            /// This model has no set properties, so every name throws.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm set property with name {propertyName}");
            }

            /// <summary>
            /// This model has no dictionary properties, so every name throws.
            /// </summary>
            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException($"The object does not have a Realm dictionary property with name {propertyName}");
            }
        }

        /// <summary>
        /// The single contract shared by the managed and unmanaged accessors. ExhibitorInfo and
        /// ExhibitorInfoSerializer work only through it, so a new property needs a member here and
        /// in both accessor classes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        internal interface IExhibitorInfoAccessor : IRealmAccessor
        {
            ObjectId Id { get; set; }
            string? Partition { get; set; }
            Brand? MainBrand { get; set; }
            string? ExhibitorUri { get; set; }
            CompanyInformation? CompanyInformation { get; set; }
            ContactInfo? ContactInfo { get; set; }
            string? ExhibitorCoreBrandId { get; set; }
            string? ExhibitorCoreUniversalBrandId { get; set; }
            int MarketId { get; set; }
            bool? NewToMarket { get; set; }
            IList<Showroom> Showrooms { get; }
            IList<string?> SpecialProductServiceOfferings { get; }
            IList<string?> ExhibitorBuyingPreferences { get; }
            IList<string?> PricePoints { get; }
            IList<string?> Styles { get; }
            IList<ShowSpecialInfo> ShowSpecials { get; }
        }

        /// <summary>
        /// Registered by the static constructor. It writes and reads an ExhibitorInfo as a BSON
        /// document, using the stored names from the schema as field names.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class ExhibitorInfoSerializer : RealmObjectSerializerBase<ExhibitorInfo>
        {
            public override string SchemaName => "ExhibitorInfo";

            /// <summary>
            /// Writes one document with every scalar field, then every list, in schema order, each
            /// under its stored name.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ExhibitorInfo value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.Partition);
                WriteValue(context, args, "_brand_id", value.MainBrand);
                WriteValue(context, args, "exhibitorUri", value.ExhibitorUri);
                WriteValue(context, args, "companyInformation", value.CompanyInformation);
                WriteValue(context, args, "contactInfo", value.ContactInfo);
                WriteValue(context, args, "exhibitorCoreBrandId", value.ExhibitorCoreBrandId);
                WriteValue(context, args, "exhibitorCoreUniversalBrandId", value.ExhibitorCoreUniversalBrandId);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "newToMarket", value.NewToMarket);
                WriteList(context, args, "showrooms", value.Showrooms);
                WriteList(context, args, "specialProductServiceOfferings", value.SpecialProductServiceOfferings);
                WriteList(context, args, "exhibitorBuyingPreferences", value.ExhibitorBuyingPreferences);
                WriteList(context, args, "pricePoints", value.PricePoints);
                WriteList(context, args, "styles", value.Styles);
                WriteList(context, args, "showSpecials", value.ShowSpecials);
                context.Writer.WriteEndDocument();
            }

            /// <summary>
            /// Deserialization starts from a fresh, unmanaged instance, so values read here land in
            /// the unmanaged accessor.
            /// </summary>
            protected override ExhibitorInfo CreateInstance() => new ExhibitorInfo();

            /// <summary>
            /// Chooses a reader by field name. Scalars use the BSON serializer for their type. The
            /// list names go to ReadArray, and ReadArrayElement below handles one element of the
            /// named list. Unknown names are skipped.
            /// </summary>
            protected override void ReadValue(ExhibitorInfo instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "_brand_id":
                        // The Brand link is resolved by id through the Realm serializer for Brand,
                        // rather than read as a whole embedded document.
                        instance.MainBrand = Realms.Serialization.RealmObjectSerializer.LookupSerializer<Brand>().DeserializeById(context);
                        break;
                    case "exhibitorUri":
                        instance.ExhibitorUri = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "companyInformation":
                        instance.CompanyInformation = BsonSerializer.LookupSerializer<CompanyInformation>().Deserialize(context);
                        break;
                    case "contactInfo":
                        instance.ContactInfo = BsonSerializer.LookupSerializer<ContactInfo>().Deserialize(context);
                        break;
                    case "exhibitorCoreBrandId":
                        instance.ExhibitorCoreBrandId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "exhibitorCoreUniversalBrandId":
                        instance.ExhibitorCoreUniversalBrandId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "newToMarket":
                        instance.NewToMarket = BsonSerializer.LookupSerializer<bool?>().Deserialize(context);
                        break;
                    case "showrooms":
                    case "showSpecials":
                    case "pricePoints":
                    case "specialProductServiceOfferings":
                    case "exhibitorBuyingPreferences":
                    case "styles":
                        ReadArray(instance, name, context);
                        break;
                    default:
                        // Skipping the value keeps the reader positioned on the next field, so
                        // extra fields in the document do not stop the read.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Appends one deserialized element to the matching list. The lists are never cleared
            /// here, so elements add to whatever the instance already holds. A name outside the six
            /// list names is ignored.
            /// </summary>
            protected override void ReadArrayElement(ExhibitorInfo instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "showrooms":
                        instance.Showrooms.Add(BsonSerializer.LookupSerializer<Showroom>().Deserialize(context));
                        break;
                    case "specialProductServiceOfferings":
                        instance.SpecialProductServiceOfferings.Add(BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        break;
                    case "exhibitorBuyingPreferences":
                        instance.ExhibitorBuyingPreferences.Add(BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        break;
                    case "pricePoints":
                        instance.PricePoints.Add(BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        break;
                    case "styles":
                        instance.Styles.Add(BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        break;
                    case "showSpecials":
                        instance.ShowSpecials.Add(BsonSerializer.LookupSerializer<ShowSpecialInfo>().Deserialize(context));
                        break;
                }
            }

            /// <summary>
            /// Does nothing, so no field of this type is read through this method.
            /// </summary>
            protected override void ReadDocumentField(ExhibitorInfo instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
