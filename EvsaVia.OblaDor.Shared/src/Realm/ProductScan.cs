/*
 * ProductScan is a Realm object with five stored properties: an ObjectId primary key under "_id",
 * a link to a ShowroomVisit under "_showroomVisit_id", BuyerId under "_partition", an int MarketId
 * and a string ExhibitorCoreBrandId. Every public property reads and writes through an accessor. A
 * new instance gets an unmanaged accessor that keeps values in fields, and SetManagedAccessor
 * later swaps in a managed accessor and copies those values across. The static constructor builds
 * the schema and registers a BSON serializer before the type is first used. Change notifications
 * are subscribed when the first handler is attached and dropped when the last one is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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

#pragma warning disable CS0067
#pragma warning disable CS0169
#pragma warning disable CS1591

namespace EvsaVia.OblaDor.Realm
{
    /// <summary>
    /// The Id, link and scalar properties hold no state of their own; their values live in
    /// whichever accessor Accessor currently returns, so swapping the accessor changes where every
    /// read and write goes.
    /// </summary>
    [Preserve(AllMembers = true)]
    [Generated]
    [Woven(typeof(ProductScanObjectHelper))]
    public class ProductScan : IRealmObject
    {
        /// <summary>
        /// Realm calls this helper to create instances and managed accessors and to read the
        /// primary key; CopyToRealm always throws InvalidOperationException, so nothing may rely on
        /// it to copy values.
        /// </summary>
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ProductScanObjectHelper : IRealmObjectHelper
        {
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new InvalidOperationException("This method should not be called for source generated classes.");

            public ManagedAccessor CreateAccessor() => new ProductScanManagedAccessor();

            public IRealmObjectBase CreateInstance() => new ProductScan();

            /// <summary>
            /// Always returns true because the schema declares "_id" as primary key; the cast holds
            /// for both accessor classes here, so the key can be read whether or not the object is
            /// managed yet.
            /// </summary>
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
            {
                value = ((IProductScanAccessor)instance.Accessor).Id;
                return true;
            }
        }

        /// <summary>
        /// Each property reads and writes the stored value by its schema name rather than its C#
        /// name, e.g. BuyerId goes to "_partition", and getters cast the RealmValue back to the
        /// property type.
        /// </summary>
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ProductScanManagedAccessor : ManagedAccessor, IProductScanAccessor
        {
            public ObjectId Id
            {
                get => (ObjectId)GetValue("_id");
                // The primary key must go through SetValueUnique; the unmanaged accessor's
                // SetValue throws for "_id", and the managed one is called the same way here.
                set => SetValueUnique("_id", value);
            }

            public ShowroomVisit ShowroomVisit
            {
                get => (ShowroomVisit)GetValue("_showroomVisit_id");
                set => SetValue("_showroomVisit_id", value);
            }

            public string BuyerId
            {
                get => (string)GetValue("_partition");
                set => SetValue("_partition", value);
            }

            public int MarketId
            {
                get => (int)GetValue("marketId");
                set => SetValue("marketId", value);
            }

            public string ExhibitorCoreBrandId
            {
                get => (string)GetValue("exhibitorCoreBrandId");
                set => SetValue("exhibitorCoreBrandId", value);
            }
        }

        /// <summary>
        /// Holds values before the object is managed, keeping each one in a private field and
        /// raising a change notice by C# property name on every set, even when the new value equals
        /// the old.
        /// </summary>
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ProductScanUnmanagedAccessor : UnmanagedAccessor, IProductScanAccessor
        {
            /// <summary>
            /// Returns the static schema built in ProductScan's static constructor, so unmanaged
            /// objects already describe the same properties a managed one would.
            /// </summary>
            public override ObjectSchema ObjectSchema => RealmSchema;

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

            private ShowroomVisit _showroomVisit;
            public ShowroomVisit ShowroomVisit
            {
                get => _showroomVisit;
                set
                {
                    _showroomVisit = value;
                    RaisePropertyChanged("ShowroomVisit");
                }
            }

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

            private string _exhibitorCoreBrandId;
            public string ExhibitorCoreBrandId
            {
                get => _exhibitorCoreBrandId;
                set
                {
                    _exhibitorCoreBrandId = value;
                    RaisePropertyChanged("ExhibitorCoreBrandId");
                }
            }

            public ProductScanUnmanagedAccessor(Type objectType)
                : base(objectType)
            {
            }

            /// <summary>
            /// Looks up by schema name, matching the managed accessor, so name-based callers work
            /// on both; a C# name such as "BuyerId" is not matched and throws
            /// MissingMemberException.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "_id":
                        return (RealmValue)(_id);
                    case "_showroomVisit_id":
                        return (RealmValue)(_showroomVisit);
                    case "_partition":
                        return (RealmValue)(_buyerId);
                    case "marketId":
                        return (RealmValue)(_marketId);
                    case "exhibitorCoreBrandId":
                        return (RealmValue)(_exhibitorCoreBrandId);
                    default:
                        throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Assigns through the properties rather than the fields, so each set here also raises
            /// a change notice; "_id" is refused because the primary key is only set via
            /// SetValueUnique.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_showroomVisit_id":
                        ShowroomVisit = (ShowroomVisit)val;
                        return;
                    case "_partition":
                        BuyerId = (string)val;
                        return;
                    case "marketId":
                        MarketId = (int)val;
                        return;
                    case "exhibitorCoreBrandId":
                        ExhibitorCoreBrandId = (string)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Accepts only "_id"; for example SetValueUnique("marketId", 5) throws
            /// InvalidOperationException and leaves MarketId unchanged.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                if(propertyName != "_id")
                {
                    throw new InvalidOperationException($"Cannot set the value of non primary key property ({propertyName}) with SetValueUnique");
                }

                Id = (ObjectId)val;
            }

            /// <summary>
            /// ProductScan declares no list, set or dictionary properties, so each of these always
            /// throws MissingMemberException.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);
            public override ISet<T> GetSetValue<T>(string propertyName) => throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) => throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
        }

        /// <summary>
        /// Writes the five properties under their schema names in a fixed order, one BSON document
        /// per object.
        /// </summary>
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ProductScanSerializer : RealmObjectSerializerBase<ProductScan>
        {
            public override string SchemaName => "ProductScan";

            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, ProductScan value)
            {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_showroomVisit_id", value.ShowroomVisit);
                WriteValue(context, args, "_partition", value.BuyerId);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "exhibitorCoreBrandId", value.ExhibitorCoreBrandId);
                context.Writer.WriteEndDocument();
            }

            protected override ProductScan CreateInstance() => new ProductScan();

            /// <summary>
            /// Called once per field name read; fields not in the schema are skipped with
            /// SkipValue, so extra fields in the input do not stop the read.
            /// </summary>
            protected override void ReadValue(ProductScan instance, string name, BsonDeserializationContext context)
            {
                switch(name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<ObjectId>().Deserialize(context);
                        break;
                    case "_showroomVisit_id":
                        // The ShowroomVisit field is read through that type's own registered
                        // serializer by id, so only its key is expected in the input.
                        instance.ShowroomVisit = RealmObjectSerializer.LookupSerializer<ShowroomVisit>().DeserializeById(context);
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
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// No list or embedded document properties exist, so these two callbacks leave the
            /// instance unchanged.
            /// </summary>
            protected override void ReadArrayElement(ProductScan instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(ProductScan instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }

        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal interface IProductScanAccessor : IRealmAccessor
        {
            ObjectId Id { get; set; }

            ShowroomVisit ShowroomVisit { get; set; }

            string BuyerId { get; set; }

            int MarketId { get; set; }

            string ExhibitorCoreBrandId { get; set; }

        }

        /// <summary>
        /// Defines the schema for the class.
        /// </summary>
        public static ObjectSchema RealmSchema;

        /// <summary>
        /// Builds the schema in property order and registers the serializer once per type. The true
        /// third argument marks "_id" as primary key, and the false nullable flag on the two
        /// strings matches their [Realms.Required].
        /// </summary>
        [Preserve]
        static ProductScan()
        {
            var builder = new Realms.Schema.ObjectSchema.Builder("ProductScan", Realms.Schema.ObjectSchema.ObjectType.RealmObject);
            builder.Add(Property.Primitive("_id", RealmValueType.ObjectId, true, IndexType.None, false, "Id"));
            builder.Add(Property.Object("_showroomVisit_id", "ShowroomVisit", "ShowroomVisit"));
            builder.Add(Property.Primitive("_partition", RealmValueType.String, false, IndexType.None, false, "BuyerId"));
            builder.Add(Property.Primitive("marketId", RealmValueType.Int, false, IndexType.None, false, "MarketId"));
            builder.Add(Property.Primitive("exhibitorCoreBrandId", RealmValueType.String, false, IndexType.None, false, "ExhibitorCoreBrandId"));
            RealmSchema = builder.Build();
            RealmObjectSerializer.Register(new ProductScanSerializer());
        }

        /// <summary>
        /// On an unmanaged object this only changes the field; once managed, the write goes to the
        /// stored "_id" through SetValueUnique.
        /// </summary>
        [MapTo("_id")][PrimaryKey][DoNotNotify]
        public ObjectId Id
        {
            get => Accessor.Id;
            set => Accessor.Id = value;
        }

        [MapTo("_showroomVisit_id")][DoNotNotify]
        public ShowroomVisit ShowroomVisit
        {
            get => Accessor.ShowroomVisit;
            set => Accessor.ShowroomVisit = value;
        }

        /// <summary>
        /// Stored under "_partition" and declared non-nullable in the schema, so a null BuyerId
        /// cannot be kept once the object is managed.
        /// </summary>
        [MapTo("_partition")][Realms.Required][DoNotNotify]
        public string BuyerId
        {
            get => Accessor.BuyerId;
            set => Accessor.BuyerId = value;
        }

        [MapTo("marketId")][DoNotNotify]
        public int MarketId
        {
            get => Accessor.MarketId;
            set => Accessor.MarketId = value;
        }

        [MapTo("exhibitorCoreBrandId")][Realms.Required][DoNotNotify]
        public string ExhibitorCoreBrandId
        {
            get => Accessor.ExhibitorCoreBrandId;
            set => Accessor.ExhibitorCoreBrandId = value;
        }


        /// <summary>
        /// Gets a value indicating whether this object is managed by Realm, and can be used to access values and subscribe for notifications.
        /// </summary>
        /// <value><c>true</c> if the object is managed; <c>false</c> if it is standalone (unmanaged).</value>
        [IgnoreDataMember, XmlIgnore]
        public bool IsManaged => Accessor.IsManaged;

        /// <summary>
        /// Gets a value indicating whether this object is valid. An object can no longer be accessed if the Realm it belongs to has been closed,
        /// the object has been deleted or if its containing Realm is a synced Realm that received a client reset.
        /// <para/>
        /// To learn more about client resets, see https://www.mongodb.com/docs/atlas/device-sync/error-handling/#std-label-client-reset-errors.
        /// </summary>
        /// <value><c>true</c> if the object can be accessed; otherwise, <c>false</c>.</value>
        [IgnoreDataMember, XmlIgnore]
        public bool IsValid => Accessor.IsValid;

        /// <summary>
        /// Gets a value indicating whether this object belongs to Realm that is frozen. If so, it can be accessed from any thread but will not update.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public bool IsFrozen => Accessor.IsFrozen;

        /// <summary>
        /// Gets the Realm this object belongs to. If the object is unmanaged, it will return <c>null</c>.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public Realms.Realm Realm => Accessor.Realm;

        /// <summary>
        /// Gets the object schema which lets you inspect the properties available on this object.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

        /// <summary>
        /// Gets the dynamic API which lets you access properties by their string names.
        /// </summary>
        [IgnoreDataMember, XmlIgnore]
        public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

        [IgnoreDataMember, XmlIgnore]
        public int BacklinksCount => Accessor.BacklinksCount;

        /// <summary>
        /// Whether this is null decides if the accessor is subscribed, so it must only change
        /// through the add and remove blocks below.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Raised whenever a property on this object changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Only the first handler subscribes; for example adding A then B subscribes once,
            // removing A keeps the subscription, and removing B then unsubscribes.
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

        IRealmAccessor IRealmObjectBase.Accessor => Accessor;

        private IProductScanAccessor _accessor;
        /// <summary>
        /// Created lazily, so new ProductScan() gets an unmanaged accessor on its first property
        /// access; SetManagedAccessor replaces it, and from then on all reads and writes go to the
        /// managed object.
        /// </summary>
        private IProductScanAccessor Accessor => _accessor ??= new ProductScanUnmanagedAccessor(typeof(ProductScan));

        /// <summary>
        /// Installs the new accessor first, then copies from the old one only when a helper is
        /// passed and an old accessor exists; an object whose properties were never touched has no
        /// old accessor, so nothing is copied.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IProductScanAccessor)managedAccessor;

            var oldAccessor = _accessor;
            _accessor = newAccessor;

            if (helper != null && oldAccessor != null)
            {
                // With skipDefaults set, an Id or MarketId equal to its default (ObjectId.Empty,
                // 0) is not written, so the managed object keeps its own value; the two strings
                // and the link are always copied.
                if (!(skipDefaults && oldAccessor.Id == default))
                {
                    newAccessor.Id = oldAccessor.Id;
                }
                // The linked visit is added to the same realm with the same update flag before the
                // link is assigned, so the managed object links to a visit stored in that realm.
                if (oldAccessor.ShowroomVisit != null && newAccessor.Realm != null)
                {
                    newAccessor.Realm.Add(oldAccessor.ShowroomVisit, update);
                }
                newAccessor.ShowroomVisit = oldAccessor.ShowroomVisit;
                newAccessor.BuyerId = oldAccessor.BuyerId;
                if (!(skipDefaults && oldAccessor.MarketId == default))
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }
                newAccessor.ExhibitorCoreBrandId = oldAccessor.ExhibitorCoreBrandId;
            }

            // Existing handlers were subscribed on the old accessor, so the subscription is made
            // again on the new one to keep notices coming.
            if (_propertyChanged != null)
            {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// The accessor callback passes the property name explicitly; direct calls without an
        /// argument get the caller's member name.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SubscribeForNotifications() => Accessor.SubscribeForNotifications(RaisePropertyChanged);

        private void UnsubscribeFromNotifications() => Accessor.UnsubscribeFromNotifications();

        /// <summary>
        /// Explicitly converts a RealmValue to a ProductScan. This is equivalent to calling the AsProductScan extension method.
        /// </summary>
        /// <param name="val">The RealmValue to convert.</param>
        /// <returns>The value as a ProductScan.</returns>
        public static explicit operator ProductScan(RealmValue val)
        {
            // A Null RealmValue maps to a null reference, which reverses the implicit conversion
            // below, where null becomes RealmValue.Null.
            return val.Type == RealmValueType.Null ? null : val.AsRealmObject<ProductScan>();
        }

        /// <summary>
        /// Implicitly converts a ProductScan to a RealmValue.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The RealmValue version of the value.</returns>
        public static implicit operator RealmValue(ProductScan val)
        {
            return val == null ? RealmValue.Null : RealmValue.Object(val);
        }

        /// <summary>
        /// Implicitly converts a ProductScan to a QueryArgument.
        /// </summary>
        /// <param name="val">The value to convert.</param>
        /// <returns>The QueryArgument version of the value.</returns>
        public static implicit operator QueryArgument(ProductScan val)
        {
            // Lets a ProductScan be passed as a query argument by going through the RealmValue
            // conversion, so null becomes a null argument.
            return (RealmValue)val;
        }

        /// <inheritdoc/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Checks run in order: null, then same reference, then the invalid-object marker, then
            // type, and only then accessor comparison.
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An InvalidObject counts as equal only when this object has become invalid, for
            // example after deletion or closing its realm.
            if (obj is InvalidObject)
            {
                return !IsValid;
            }

            // Objects that are not Realm objects are never equal to a ProductScan.
            if (!(obj is IRealmObjectBase other))
            {
                return false;
            }

            // Two distinct ProductScan instances compare by their accessors; GetHashCode uses the
            // accessor hash too when managed and the reference hash otherwise.
            return Accessor.Equals(other.Accessor);
        }

        /// <inheritdoc/>
        public override int GetHashCode() => IsManaged ? Accessor.GetHashCode() : base.GetHashCode();

        /// <summary>
        /// Returns a string representation of the realm object.
        /// </summary>
        public override string ToString() => Accessor.ToString();
    }
}
