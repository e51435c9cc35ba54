/*
 * Defines a market record stored by the Realm object database, where every property reads and
 * writes through an accessor object rather than through fields of its own. A new instance starts
 * with an unmanaged accessor that keeps values in plain fields and lists. When Realm takes the
 * object over, SetManagedAccessor installs a managed accessor that works on the stored row, and
 * copies the earlier values into it. RealmSchema, both accessors' property-name switches and the
 * BSON serializer all key on the same stored names, such as "marketInformation" for
 * DisplayAttributes. Change notifications are wired to the current accessor only while at least
 * one PropertyChanged handler is attached, and are wired again after an accessor swap.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms;
using Realms.Schema;
using Realms.Serialization;

#nullable enable

namespace EvsaVia.OblaDor.Realm
{
    /// <summary>
    /// WovenAttribute points Realm at MarketObjectHelper, which Realm uses to create instances and
    /// managed accessors of this type and to read the primary key.
    /// </summary>
    [Realms.GeneratedAttribute]
    [Realms.WovenAttribute(typeof(Market.MarketObjectHelper))]
    [Realms.PreserveAttribute(AllMembers = true)]
    public class Market : Realms.IRealmObject, Realms.IRealmObjectBase, Realms.ISettableManagedAccessor, System.ComponentModel.INotifyPropertyChanged, System.Reflection.IReflectableType
        
    {
        /// <summary>
        /// Schema registered under the name "Market": each entry pairs the stored name with the C#
        /// property name given as managedName, and its nullability matches the C# type below. For
        /// example, "channelId" is a non-nullable Int and so ChannelId is int, while
        /// "cycleFromDate" is nullable and so CycleFromDate is DateTimeOffset?. "marketInformation"
        /// is a list of "DisplayAttribute" objects and "concurrentMarket" is a single link to a
        /// "ConcurrentMarket" object.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema = new Realms.Schema.ObjectSchema.Builder("Market", Realms.Schema.ObjectSchema.ObjectType.RealmObject) {
            Realms.Schema.Property.Primitive("_id", Realms.RealmValueType.ObjectId, isPrimaryKey: true, indexType: Realms.IndexType.None, isNullable: false, managedName: "Id"),
            Realms.Schema.Property.Primitive("_partition", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "Partition"),
            Realms.Schema.Property.PrimitiveList("categories", Realms.RealmValueType.String, areElementsNullable: false, managedName: "Categories"),
            Realms.Schema.Property.Primitive("channelId", Realms.RealmValueType.Int, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "ChannelId"),
            Realms.Schema.Property.Primitive("channelImageUrl", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "ChannelImageUrl"),
            Realms.Schema.Property.Primitive("channelName", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "ChannelName"),
            Realms.Schema.Property.Primitive("channelShortName", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "ChannelShortName"),
            Realms.Schema.Property.Primitive("cycleFromDate", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "CycleFromDate"),
            Realms.Schema.Property.Primitive("cycleToDate", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "CycleToDate"),
            Realms.Schema.Property.ObjectList("marketInformation", "DisplayAttribute", managedName: "DisplayAttributes"),
            Realms.Schema.Property.Primitive("enrollmentEndDate", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "EnrollmentEndDate"),
            Realms.Schema.Property.Primitive("enrollmentStartDate", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "EnrollmentStartDate"),
            Realms.Schema.Property.Primitive("eventCode", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "EventCode"),
            Realms.Schema.Property.Primitive("fromDate", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "FromDate"),
            Realms.Schema.Property.Primitive("marketId", Realms.RealmValueType.Int, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "MarketId"),
            Realms.Schema.Property.Primitive("name", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "Name"),
            Realms.Schema.Property.Primitive("isSELVELIXRegistration", Realms.RealmValueType.Bool, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "IsSelvelixRegistration"),
            Realms.Schema.Property.Primitive("registeredBackgroundImageUrl", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "RegisteredBackgroundImageUrl"),
            Realms.Schema.Property.Primitive("registrationLink", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "RegistrationLink"),
            Realms.Schema.Property.Primitive("season", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "Season"),
            Realms.Schema.Property.Primitive("siteCode", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "SiteCode"),
            Realms.Schema.Property.Primitive("toDate", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "ToDate"),
            Realms.Schema.Property.Primitive("unRegisteredBackgroundImageUrl", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: true, managedName: "UnRegisteredBackgroundImageUrl"),
            Realms.Schema.Property.Object("concurrentMarket", "ConcurrentMarket", managedName: "ConcurrentMarket")
        }.Build();
        
        /// <summary>
        /// Stays null until the Accessor property first creates an unmanaged accessor;
        /// SetManagedAccessor later replaces it with the managed one.
        /// </summary>
        private EvsaVia.OblaDor.Realm.Market.IMarketAccessor? _accessor;
        
        /// <summary>
        /// Primary key, stored as "_id". The managed accessor writes it with SetValueUnique, and
        /// the unmanaged accessor rejects writes made to it through SetValue.
        /// </summary>
        [Realms.MapToAttribute("_id")]
        [Realms.PrimaryKeyAttribute]
        [PropertyChanged.DoNotNotify]
        public MongoDB.Bson.ObjectId Id
        {
            get => Accessor.Id;
            set => Accessor.Id = value;
        }
        
        /// <summary>
        /// Required string stored as "_partition"; SetManagedAccessor copies it whether or not
        /// skipDefaults is set.
        /// </summary>
        [Realms.MapToAttribute("_partition")]
        [Realms.RequiredAttribute]
        [PropertyChanged.DoNotNotify]
        public string Partition
        {
            get => Accessor.Partition;
            set => Accessor.Partition = value;
        }
        
        /// <summary>
        /// Get-only list, so callers change its contents rather than replacing it. Before the
        /// object is managed it is a plain List&lt;string&gt;; after that it is the list the
        /// managed accessor fetched and cached.
        /// </summary>
        [Realms.MapToAttribute("categories")]
        [Realms.RequiredAttribute]
        public System.Collections.Generic.IList<string> Categories => Accessor.Categories;
        
        [Realms.MapToAttribute("channelId")]
        [PropertyChanged.DoNotNotify]
        public int ChannelId
        {
            get => Accessor.ChannelId;
            set => Accessor.ChannelId = value;
        }
        
        [Realms.MapToAttribute("channelImageUrl")]
        [PropertyChanged.DoNotNotify]
        public string? ChannelImageUrl
        {
            get => Accessor.ChannelImageUrl;
            set => Accessor.ChannelImageUrl = value;
        }
        
        [Realms.MapToAttribute("channelName")]
        [PropertyChanged.DoNotNotify]
        public string? ChannelName
        {
            get => Accessor.ChannelName;
            set => Accessor.ChannelName = value;
        }
        
        [Realms.MapToAttribute("channelShortName")]
        [PropertyChanged.DoNotNotify]
        public string? ChannelShortName
        {
            get => Accessor.ChannelShortName;
            set => Accessor.ChannelShortName = value;
        }
        
        [Realms.MapToAttribute("cycleFromDate")]
        [PropertyChanged.DoNotNotify]
        public System.DateTimeOffset? CycleFromDate
        {
            get => Accessor.CycleFromDate;
            set => Accessor.CycleFromDate = value;
        }
        
        [Realms.MapToAttribute("cycleToDate")]
        [PropertyChanged.DoNotNotify]
        public System.DateTimeOffset? CycleToDate
        {
            get => Accessor.CycleToDate;
            set => Accessor.CycleToDate = value;
        }
        
        /// <summary>
        /// The C# name differs from the stored name "marketInformation"; the schema, both accessors
        /// and the serializer all use the stored name.
        /// </summary>
        [Realms.MapToAttribute("marketInformation")]
        public System.Collections.Generic.IList<EvsaVia.OblaDor.Realm.DisplayAttribute?> DisplayAttributes => Accessor.DisplayAttributes;
        
        [Realms.MapToAttribute("enrollmentEndDate")]
        [PropertyChanged.DoNotNotify]
        public System.DateTimeOffset? EnrollmentEndDate
        {
            get => Accessor.EnrollmentEndDate;
            set => Accessor.EnrollmentEndDate = value;
        }
        
        [Realms.MapToAttribute("enrollmentStartDate")]
        [PropertyChanged.DoNotNotify]
        public System.DateTimeOffset? EnrollmentStartDate
        {
            get => Accessor.EnrollmentStartDate;
            set => Accessor.EnrollmentStartDate = value;
        }
        
        /// <summary>
        /// Required string stored as "eventCode", copied unconditionally when the object becomes
        /// managed.
        /// </summary>
        [Realms.MapToAttribute("eventCode")]
        [Realms.RequiredAttribute]
        [PropertyChanged.DoNotNotify]
        public string EventCode
        {
            get => Accessor.EventCode;
            set => Accessor.EventCode = value;
        }
        
        [Realms.MapToAttribute("fromDate")]
        [PropertyChanged.DoNotNotify]
        public System.DateTimeOffset? FromDate
        {
            get => Accessor.FromDate;
            set => Accessor.FromDate = value;
        }
        
        [Realms.MapToAttribute("marketId")]
        [PropertyChanged.DoNotNotify]
        public int MarketId
        {
            get => Accessor.MarketId;
            set => Accessor.MarketId = value;
        }
        
        [Realms.MapToAttribute("name")]
        [PropertyChanged.DoNotNotify]
        public string? Name
        {
            get => Accessor.Name;
            set => Accessor.Name = value;
        }
        
        /// <summary>
        /// Nullable flag whose unmanaged value starts as true, so a fresh Market reports true until
        /// something assigns another value or null.
        /// </summary>
        [Realms.MapToAttribute("isSELVELIXRegistration")]
        [PropertyChanged.DoNotNotify]
        public bool? IsSelvelixRegistration
        {
            get => Accessor.IsSelvelixRegistration;
            set => Accessor.IsSelvelixRegistration = value;
        }
        
        [Realms.MapToAttribute("registeredBackgroundImageUrl")]
        [PropertyChanged.DoNotNotify]
        public string? RegisteredBackgroundImageUrl
        {
            get => Accessor.RegisteredBackgroundImageUrl;
            set => Accessor.RegisteredBackgroundImageUrl = value;
        }
        
        [Realms.MapToAttribute("registrationLink")]
        [PropertyChanged.DoNotNotify]
        public string? RegistrationLink
        {
            get => Accessor.RegistrationLink;
            set => Accessor.RegistrationLink = value;
        }
        
        [Realms.MapToAttribute("season")]
        [PropertyChanged.DoNotNotify]
        public string? Season
        {
            get => Accessor.Season;
            set => Accessor.Season = value;
        }
        
        [Realms.MapToAttribute("siteCode")]
        [PropertyChanged.DoNotNotify]
        public string? SiteCode
        {
            get => Accessor.SiteCode;
            set => Accessor.SiteCode = value;
        }
        
        [Realms.MapToAttribute("toDate")]
        [PropertyChanged.DoNotNotify]
        public System.DateTimeOffset? ToDate
        {
            get => Accessor.ToDate;
            set => Accessor.ToDate = value;
        }
        
        [Realms.MapToAttribute("unRegisteredBackgroundImageUrl")]
        [PropertyChanged.DoNotNotify]
        public string? UnRegisteredBackgroundImageUrl
        {
            get => Accessor.UnRegisteredBackgroundImageUrl;
            set => Accessor.UnRegisteredBackgroundImageUrl = value;
        }
        
        /// <summary>
        /// Single link to another Realm object, stored as "concurrentMarket" and copied across as a
        /// reference when the object becomes managed.
        /// </summary>
        [Realms.MapToAttribute("concurrentMarket")]
        [PropertyChanged.DoNotNotify]
        public EvsaVia.OblaDor.Realm.ConcurrentMarket? ConcurrentMarket
        {
            get => Accessor.ConcurrentMarket;
            set => Accessor.ConcurrentMarket = value;
        }
        
        /// <summary>
        /// Runs once per type before first use, registering the BSON serializer so that
        /// RealmObjectSerializer can convert Market instances.
        /// </summary>
        [Realms.PreserveAttribute]
        static Market()
        {
            // The serializer instance is created here, so all Market conversions through
            // RealmObjectSerializer share it.
            Realms.Serialization.RealmObjectSerializer.Register(new MarketSerializer());
        }
        
        /// <summary>
        /// Gives Realm the same lazily created accessor through the base interface, so Realm and
        /// the typed properties always see one accessor.
        /// </summary>
        Realms.IRealmAccessor Realms.IRealmObjectBase.Accessor => Accessor;
        
        /// <summary>
        /// Creates the unmanaged accessor on first read. Any property get or set therefore leaves
        /// _accessor non-null, which SetManagedAccessor uses to tell whether there are values to
        /// copy.
        /// </summary>
        private EvsaVia.OblaDor.Realm.Market.IMarketAccessor Accessor => _accessor ?? (_accessor = new EvsaVia.OblaDor.Realm.Market.MarketUnmanagedAccessor(typeof(Market)));
        
        /// <summary>
        /// This property and the status properties after it come straight from the current
        /// accessor, so their answers change once SetManagedAccessor swaps it; XmlIgnore and
        /// IgnoreDataMember keep them out of XML and data-contract serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool IsManaged => Accessor.IsManaged;
        
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool IsValid => Accessor.IsValid;
        
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool IsFrozen => Accessor.IsFrozen;
        
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public Realms.Realm Realm => Accessor.Realm;
        
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public Realms.Schema.ObjectSchema ObjectSchema => Accessor.ObjectSchema;
        
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public Realms.DynamicObjectApi DynamicApi => Accessor.DynamicApi;
        
        [System.Xml.Serialization.XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public int BacklinksCount => Accessor.BacklinksCount;
        
        /// <summary>
        /// Called by Realm to switch this object to its managed accessor. The new accessor is
        /// stored first, and values are copied from the old one only when a helper is given and an
        /// old accessor existed. With skipDefaults false, both lists are cleared and every value is
        /// copied. With skipDefaults true, lists are not cleared, and Id, ChannelId, MarketId and
        /// IsSelvelixRegistration are copied only when they differ from their defaults, while
        /// strings, dates and the link are always copied.
        /// </summary>
        void Realms.ISettableManagedAccessor.SetManagedAccessor(Realms.IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper? helper, bool update, bool skipDefaults)
        {
            // Cast throws InvalidCastException if the accessor passed in does not implement
            // IMarketAccessor.
            var newAccessor = (EvsaVia.OblaDor.Realm.Market.IMarketAccessor)managedAccessor;
            // Keeps the unmanaged accessor so its values can still be read after _accessor points
            // at the managed one.
            var oldAccessor = _accessor;
            _accessor = newAccessor;
            
            // If no property was ever touched, oldAccessor is null and there is nothing to copy;
            // without a helper the values are not copied either.
            if ((helper != null) && (oldAccessor != null))
            {
                // Clearing first means the list ends up holding only the unmanaged items, not
                // those items added to whatever the stored row already had.
                if (!skipDefaults)
                {
                    newAccessor.Categories.Clear();
                    newAccessor.DisplayAttributes.Clear();
                }
                // Under skipDefaults, an Id still at default(ObjectId) is not written, so the
                // managed row keeps the primary key it already has.
                if (!skipDefaults || oldAccessor.Id != default(MongoDB.Bson.ObjectId))
                {
                    newAccessor.Id = oldAccessor.Id;
                }
                // Partition and the other reference and nullable values are copied even under
                // skipDefaults, so a null left in the unmanaged object overwrites the stored
                // value.
                newAccessor.Partition = oldAccessor.Partition;
                // The old list's items go into the managed list; update and skipDefaults are
                // passed through unchanged.
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.Categories, newAccessor.Categories, update, skipDefaults);
                // Example: with skipDefaults true and ChannelId never set (0), the stored
                // channelId is left alone; with ChannelId 7 it is overwritten with 7.
                if (!skipDefaults || oldAccessor.ChannelId != 0)
                {
                    newAccessor.ChannelId = oldAccessor.ChannelId;
                }
                newAccessor.ChannelImageUrl = oldAccessor.ChannelImageUrl;
                newAccessor.ChannelName = oldAccessor.ChannelName;
                newAccessor.ChannelShortName = oldAccessor.ChannelShortName;
                newAccessor.CycleFromDate = oldAccessor.CycleFromDate;
                newAccessor.CycleToDate = oldAccessor.CycleToDate;
                // DisplayAttributes holds linked objects, so its population also receives the
                // update flag that the primitive list receives.
                Realms.CollectionExtensions.PopulateCollection(oldAccessor.DisplayAttributes, newAccessor.DisplayAttributes, update, skipDefaults);
                newAccessor.EnrollmentEndDate = oldAccessor.EnrollmentEndDate;
                newAccessor.EnrollmentStartDate = oldAccessor.EnrollmentStartDate;
                newAccessor.EventCode = oldAccessor.EventCode;
                newAccessor.FromDate = oldAccessor.FromDate;
                // Same rule as ChannelId: a MarketId of 0 is skipped only when skipDefaults is
                // true.
                if (!skipDefaults || oldAccessor.MarketId != 0)
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }
                newAccessor.Name = oldAccessor.Name;
                // Under skipDefaults, only a null value is skipped. Because the unmanaged value
                // starts as true, a fresh object still copies true unless it was set to null.
                if (!skipDefaults || oldAccessor.IsSelvelixRegistration.HasValue)
                {
                    newAccessor.IsSelvelixRegistration = oldAccessor.IsSelvelixRegistration;
                }
                newAccessor.RegisteredBackgroundImageUrl = oldAccessor.RegisteredBackgroundImageUrl;
                newAccessor.RegistrationLink = oldAccessor.RegistrationLink;
                newAccessor.Season = oldAccessor.Season;
                newAccessor.SiteCode = oldAccessor.SiteCode;
                newAccessor.ToDate = oldAccessor.ToDate;
                newAccessor.UnRegisteredBackgroundImageUrl = oldAccessor.UnRegisteredBackgroundImageUrl;
                // The linked ConcurrentMarket is assigned as the same object reference held by the
                // unmanaged accessor.
                newAccessor.ConcurrentMarket = oldAccessor.ConcurrentMarket;
            }
            
            // Handlers attached before the swap were wired to the old accessor; subscribing again
            // wires RaisePropertyChanged to the new one so they keep firing.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }
        
        /// <summary>
        /// Multicast delegate of attached handlers; null means none are attached, and add and
        /// remove use the changes to and from null to subscribe or unsubscribe the accessor.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler? _propertyChanged;
        
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                // Only the first handler subscribes the accessor, so later handlers share one
                // subscription instead of stacking more.
                if (_propertyChanged == null)
                {
                    SubscribeForNotifications();
                }
                
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
                // Once the last handler is removed the accessor is unsubscribed. Removing a
                // handler that is not attached while none are attached still leaves null, so the
                // unsubscribe call runs again.
                if (_propertyChanged == null)
                {
                    UnsubscribeFromNotifications();
                }
            }
        }
        
        /// <summary>
        /// The accessor calls this with a property name; when called without one from inside a
        /// member, CallerMemberName supplies that member's name.
        /// </summary>
        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        
        /// <summary>
        /// Hands RaisePropertyChanged to the current accessor as the callback; the unmanaged
        /// setters below pass managed names such as "ChannelId".
        /// </summary>
        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);
        
        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();
        
        /// <summary>
        /// A RealmValue of type Null gives null; any other value is read with
        /// AsRealmObject&lt;Market&gt;.
        /// </summary>
        public static explicit operator EvsaVia.OblaDor.Realm.Market?(Realms.RealmValue val) => val.Type == Realms.RealmValueType.Null ? (EvsaVia.OblaDor.Realm.Market?)null : val.AsRealmObject<EvsaVia.OblaDor.Realm.Market>();
        
        /// <summary>
        /// The reverse conversion: null becomes RealmValue.Null and an instance becomes an object
        /// value.
        /// </summary>
        public static implicit operator Realms.RealmValue(EvsaVia.OblaDor.Realm.Market? val) => val == null ? Realms.RealmValue.Null : Realms.RealmValue.Object(val);
        
        /// <summary>
        /// Goes through the RealmValue conversion, so a Market or null can be used directly as a
        /// query argument.
        /// </summary>
        public static implicit operator Realms.QueryArgument(EvsaVia.OblaDor.Realm.Market? val) => (Realms.RealmValue)val;
        
        /// <summary>
        /// IReflectableType support: the accessor supplies the TypeInfo for this instance.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return Accessor.GetTypeInfo(this);
        }
        
        /// <summary>
        /// Checks run in order: null is never equal; the same reference is always equal;
        /// InvalidObject is equal exactly when this object is not valid; any other object that is
        /// not a Realm object is unequal; otherwise the two accessors decide.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }
            
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            
            if (obj is Realms.InvalidObject)
            {
            #pragma warning disable CS0252
                return !IsValid;
            #pragma warning restore CS0252
            }
            
            var other = obj as Realms.IRealmObjectBase;
            if (other == null)
            {
                return false;
            }
            
            // Two distinct Market instances are equal only when their accessors compare equal.
            return Accessor.Equals(other.Accessor);
        }
        
        /// <summary>
        /// An unmanaged object hashes by identity, while a managed one hashes through its accessor.
        /// The hash can therefore change when the object is added to a realm, so an instance should
        /// not sit in a hashed collection across that change.
        /// </summary>
        public override int GetHashCode()
        {
            if (!IsManaged)
            {
                return base.GetHashCode();
            }
            
            return Accessor.GetHashCode();
        }
        
        /// <summary>
        /// The text comes from whichever accessor is current, so it can differ before and after the
        /// object becomes managed.
        /// </summary>
        public override string? ToString() => Accessor.ToString();
        
        /// <summary>
        /// Factory that Realm reaches through the WovenAttribute on Market.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class MarketObjectHelper : Realms.Weaving.IRealmObjectHelper
        {
            /// <summary>
            /// Always throws; for this type, values move into the realm through SetManagedAccessor
            /// instead.
            /// </summary>
            public void CopyToRealm(Realms.IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new System.InvalidOperationException("This method should not be called for source generated classes.");
            }
            
            /// <summary>
            /// Each call returns a fresh managed accessor, which Realm then binds to a row and
            /// hands to SetManagedAccessor.
            /// </summary>
            public Realms.ManagedAccessor CreateAccessor()
            {
                return new EvsaVia.OblaDor.Realm.Market.MarketManagedAccessor();
            }
            
            /// <summary>
            /// New instances start unmanaged, like any Market built with new.
            /// </summary>
            public Realms.IRealmObjectBase CreateInstance()
            {
                return new EvsaVia.OblaDor.Realm.Market();
            }
            
            /// <summary>
            /// Always succeeds, because Market always has the "_id" primary key. The instance's
            /// accessor must implement IMarketAccessor or the cast throws.
            /// </summary>
            public bool TryGetPrimaryKeyValue(Realms.IRealmObjectBase instance, out Realms.RealmValue value)
            {
                value = (Realms.RealmValue)((EvsaVia.OblaDor.Realm.Market.IMarketAccessor)instance.Accessor).Id;
                return true;
            }
        }

/// <summary>
/// Reads and writes the stored row by stored property name through the base ManagedAccessor,
/// converting each RealmValue to the matching C# type with an explicit cast.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class MarketManagedAccessor : Realms.ManagedAccessor, EvsaVia.OblaDor.Realm.Market.IMarketAccessor
        {
            /// <summary>
            /// Cached list wrappers, filled on first access so that later reads return the same
            /// list object.
            /// </summary>
            private IList<string>? _categories;

            private IList<EvsaVia.OblaDor.Realm.DisplayAttribute?>? _displayAttributes;

            /// <summary>
            /// A cast to ObjectId; the schema marks "_id" non-nullable.
            /// </summary>
            public MongoDB.Bson.ObjectId Id
            {
                get => (MongoDB.Bson.ObjectId)GetValue("_id");
                // Primary keys go through SetValueUnique rather than SetValue.
                set => SetValueUnique("_id", value);
            }

            public string Partition
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            /// <summary>
            /// The list is fetched only once per accessor; later gets return the cached instance.
            /// </summary>
            public IList<string> Categories
            {
                get
                {
                    if (_categories == null)
                    {
                        _categories = GetListValue<string>("categories");
                    }

                    return _categories;
                }
            }

            /// <summary>
            /// A non-nullable Int, so the cast to int matches the schema entry.
            /// </summary>
            public int ChannelId
            {
                get => (int)GetValue("channelId");
                set => SetValue("channelId", value);
            }

            public string? ChannelImageUrl
            {
                get => (string?)GetValue("channelImageUrl");
                set => SetValue("channelImageUrl", value);
            }

            public string? ChannelName
            {
                get => (string?)GetValue("channelName");
                set => SetValue("channelName", value);
            }

            public string? ChannelShortName
            {
                get => (string?)GetValue("channelShortName");
                set => SetValue("channelShortName", value);
            }

            public DateTimeOffset? CycleFromDate
            {
                get => (DateTimeOffset?)GetValue("cycleFromDate");
                set => SetValue("cycleFromDate", value);
            }

            public DateTimeOffset? CycleToDate
            {
                get => (DateTimeOffset?)GetValue("cycleToDate");
                set => SetValue("cycleToDate", value);
            }

            /// <summary>
            /// Fetched as IList&lt;DisplayAttribute&gt; and exposed as
            /// IList&lt;DisplayAttribute?&gt;; the two differ only in their nullable annotation.
            /// </summary>
            public IList<EvsaVia.OblaDor.Realm.DisplayAttribute?> DisplayAttributes
            {
                get
                {
                    if (_displayAttributes == null)
                    {
                        _displayAttributes = GetListValue<EvsaVia.OblaDor.Realm.DisplayAttribute>("marketInformation");
                    }

                    return _displayAttributes;
                }
            }

            public DateTimeOffset? EnrollmentEndDate
            {
                get => (DateTimeOffset?)GetValue("enrollmentEndDate");
                set => SetValue("enrollmentEndDate", value);
            }

            public DateTimeOffset? EnrollmentStartDate
            {
                get => (DateTimeOffset?)GetValue("enrollmentStartDate");
                set => SetValue("enrollmentStartDate", value);
            }

            /// <summary>
            /// A required string; the cast assumes the stored value is never null.
            /// </summary>
            public string EventCode
            {
                get => (string)GetValue("eventCode");
                set => SetValue("eventCode", value);
            }

            public DateTimeOffset? FromDate
            {
                get => (DateTimeOffset?)GetValue("fromDate");
                set => SetValue("fromDate", value);
            }

            public int MarketId
            {
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public string? Name
            {
                get => (string?)GetValue("name");
                set => SetValue("name", value);
            }

            /// <summary>
            /// Stored as a nullable Bool, so an unset stored value reads back as null here.
            /// </summary>
            public bool? IsSelvelixRegistration
            {
                get => (bool?)GetValue("isSELVELIXRegistration");
                set => SetValue("isSELVELIXRegistration", value);
            }

            public string? RegisteredBackgroundImageUrl
            {
                get => (string?)GetValue("registeredBackgroundImageUrl");
                set => SetValue("registeredBackgroundImageUrl", value);
            }

            public string? RegistrationLink
            {
                get => (string?)GetValue("registrationLink");
                set => SetValue("registrationLink", value);
            }

            public string? Season
            {
                get => (string?)GetValue("season");
                set => SetValue("season", value);
            }

            public string? SiteCode
            {
                get => (string?)GetValue("siteCode");
                set => SetValue("siteCode", value);
            }

            public DateTimeOffset? ToDate
            {
                get => (DateTimeOffset?)GetValue("toDate");
                set => SetValue("toDate", value);
            }

            public string? UnRegisteredBackgroundImageUrl
            {
                get => (string?)GetValue("unRegisteredBackgroundImageUrl");
                set => SetValue("unRegisteredBackgroundImageUrl", value);
            }

            /// <summary>
            /// The linked object comes back through an explicit cast of the stored RealmValue; a
            /// missing link reads as null.
            /// </summary>
            public EvsaVia.OblaDor.Realm.ConcurrentMarket? ConcurrentMarket
            {
                get => (EvsaVia.OblaDor.Realm.ConcurrentMarket?)GetValue("concurrentMarket");
                set => SetValue("concurrentMarket", value);
            }
        }

/// <summary>
/// Holds values in plain fields and lists before the object is added to a realm. Every setter
/// stores the value, then raises a change with the managed property name, which reaches Market
/// handlers once they have subscribed.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class MarketUnmanagedAccessor : Realms.UnmanagedAccessor, EvsaVia.OblaDor.Realm.Market.IMarketAccessor
        {
            /// <summary>
            /// The static schema of Market, so an unmanaged object still reports its full property
            /// set.
            /// </summary>
            public override Realms.Schema.ObjectSchema ObjectSchema => Market.RealmSchema;
            /// <summary>
            /// Backing field that GetValue also reads directly under the stored name "_id".
            /// </summary>
            private MongoDB.Bson.ObjectId _id;

            public MongoDB.Bson.ObjectId Id
            {
                get => _id;
                set
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }

            private string _partition;

            public string Partition
            {
                get => _partition;
                set
                {
                    _partition = value;
                    RaisePropertyChanged("Partition");
                }
            }

            /// <summary>
            /// Created together with the accessor and never replaced; SetManagedAccessor reads its
            /// items when the object becomes managed.
            /// </summary>
            public IList<string> Categories { get; } = new List<string>();

            private int _channelId;

            public int ChannelId
            {
                get => _channelId;
                set
                {
                    _channelId = value;
                    RaisePropertyChanged("ChannelId");
                }
            }

            private string? _channelImageUrl;

            public string? ChannelImageUrl
            {
                get => _channelImageUrl;
                set
                {
                    _channelImageUrl = value;
                    RaisePropertyChanged("ChannelImageUrl");
                }
            }

            private string? _channelName;

            public string? ChannelName
            {
                get => _channelName;
                set
                {
                    _channelName = value;
                    RaisePropertyChanged("ChannelName");
                }
            }

            private string? _channelShortName;

            public string? ChannelShortName
            {
                get => _channelShortName;
                set
                {
                    _channelShortName = value;
                    RaisePropertyChanged("ChannelShortName");
                }
            }

            private DateTimeOffset? _cycleFromDate;

            public DateTimeOffset? CycleFromDate
            {
                get => _cycleFromDate;
                set
                {
                    _cycleFromDate = value;
                    RaisePropertyChanged("CycleFromDate");
                }
            }

            private DateTimeOffset? _cycleToDate;

            public DateTimeOffset? CycleToDate
            {
                get => _cycleToDate;
                set
                {
                    _cycleToDate = value;
                    RaisePropertyChanged("CycleToDate");
                }
            }

            /// <summary>
            /// Same rule as Categories: a get-only list that starts empty.
            /// </summary>
            public IList<EvsaVia.OblaDor.Realm.DisplayAttribute?> DisplayAttributes { get; } = new List<EvsaVia.OblaDor.Realm.DisplayAttribute?>();

            private DateTimeOffset? _enrollmentEndDate;

            public DateTimeOffset? EnrollmentEndDate
            {
                get => _enrollmentEndDate;
                set
                {
                    _enrollmentEndDate = value;
                    RaisePropertyChanged("EnrollmentEndDate");
                }
            }

            private DateTimeOffset? _enrollmentStartDate;

            public DateTimeOffset? EnrollmentStartDate
            {
                get => _enrollmentStartDate;
                set
                {
                    _enrollmentStartDate = value;
                    RaisePropertyChanged("EnrollmentStartDate");
                }
            }

            private string _eventCode;

            public string EventCode
            {
                get => _eventCode;
                set
                {
                    _eventCode = value;
                    RaisePropertyChanged("EventCode");
                }
            }

            private DateTimeOffset? _fromDate;

            public DateTimeOffset? FromDate
            {
                get => _fromDate;
                set
                {
                    _fromDate = value;
                    RaisePropertyChanged("FromDate");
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

            private string? _name;

            public string? Name
            {
                get => _name;
                set
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }

            /// <summary>
            /// Starts as true, so GetValue, the serializer and SetManagedAccessor all see true
            /// until the property is set.
            /// </summary>
            private bool? _isSelvelixRegistration = true;

            public bool? IsSelvelixRegistration
            {
                get => _isSelvelixRegistration;
                set
                {
                    _isSelvelixRegistration = value;
                    RaisePropertyChanged("IsSelvelixRegistration");
                }
            }

            private string? _registeredBackgroundImageUrl;

            public string? RegisteredBackgroundImageUrl
            {
                get => _registeredBackgroundImageUrl;
                set
                {
                    _registeredBackgroundImageUrl = value;
                    RaisePropertyChanged("RegisteredBackgroundImageUrl");
                }
            }

            private string? _registrationLink;

            public string? RegistrationLink
            {
                get => _registrationLink;
                set
                {
                    _registrationLink = value;
                    RaisePropertyChanged("RegistrationLink");
                }
            }

            private string? _season;

            public string? Season
            {
                get => _season;
                set
                {
                    _season = value;
                    RaisePropertyChanged("Season");
                }
            }

            private string? _siteCode;

            public string? SiteCode
            {
                get => _siteCode;
                set
                {
                    _siteCode = value;
                    RaisePropertyChanged("SiteCode");
                }
            }

            private DateTimeOffset? _toDate;

            public DateTimeOffset? ToDate
            {
                get => _toDate;
                set
                {
                    _toDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }

            private string? _unRegisteredBackgroundImageUrl;

            public string? UnRegisteredBackgroundImageUrl
            {
                get => _unRegisteredBackgroundImageUrl;
                set
                {
                    _unRegisteredBackgroundImageUrl = value;
                    RaisePropertyChanged("UnRegisteredBackgroundImageUrl");
                }
            }

            private EvsaVia.OblaDor.Realm.ConcurrentMarket? _concurrentMarket;

            public EvsaVia.OblaDor.Realm.ConcurrentMarket? ConcurrentMarket
            {
                get => _concurrentMarket;
                set
                {
                    _concurrentMarket = value;
                    RaisePropertyChanged("ConcurrentMarket");
                }
            }

            /// <summary>
            /// The object type is passed through to the base unmanaged accessor; Market passes
            /// typeof(Market).
            /// </summary>
            public MarketUnmanagedAccessor(Type objectType)
                : base(objectType)
            {
            }

            /// <summary>
            /// Maps each stored name to its backing field, each converted implicitly to RealmValue.
            /// The list names "categories" and "marketInformation" are not handled here and throw
            /// MissingMemberException; those go through GetListValue.
            /// </summary>
            public override Realms.RealmValue GetValue(string propertyName)
            {
                // Any unknown name throws MissingMemberException instead of returning a default
                // value.
                return propertyName switch
                {
                            "_id" => _id,
                            "_partition" => _partition,
                            "channelId" => _channelId,
                            "channelImageUrl" => _channelImageUrl,
                            "channelName" => _channelName,
                            "channelShortName" => _channelShortName,
                            "cycleFromDate" => _cycleFromDate,
                            "cycleToDate" => _cycleToDate,
                            "enrollmentEndDate" => _enrollmentEndDate,
                            "enrollmentStartDate" => _enrollmentStartDate,
                            "eventCode" => _eventCode,
                            "fromDate" => _fromDate,
                            "marketId" => _marketId,
                            "name" => _name,
                            "isSELVELIXRegistration" => _isSelvelixRegistration,
                            "registeredBackgroundImageUrl" => _registeredBackgroundImageUrl,
                            "registrationLink" => _registrationLink,
                            "season" => _season,
                            "siteCode" => _siteCode,
                            "toDate" => _toDate,
                            "unRegisteredBackgroundImageUrl" => _unRegisteredBackgroundImageUrl,
                            "concurrentMarket" => _concurrentMarket,
                            _ => throw new System.MissingMemberException("The object does not have a gettable Realm property with name " + propertyName),
                };
            }

            /// <summary>
            /// Assigns through the public setters, so each write raises the change notification.
            /// "_id", the two list names and unknown names all throw.
            /// </summary>
            public override void SetValue(string propertyName, Realms.RealmValue val)
            {
                switch (propertyName)
                {
                    // The primary key can only be written through SetValueUnique.
                    case "_id":
                        throw new System.InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        // An explicit cast from RealmValue to the property's type; the nullable
                        // targets accept a null value.
                        Partition = (string)val;
                        break;
                    case "channelId":
                        ChannelId = (int)val;
                        break;
                    case "channelImageUrl":
                        ChannelImageUrl = (string?)val;
                        break;
                    case "channelName":
                        ChannelName = (string?)val;
                        break;
                    case "channelShortName":
                        ChannelShortName = (string?)val;
                        break;
                    case "cycleFromDate":
                        CycleFromDate = (DateTimeOffset?)val;
                        break;
                    case "cycleToDate":
                        CycleToDate = (DateTimeOffset?)val;
                        break;
                    case "enrollmentEndDate":
                        EnrollmentEndDate = (DateTimeOffset?)val;
                        break;
                    case "enrollmentStartDate":
                        EnrollmentStartDate = (DateTimeOffset?)val;
                        break;
                    case "eventCode":
                        EventCode = (string)val;
                        break;
                    case "fromDate":
                        FromDate = (DateTimeOffset?)val;
                        break;
                    case "marketId":
                        MarketId = (int)val;
                        break;
                    case "name":
                        Name = (string?)val;
                        break;
                    case "isSELVELIXRegistration":
                        IsSelvelixRegistration = (bool?)val;
                        break;
                    case "registeredBackgroundImageUrl":
                        RegisteredBackgroundImageUrl = (string?)val;
                        break;
                    case "registrationLink":
                        RegistrationLink = (string?)val;
                        break;
                    case "season":
                        Season = (string?)val;
                        break;
                    case "siteCode":
                        SiteCode = (string?)val;
                        break;
                    case "toDate":
                        ToDate = (DateTimeOffset?)val;
                        break;
                    case "unRegisteredBackgroundImageUrl":
                        UnRegisteredBackgroundImageUrl = (string?)val;
                        break;
                    case "concurrentMarket":
                        // The link is converted from RealmValue by an explicit cast to
                        // ConcurrentMarket?.
                        this.ConcurrentMarket = (EvsaVia.OblaDor.Realm.ConcurrentMarket?)val;
                        break;
                    default:
                        throw new System.MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// The counterpart of SetValue: it accepts only "_id" and throws for any other name.
            /// </summary>
            public override void SetValueUnique(string propertyName, Realms.RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new System.InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                // Goes through the Id setter, so a change notification for "Id" is raised.
                Id = (MongoDB.Bson.ObjectId)val;
            }

            /// <summary>
            /// Returns the backing list cast to IList&lt;T&gt;; a mismatched T throws
            /// InvalidCastException, for example GetListValue&lt;int&gt;("categories"), since a
            /// List&lt;string&gt; is not an IList&lt;int&gt;.
            /// </summary>
            public override System.Collections.Generic.IList<T> GetListValue<T>(string propertyName)
            {
                return propertyName switch
                {
                            "categories" => (System.Collections.Generic.IList<T>)Categories,
                            "marketInformation" => (System.Collections.Generic.IList<T>)DisplayAttributes,
                            _ => throw new System.MissingMemberException("The object does not have a Realm list property with name " + propertyName),
                };
            }

            /// <summary>
            /// Market has no set properties, so every name throws.
            /// </summary>
            public override System.Collections.Generic.ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new System.MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }

            /// <summary>
            /// Market has no dictionary properties, so every name throws.
            /// </summary>
            public override System.Collections.Generic.IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new System.MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }

/// <summary>
/// Converts Market to and from BSON using the stored names; SchemaName matches the name given to
/// the schema builder.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class MarketSerializer : RealmObjectSerializerBase<Market>
        {
            public override string SchemaName
            {
                get { return "Market"; }
            }

            protected override void SerializeValue(MongoDB.Bson.Serialization.BsonSerializationContext context, MongoDB.Bson.Serialization.BsonSerializationArgs args, Market value)
            {
                // Writes one document with a field for every property, lists included, in schema
                // order; the field names are the stored names that ReadValue switches on, so a
                // written document reads back.
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.Partition);
                // Lists are written as arrays through WriteList; scalar values go through
                // WriteValue.
                WriteList(context, args, "categories", value.Categories);
                WriteValue(context, args, "channelId", value.ChannelId);
                WriteValue(context, args, "channelImageUrl", value.ChannelImageUrl);
                WriteValue(context, args, "channelName", value.ChannelName);
                WriteValue(context, args, "channelShortName", value.ChannelShortName);
                WriteValue(context, args, "cycleFromDate", value.CycleFromDate);
                WriteValue(context, args, "cycleToDate", value.CycleToDate);
                WriteList(context, args, "marketInformation", value.DisplayAttributes);
                WriteValue(context, args, "enrollmentEndDate", value.EnrollmentEndDate);
                WriteValue(context, args, "enrollmentStartDate", value.EnrollmentStartDate);
                WriteValue(context, args, "eventCode", value.EventCode);
                WriteValue(context, args, "fromDate", value.FromDate);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "name", value.Name);
                WriteValue(context, args, "isSELVELIXRegistration", value.IsSelvelixRegistration);
                WriteValue(context, args, "registeredBackgroundImageUrl", value.RegisteredBackgroundImageUrl);
                WriteValue(context, args, "registrationLink", value.RegistrationLink);
                WriteValue(context, args, "season", value.Season);
                WriteValue(context, args, "siteCode", value.SiteCode);
                WriteValue(context, args, "toDate", value.ToDate);
                WriteValue(context, args, "unRegisteredBackgroundImageUrl", value.UnRegisteredBackgroundImageUrl);
                // The link is written last among the fields, just before the document closes.
                WriteValue(context, args, "concurrentMarket", value.ConcurrentMarket);
                context.Writer.WriteEndDocument();
            }

            /// <summary>
            /// Deserialized objects start unmanaged. A field missing from the document keeps its
            /// default, so a missing "isSELVELIXRegistration" leaves IsSelvelixRegistration true.
            /// </summary>
            protected override Market CreateInstance()
            {
                return new Market();
            }

            /// <summary>
            /// Called per document field name; each value is read with the BSON serializer
            /// registered for the property's type and assigned through the public property.
            /// </summary>
            protected override void ReadValue(Market instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        // Assigned through the Id property, so on a fresh unmanaged instance this
                        // reaches the unmanaged Id setter.
                        instance.Id = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelId":
                        instance.ChannelId = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "channelImageUrl":
                        instance.ChannelImageUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelName":
                        instance.ChannelName = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelShortName":
                        instance.ChannelShortName = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "cycleFromDate":
                        // Nullable dates use the DateTimeOffset? serializer, matching the nullable
                        // schema entries.
                        instance.CycleFromDate = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "cycleToDate":
                        instance.CycleToDate = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "enrollmentEndDate":
                        instance.EnrollmentEndDate = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "enrollmentStartDate":
                        instance.EnrollmentStartDate = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "eventCode":
                        instance.EventCode = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "fromDate":
                        instance.FromDate = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "name":
                        instance.Name = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "isSELVELIXRegistration":
                        // Reads a bool? so that a null stored value stays null instead of falling
                        // back to the unmanaged default.
                        instance.IsSelvelixRegistration = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<bool?>().Deserialize(context);
                        break;
                    case "registeredBackgroundImageUrl":
                        instance.RegisteredBackgroundImageUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "registrationLink":
                        instance.RegistrationLink = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "season":
                        instance.Season = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "siteCode":
                        instance.SiteCode = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "toDate":
                        instance.ToDate = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset?>().Deserialize(context);
                        break;
                    case "unRegisteredBackgroundImageUrl":
                        instance.UnRegisteredBackgroundImageUrl = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "concurrentMarket":
                        // The linked object is read with whatever serializer is registered for
                        // ConcurrentMarket.
                        instance.ConcurrentMarket = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<EvsaVia.OblaDor.Realm.ConcurrentMarket>().Deserialize(context);
                        break;
		
                    // Both list fields are read as arrays; ReadArrayElement below handles one
                    // element at a time by name.
                    case "categories":
                    case "marketInformation":
                        this.ReadArray(instance, name, context);
                        break;
                    default:
                        // Unknown field names are skipped, so extra fields in a document do not
                        // stop deserialization.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Appends each element to the matching list; on a fresh instance the lists start
            /// empty, so they end up in the array's order. Other names are ignored.
            /// </summary>
            protected override void ReadArrayElement(Market instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categories":
                        instance.Categories.Add(MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        break;
                    
                    case "marketInformation":
                        instance.DisplayAttributes.Add(MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<EvsaVia.OblaDor.Realm.DisplayAttribute>().Deserialize(context));
                        break;
                }
            }

            /// <summary>
            /// Market has no fields that are read member by member as documents, so this does
            /// nothing.
            /// </summary>
            protected override void ReadDocumentField(Market instance, string name, string fieldName, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }
        }

/// <summary>
/// The contract shared by the managed and unmanaged accessors; every Market property depends only
/// on this interface, which lets SetManagedAccessor swap accessors without the properties changing.
/// The list properties are get-only, so list contents change but the lists themselves are never
/// replaced.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        internal interface IMarketAccessor : Realms.IRealmAccessor
        {
            MongoDB.Bson.ObjectId Id { get; set; }

            string Partition { get; set; }

            IList<string> Categories { get; }

            int ChannelId { get; set; }

            string? ChannelImageUrl { get; set; }

            string? ChannelName { get; set; }

            string? ChannelShortName { get; set; }

            DateTimeOffset? CycleFromDate { get; set; }

            DateTimeOffset? CycleToDate { get; set; }

            IList<EvsaVia.OblaDor.Realm.DisplayAttribute?> DisplayAttributes { get; }

            DateTimeOffset? EnrollmentEndDate { get; set; }

            DateTimeOffset? EnrollmentStartDate { get; set; }

            string EventCode { get; set; }

            DateTimeOffset? FromDate { get; set; }

            int MarketId { get; set; }

            string? Name { get; set; }

            bool? IsSelvelixRegistration { get; set; }

            string? RegisteredBackgroundImageUrl { get; set; }

            string? RegistrationLink { get; set; }

            string? Season { get; set; }

            string? SiteCode { get; set; }

            DateTimeOffset? ToDate { get; set; }

            string? UnRegisteredBackgroundImageUrl { get; set; }

            EvsaVia.OblaDor.Realm.ConcurrentMarket? ConcurrentMarket { get; set; }
        }
    }
}
