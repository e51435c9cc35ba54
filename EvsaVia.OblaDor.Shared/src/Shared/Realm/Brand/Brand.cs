/*
 * Defines a Realm object model for a brand whose public data properties all read and write through
 * a swappable accessor. A new instance starts with an unmanaged accessor that keeps values in
 * plain fields; when Realm takes the object over it calls SetManagedAccessor, which installs a
 * managed accessor bound to stored columns and copies the standalone values across. The static
 * constructor builds the schema that names each stored column, and it registers a BSON serializer
 * that writes and reads the same column names. Change events are subscribed through whichever
 * accessor is current and are subscribed again after the swap.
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
namespace EvsaVia.OblaDor.Shared.Realm.Brand {
    /// <summary>
    /// The Woven attribute points Realm at BrandObjectHelper, which it uses to create blank
    /// instances and managed accessors for this type.
    /// </summary>
    [WovenAttribute(typeof(BrandObjectHelper)), GeneratedAttribute, PreserveAttribute(AllMembers = true)]
    public class Brand : IRealmObject, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType {
        /// <summary>
        /// Built once in the static constructor; the unmanaged accessor returns it as its
        /// ObjectSchema, so a standalone Brand can describe itself without being in a Realm.
        /// </summary>
        public static ObjectSchema RealmSchema;
        [PreserveAttribute(AllMembers = true), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        internal interface IBrandAccessor : IRealmAccessor {
            ObjectId Id { get; set; }
            string Partition { get; set; }
            /// <summary>
            /// Has no setter: the list is changed by editing its items, never by assigning another
            /// list.
            /// </summary>
            IList<string> Categories { get; }
            int ChannelId { get; set; }
            int VelvizaBrandId { get; set; }
            string VelvizaUri { get; set; }
            string Logo { get; set; }
            int MarketId { get; set; }
            string Name { get; set; }
            EvsaVia.OblaDor.Realm.ExhibitorInfo ShownBy { get; set; }
            bool IsVelvizaMarket { get; set; }
            /// <summary>
            /// Nullable so that "not set" differs from false; the schema marks newToMarket as
            /// nullable to match.
            /// </summary>
            bool? NewToMarket { get; set; }
        }
        
        [PreserveAttribute(AllMembers = true), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class BrandObjectHelper : IRealmObjectHelper {
            public ManagedAccessor CreateAccessor() {
                return new BrandManagedAccessor();
            }
            public IRealmObjectBase CreateInstance() {
                return new Brand();
            }
            /// <summary>
            /// Always throws; the copy of standalone values into storage is done in
            /// SetManagedAccessor instead.
            /// </summary>
            public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) {
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }
            public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value) {
                // Reads Id through whichever accessor the instance holds, so it works for
                // standalone and managed objects alike, and it reports success every time because
                // Brand has a primary key.
                value = (RealmValue)((IBrandAccessor)instance.Accessor).Id;
                return true;
            }
        }

        [PreserveAttribute]
        static Brand() {
            var builder = new ObjectSchema.Builder("Brand", ObjectSchema.ObjectType.RealmObject);
            // _id is the only entry flagged as primary key, and it is not nullable.
            builder.Add(Property.Primitive("_id", RealmValueType.ObjectId, true, IndexType.None, false, "Id"));
            builder.Add(Property.Primitive("_partition", RealmValueType.String, false, IndexType.None, false, "Partition"));
            // A list of strings whose items are declared non-nullable.
            builder.Add(Property.PrimitiveList("categories", RealmValueType.String, false, "Categories"));
            builder.Add(Property.Primitive("channelId", RealmValueType.Int, false, IndexType.None, false, "ChannelId"));
            builder.Add(Property.Primitive("velvizaBrandId", RealmValueType.Int, false, IndexType.None, false, "VelvizaBrandId"));
            // The string fields velvizaUri, logo and name are declared nullable. _partition is not
            // nullable and must hold a value.
            builder.Add(Property.Primitive("velvizaUri", RealmValueType.String, false, IndexType.None, true, "VelvizaUri"));
            builder.Add(Property.Primitive("logo", RealmValueType.String, false, IndexType.None, true, "Logo"));
            builder.Add(Property.Primitive("marketId", RealmValueType.Int, false, IndexType.None, false, "MarketId"));
            builder.Add(Property.Primitive("name", RealmValueType.String, false, IndexType.None, true, "Name"));
            // A to-one link to an object of the ExhibitorInfo schema, stored under _exhibitor_id.
            builder.Add(Property.Object("_exhibitor_id", "ExhibitorInfo", "ShownBy"));
            builder.Add(Property.Primitive("isVelvizaMarket", RealmValueType.Bool, false, IndexType.None, false, "IsVelvizaMarket"));
            builder.Add(Property.Primitive("newToMarket", RealmValueType.Bool, false, IndexType.None, true, "NewToMarket"));
            RealmSchema = builder.Build();
            RealmObjectSerializer.Register(new BrandSerializer());
        }
        
        /// <summary>
        /// Exposes the typed accessor to Realm through the base interface.
        /// </summary>
        IRealmAccessor IRealmObjectBase.Accessor {
            get { return this.Accessor; }
        }

        /// <summary>
        /// Created on first access. Until SetManagedAccessor replaces it, every read and write
        /// lands in the in-memory fields of BrandUnmanagedAccessor.
        /// </summary>
        private IBrandAccessor Accessor => _accessor ?? (_accessor = new BrandUnmanagedAccessor(typeof(Brand)));

        /// <summary>
        /// Null means nothing has touched the object yet; SetManagedAccessor uses that to skip
        /// copying when there are no standalone values.
        /// </summary>
        private IBrandAccessor _accessor;

        /// <summary>
        /// <para>
        /// 	The primary key of the object. This is a required property, optionally mapped to
        /// 	a field in MongoDB called "_id".
        /// </para>
        /// <para>
        /// 	Its type must be one of the following: <see langword="int"/>, <see langword="string"/>, <see langword="ObjectId"/> or <see langword="Guid"/>.</para>
        /// <para>
        /// 	To override the default name of the remote field, do the following:
        /// </para>
        /// <code>
        /// [MapTo("remoteName")]
        /// public int YourKey { get; set; }
        /// </code>
        /// Or set it in the ObjectSchema definition.
        /// </summary>
        /// <value>The primary key of the object.</value>
        [PrimaryKeyAttribute, MapToAttribute("_id"), DoNotNotifyAttribute]
        public ObjectId Id {
            get { return Accessor.Id; }
            set { Accessor.Id = value; }
        }

        /// <summary>
        /// <para>
        /// 	The partition value for the row. This is a required property mapped to the "_partition" field in MongoDB.
        /// </para>
        /// <para>
        /// 	Its type must be a string.
        /// </para>
        /// <para>
        /// 	To override the default name of the remote field, do the following:
        /// </para>
        /// <code>
        /// [MapTo("remoteName")]
        /// public int YourPartition { get; set; }
        /// </code>
        /// Or set it in the ObjectSchema definition.
        /// </summary>
        /// <value>The partition value of the object.</value>
        [Realms.RequiredAttribute, MapToAttribute("_partition"), DoNotNotifyAttribute]
        public string Partition {
            get { return Accessor.Partition; }
            set { Accessor.Partition = value; }
        }

        /// <summary>
        /// DoNotNotify tells PropertyChanged.Fody to leave this setter alone; change events come
        /// from the accessor instead, as for the other data properties.
        /// </summary>
        [MapToAttribute("velvizaBrandId"), DoNotNotifyAttribute]
        public int VelvizaBrandId {
            get { return Accessor.VelvizaBrandId; }
            set { Accessor.VelvizaBrandId = value; }
        }

        [MapToAttribute("velvizaUri"), DoNotNotifyAttribute]
        public string VelvizaUri {
            get { return Accessor.VelvizaUri; }
            set { Accessor.VelvizaUri = value; }
        }

        [MapToAttribute("channelId"), DoNotNotifyAttribute]
        public int ChannelId {
            get { return Accessor.ChannelId; }
            set { Accessor.ChannelId = value; }
        }

        [MapToAttribute("name"), DoNotNotifyAttribute]
        public string Name {
            get { return Accessor.Name; }
            set { Accessor.Name = value; }
        }

        [MapToAttribute("isVelvizaMarket"), DoNotNotifyAttribute]
        public bool IsVelvizaMarket {
            get { return Accessor.IsVelvizaMarket; }
            set { Accessor.IsVelvizaMarket = value; }
        }

        [MapToAttribute("marketId"), DoNotNotifyAttribute]
        public int MarketId {
            get { return Accessor.MarketId; }
            set { Accessor.MarketId = value; }
        }

        [MapToAttribute("logo"), DoNotNotifyAttribute]
        public string Logo {
            get { return Accessor.Logo; }
            set { Accessor.Logo = value; }
        }

        [MapToAttribute("newToMarket"), DoNotNotifyAttribute]
        public bool? NewToMarket {
            get { return Accessor.NewToMarket; }
            set { Accessor.NewToMarket = value; }
        }

        /// <summary>
        /// On a standalone object this is a plain List; once managed it is the stored list. A
        /// reference taken before Realm took the object over keeps pointing at the old List, and
        /// later edits to it are not stored.
        /// </summary>
        [MapToAttribute("categories"), Realms.RequiredAttribute]
        public IList<string> Categories {
            get { return Accessor.Categories; }
        }

        /// <summary>
        /// Mapped to _exhibitor_id but holds the linked ExhibitorInfo object itself.
        /// </summary>
        [MapToAttribute("_exhibitor_id"), DoNotNotifyAttribute]
        public EvsaVia.OblaDor.Realm.ExhibitorInfo ShownBy {
            get { return Accessor.ShownBy; }
            set { Accessor.ShownBy = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Brand"/> is managed by Realm.
        /// </summary>
        /// <value><c>true</c> if this instance is managed; otherwise, <c>false</c>, indicating
        /// that it is a standalone instance.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public bool IsManaged {
            get { return Accessor.IsManaged; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Brand"/> is still valid to be used.
        /// </summary>
        /// <value><c>true</c> if the object is still accessible; otherwise, <c>false</c>, usually indicating that
        /// the Realm it belongs to has been closed.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public bool IsValid {
            get { return Accessor.IsValid; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Brand"/> is frozen.
        /// </summary>
        /// <value><c>true</c> if the object is frozen; otherwise, <c>false</c>. Usually you can only read from
        /// frozen objects.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public bool IsFrozen {
            get { return Accessor.IsFrozen; }
        }

        /// <summary>
        /// Gets the Realm this <see cref="Brand"/> belongs to.
        /// </summary>
        /// <value>The Realm which manages this object. This applies only to non-detached instances of the object.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public Realms.Realm Realm {
            get { return Accessor.Realm; }
        }

        /// <summary>
        /// Gets the object schema which lets you discover information about the object's properties.
        /// </summary>
        /// <value>The object schema.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public ObjectSchema ObjectSchema {
            get { return Accessor.ObjectSchema; }
        }

        /// <summary>
        /// Gets a dynamic API that lets you access the properties of the object by string name.
        /// </summary>
        /// <value>The dynamic API.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public DynamicObjectApi DynamicApi {
            get { return Accessor.DynamicApi; }
        }

        /// <summary>
        /// Gets the number of <see cref="IRealmObject"/> instances that are referring to this object.
        /// </summary>
        /// <value>The number of objects that refer to this object.</value>
        [XmlIgnoreAttribute, IgnoreDataMemberAttribute]
        public int BacklinksCount {
            get { return Accessor.BacklinksCount; }
        }

        /// <summary>
        /// Called when Realm takes this object over. The managed accessor is installed first, so
        /// every write below goes to storage. If a helper is given and standalone values exist,
        /// each value is copied across. With skipDefaults set, value-type fields still at their
        /// default are left as stored, so an update does not wipe them: ChannelId 0 is skipped
        /// while ChannelId 7 is written.
        /// </summary>
        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, global::Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults) {
            var @this = (IBrandAccessor)managedAccessor;
            // Keep the standalone accessor so its values can still be read after the swap.
            var unmanaged = _accessor;
            _accessor = @this;
            // With no helper, or an object that was never touched, only the swap and the
            // resubscription happen.
            if (helper != null && unmanaged != null) {
                if (!skipDefaults) {
                    // Without skipDefaults the stored list is cleared before the standalone items
                    // are copied in a few lines below.
                    @this.Categories.Clear();
                }
                // An empty ObjectId is the default, so with skipDefaults an unset Id does not
                // overwrite the stored key.
                if (!skipDefaults || unmanaged.Id != default(ObjectId)) {
                    @this.Id = unmanaged.Id;
                }
                // Partition, VelvizaUri, Logo and Name are copied with no default check, so a null
                // on the standalone object overwrites the stored value even when skipDefaults is
                // true.
                @this.Partition = unmanaged.Partition;
                // Copies the list items, passing on the same update and skipDefaults flags.
                unmanaged.Categories.PopulateCollection(@this.Categories, update, skipDefaults);
                if (!skipDefaults || unmanaged.ChannelId != default(int)) {
                    @this.ChannelId = unmanaged.ChannelId;
                }
                if (!skipDefaults || unmanaged.VelvizaBrandId != default(int)) {
                    @this.VelvizaBrandId = unmanaged.VelvizaBrandId;
                }
                @this.VelvizaUri = unmanaged.VelvizaUri;
                @this.Logo = unmanaged.Logo;
                if (!skipDefaults || unmanaged.MarketId != default(int)) {
                    @this.MarketId = unmanaged.MarketId;
                }
                @this.Name = unmanaged.Name;
                // A linked exhibitor is added to the same Realm first, as an update when update is
                // set, so that it is stored before the link is assigned.
                if (unmanaged.ShownBy != null && @this.Realm != null) {
                    @this.Realm.Add(unmanaged.ShownBy, update);
                }
                // Assigned even when null, so a standalone object with no exhibitor clears any
                // stored link whatever skipDefaults says.
                @this.ShownBy = unmanaged.ShownBy;
                if (!skipDefaults || unmanaged.IsVelvizaMarket != default(bool)) {
                    @this.IsVelvizaMarket = unmanaged.IsVelvizaMarket;
                }
                // default(bool?) is null, so with skipDefaults only an explicit true or false is
                // written.
                if (!skipDefaults || unmanaged.NewToMarket != default(bool?)) {
                    @this.NewToMarket = unmanaged.NewToMarket;
                }
            }
            // Listeners attached while standalone were bound to the old accessor; subscribing
            // again binds them to the managed one.
            if (_propertyChanged != null) {
                SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Holds the handlers. The public event's add and remove keep the accessor subscription in
        /// place only while at least one handler exists.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged {
            add {
                // Subscribe on the first handler only, so the accessor is hooked once however many
                // handlers join.
                if (_propertyChanged == null) {
                    SubscribeForNotifications();
                }
                _propertyChanged += value;
            }
            remove {
                _propertyChanged -= value;
                // Unsubscribe when the last handler has been removed.
                if (_propertyChanged == null) {
                    UnsubscribeFromNotifications();
                }
            }
        }

        /// <summary>
        /// Passed to the accessor as its callback; the property name the accessor reports is raised
        /// unchanged.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = "") {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SubscribeForNotifications() {
            Accessor.SubscribeForNotifications(RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications() {
            Accessor.UnsubscribeFromNotifications();
        }

        [PreserveAttribute(AllMembers = true), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class BrandManagedAccessor : ManagedAccessor, IBrandAccessor {
            /// <summary>
            /// Cached so that repeated reads of Categories return the same list object.
            /// </summary>
            private IList<string> _categories;
            public ObjectId Id {
                get { return (ObjectId)GetValue("_id"); }
                // The primary key is written through SetValueUnique rather than SetValue.
                set { SetValueUnique("_id", value); }
            }

            public string Partition {
                get { return (string)GetValue("_partition"); }
                set { SetValue("_partition", value); }
            }

            public int VelvizaBrandId {
                get { return (int)GetValue("velvizaBrandId"); }
                set { SetValue("velvizaBrandId", value); }
            }

            public string VelvizaUri {
                get { return (string)GetValue("velvizaUri"); }
                set { SetValue("velvizaUri", value); }
            }

            public int ChannelId {
                get { return (int)GetValue("channelId"); }
                set { SetValue("channelId", value); }
            }

            public string Name {
                get { return (string)GetValue("name"); }
                set { SetValue("name", value); }
            }

            public bool IsVelvizaMarket {
                get { return (bool)GetValue("isVelvizaMarket"); }
                set { SetValue("isVelvizaMarket", value); }
            }

            public int MarketId {
                get { return (int)GetValue("marketId"); }
                set { SetValue("marketId", value); }
            }

            public string Logo {
                get { return (string)GetValue("logo"); }
                set { SetValue("logo", value); }
            }

            public bool? NewToMarket {
                get { return (bool?)GetValue("newToMarket"); }
                set { SetValue("newToMarket", value); }
            }

            public IList<string> Categories {
                get {
                    if (_categories == null) {
                        _categories = GetListValue<string>("categories");
                    }

                    return _categories;
                }
            }

            public EvsaVia.OblaDor.Realm.ExhibitorInfo ShownBy {
                get { return (EvsaVia.OblaDor.Realm.ExhibitorInfo)GetValue("_exhibitor_id"); }
                set { SetValue("_exhibitor_id", value); }
            }
        }

        [PreserveAttribute(AllMembers = true), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class BrandUnmanagedAccessor : UnmanagedAccessor, IBrandAccessor {
            private ObjectId _id;
            private string _partition;
            private int _velvizaBrandId;
            private string _velvizaUri;
            private int _channelId;
            private string _name;
            private bool _isVelvizaMarket;
            private int _marketId;
            private string _logo;
            private bool? _newToMarket;

            /// <summary>
            /// Returns the shared static schema, so no Realm is needed to describe a standalone
            /// object.
            /// </summary>
            public override ObjectSchema ObjectSchema {
                get { return RealmSchema; }
            }

            public ObjectId Id {
                get { return _id; }
                set {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }

            public string Partition {
                get { return _partition; }
                set {
                    _partition = value;
                    RaisePropertyChanged("Partition");
                }
            }

            public int VelvizaBrandId {
                get { return _velvizaBrandId; }
                set {
                    _velvizaBrandId = value;
                    RaisePropertyChanged("VelvizaBrandId");
                }
            }

            public string VelvizaUri {
                get { return _velvizaUri; }
                set {
                    _velvizaUri = value;
                    RaisePropertyChanged("VelvizaUri");
                }
            }

            public int ChannelId {
                get { return _channelId; }
                set {
                    _channelId = value;
                    RaisePropertyChanged("ChannelId");
                }
            }

            public string Name {
                get { return _name; }
                set {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }

            public bool IsVelvizaMarket {
                get { return _isVelvizaMarket; }
                set {
                    _isVelvizaMarket = value;
                    RaisePropertyChanged("IsVelvizaMarket");
                }
            }

            public int MarketId {
                get { return _marketId; }
                set {
                    _marketId = value;
                    RaisePropertyChanged("MarketId");
                }
            }

            public string Logo {
                get { return _logo; }
                set {
                    _logo = value;
                    RaisePropertyChanged("Logo");
                }
            }

            public bool? NewToMarket {
                get { return _newToMarket; }
                set {
                    _newToMarket = value;
                    RaisePropertyChanged("NewToMarket");
                }
            }

            /// <summary>
            /// A plain List that raises no change events; its items reach storage only when
            /// SetManagedAccessor copies them.
            /// </summary>
            public IList<string> Categories { get; } = new List<string>();

            private EvsaVia.OblaDor.Realm.ExhibitorInfo _shownBy;
            public EvsaVia.OblaDor.Realm.ExhibitorInfo ShownBy {
                get { return _shownBy; }
                set {
                    _shownBy = value;
                    RaisePropertyChanged("ShownBy");
                }
            }

            public BrandUnmanagedAccessor(Type objectType) : base(objectType) {
            }

            /// <summary>
            /// Looks fields up by stored column name, not C# name: GetValue("channelId") returns
            /// _channelId, while "ChannelId" or "categories" throws MissingMemberException, since
            /// lists go through GetListValue.
            /// </summary>
            public override RealmValue GetValue(string propertyName) {
                switch (propertyName) {
                    case "_id":
                        return _id;
                    case "_partition":
                        return _partition;
                    case "velvizaBrandId":
                        return _velvizaBrandId;
                    case "velvizaUri":
                        return _velvizaUri;
                    case "channelId":
                        return _channelId;
                    case "name":
                        return _name;
                    case "isVelvizaMarket":
                        return _isVelvizaMarket;
                    case "marketId":
                        return _marketId;
                    case "logo":
                        return _logo;
                    case "newToMarket":
                        return _newToMarket;
                    case "_exhibitor_id":
                        return _shownBy;
                    default:
                        throw new MissingMemberException($"The object does not have a gettable Realm property with name {propertyName}");
                }
            }

            /// <summary>
            /// Routes through the public setters, so each change raises its event. _id is refused
            /// here, so primary-key writes must use SetValueUnique.
            /// </summary>
            public override void SetValue(string propertyName, RealmValue val) {
                switch (propertyName) {
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_partition":
                        Partition = (string)val;
                        break;
                    case "velvizaBrandId":
                        VelvizaBrandId = (int)val;
                        break;
                    case "velvizaUri":
                        VelvizaUri = (string)val;
                        break;
                    case "channelId":
                        ChannelId = (int)val;
                        break;
                    case "name":
                        Name = (string)val;
                        break;
                    case "isVelvizaMarket":
                        IsVelvizaMarket = (bool)val;
                        break;
                    case "marketId":
                        MarketId = (int)val;
                        break;
                    case "logo":
                        Logo = (string)val;
                        break;
                    case "newToMarket":
                        NewToMarket = (bool?)val;
                        break;
                    case "_exhibitor_id":
                        ShownBy = (EvsaVia.OblaDor.Realm.ExhibitorInfo)val;
                        break;
                    default:
                        throw new MissingMemberException($"The object does not have a settable Realm property with name {propertyName}");
                }
            }

            public override void SetValueUnique(string propertyName, RealmValue val) {
                // The mirror of the rule in SetValue: only _id is accepted here.
                if (propertyName != "_id") {
                    throw new InvalidOperationException($"Cannot set the value of non primary key property ({propertyName}) with SetValueUnique");
                }

                Id = (ObjectId)val;
            }

            /// <summary>
            /// categories is the only list. The cast through object hands back the string list
            /// under the requested T; asking for any T other than string fails that cast at run
            /// time.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName) {
                if (propertyName == "categories") {
                    return  (IList<T>)(object)Categories;
                }

                throw new MissingMemberException($"The object does not have a Realm list property with name {propertyName}");
            }

            /// <summary>
            /// Brand has no set or dictionary properties, so these two methods always throw.
            /// </summary>
            public override ISet<T> GetSetValue<T>(string propertyName) {
                throw new MissingMemberException($"The object does not have a Realm set property with name {propertyName}");
            }

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName) {
                throw new MissingMemberException($"The object does not have a Realm dictionary property with name {propertyName}");
            }
        }

        /// <summary>
        /// A RealmValue of type Null becomes a null Brand; any other value must hold a Brand
        /// object.
        /// </summary>
        public static explicit operator Brand(RealmValue val) => val.Type == RealmValueType.Null ? null : val.AsRealmObject<Brand>();
        
        /// <summary>
        /// A null Brand maps to RealmValue.Null, so null can be passed where a RealmValue or query
        /// argument is expected.
        /// </summary>
        public static implicit operator RealmValue(Brand val) => val == null ? RealmValue.Null : RealmValue.Object(val);
        
        public static implicit operator QueryArgument(Brand val) => (RealmValue)val;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo() {
            return Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// Cheap checks come first, then the accessors decide. An InvalidObject counts as equal
        /// only when this object is no longer valid, for example after its Realm has closed; any
        /// object that is not a Realm object is unequal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (object.ReferenceEquals(this, obj)) {
                return true;
            }

            if (obj is InvalidObject) {
                return !IsValid;
            }

            if (!(obj is IRealmObjectBase @object)) {
                return false;
            }
            
            // Compares accessors, so the result depends on whether each side is standalone or
            // managed.
            return Accessor.Equals(@object.Accessor);
        }

        public override int GetHashCode() {
            // Managed objects take the accessor's hash and standalone ones the reference hash, so
            // one instance's hash can change when Realm takes it over, which matters if it is a
            // key in a hash set or dictionary at that moment.
            return IsManaged ? Accessor.GetHashCode() : base.GetHashCode();
        }

        public override string ToString() {
            return Accessor.ToString();
        }

        [PreserveAttribute(AllMembers = true), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private class BrandSerializer : RealmObjectSerializerBase<Brand> {
            public override string SchemaName => "Brand";
            protected override Brand CreateInstance() {
                return new Brand();
            }
            /// <summary>
            /// Writes the fields in schema order between one start and end document pair; ShownBy
            /// is handed over as the linked object.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, Brand value) {
                context.Writer.WriteStartDocument();
                WriteValue(context, args, "_id", value.Id);
                WriteValue(context, args, "_partition", value.Partition);
                WriteList(context, args, "categories", value.Categories);
                WriteValue(context, args, "channelId", value.ChannelId);
                WriteValue(context, args, "velvizaBrandId", value.VelvizaBrandId);
                WriteValue(context, args, "velvizaUri", value.VelvizaUri);
                WriteValue(context, args, "logo", value.Logo);
                WriteValue(context, args, "marketId", value.MarketId);
                WriteValue(context, args, "name", value.Name);
                WriteValue(context, args, "_exhibitor_id", value.ShownBy);
                WriteValue(context, args, "isVelvizaMarket", value.IsVelvizaMarket);
                WriteValue(context, args, "newToMarket", value.NewToMarket);
                context.Writer.WriteEndDocument();
            }
            /// <summary>
            /// Handles one incoming field by its stored name, in whatever order the fields arrive;
            /// unknown names are skipped, so extra fields in a document do not stop the read.
            /// </summary>
            protected override void ReadValue(Brand instance, string name, BsonDeserializationContext context) {
                switch (name) {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<ObjectId>().Deserialize(context);
                        break;
                    case "_partition":
                        instance.Partition = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "velvizaBrandId":
                        instance.VelvizaBrandId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "velvizaUri":
                        instance.VelvizaUri = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "channelId":
                        instance.ChannelId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "name":
                        instance.Name = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "isVelvizaMarket":
                        instance.IsVelvizaMarket = BsonSerializer.LookupSerializer<bool>().Deserialize(context);
                        break;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        break;
                    case "logo":
                        instance.Logo = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "newToMarket":
                        instance.NewToMarket = BsonSerializer.LookupSerializer<bool?>().Deserialize(context);
                        break;
                    case "categories":
                        // categories is an array; its items are added one at a time in
                        // ReadArrayElement.
                        ReadArray(instance, name, context);
                        break;
                    case "_exhibitor_id":
                        // The field holds the exhibitor's id, which is resolved through the
                        // ExhibitorInfo serializer's DeserializeById.
                        instance.ShownBy = RealmObjectSerializer.LookupSerializer<EvsaVia.OblaDor.Realm.ExhibitorInfo>().DeserializeById(context);
                        break;
                    default:
                        context.Reader.SkipValue();
                        break;
                }
            }
            /// <summary>
            /// Appends to the existing Categories list, so reading into an instance that already
            /// has items adds to them rather than replacing them.
            /// </summary>
            protected override void ReadArrayElement(Brand instance, string name, BsonDeserializationContext context) {
                switch (name) {
                    case "categories":
                        instance.Categories.Add(BsonSerializer.LookupSerializer<string>().Deserialize(context));
                        break;
                }
            }
            /// <summary>
            /// Left empty: Brand has no embedded-document fields to read.
            /// </summary>
            protected override void ReadDocumentField(Brand instance, string name, string fieldName, BsonDeserializationContext context) {
            }
        }
    }
}
