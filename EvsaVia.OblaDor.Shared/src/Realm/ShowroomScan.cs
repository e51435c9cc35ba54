/*
 * Stores a scan record in a Realm database, linking a showroom visit to a buyer partition, a
 * market, an exhibitor brand and a time. Every public property forwards to an accessor. Before the
 * object is added to a Realm, an unmanaged accessor keeps the values in plain fields. When Realm
 * calls SetManagedAccessor, those values are copied into a managed accessor, which reads and
 * writes the database by the stored names in the static schema, such as "_partition" for BuyerId.
 * A nested serializer, registered by the static constructor, writes and reads the same stored
 * names as BSON documents.
 */
using System;
using Realms;
using Realms.Schema;
using MongoDB.Bson;
using Realms.Weaving;
using System.ComponentModel;
using System.Collections.Generic;
using Realms.Serialization;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MongoDB.Bson.Serialization;
using System.Reflection;
using Newtonsoft.Json;


namespace EvsaVia.OblaDor.Realm
{
    [Realms.PreserveAttribute(AllMembers = true)]
    [Realms.WovenAttribute(typeof(ShowroomScanObjectHelper))]
    [Realms.GeneratedAttribute()]
    public class ShowroomScan : Realms.IRealmObject
    {
        /// <summary>
        /// Every stored name listed here ("_id", "_showroomVisit_id", "_partition", "marketId",
        /// "exhibitorCoreBrandId", "timestamp") is repeated as a literal in both accessors and the
        /// serializer, so renaming one here means renaming it in all of those switch cases too. The
        /// managedName argument ties each stored name to its C# property.
        /// </summary>
        public static Realms.Schema.ObjectSchema RealmSchema = new Realms.Schema.ObjectSchema.Builder("ShowroomScan", Realms.Schema.ObjectSchema.ObjectType.RealmObject)
        {
            Realms.Schema.Property.Primitive("_id", Realms.RealmValueType.ObjectId, isPrimaryKey: true, indexType: Realms.IndexType.None, isNullable: false, managedName: "Id"),
            Realms.Schema.Property.Object("_showroomVisit_id", "ShowroomVisit", managedName: "ShowroomVisit"),
            Realms.Schema.Property.Primitive("_partition", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "BuyerId"),
            Realms.Schema.Property.Primitive("marketId", Realms.RealmValueType.Int, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "MarketId"),
            Realms.Schema.Property.Primitive("exhibitorCoreBrandId", Realms.RealmValueType.String, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "ExhibitorCoreBrandId"),
            Realms.Schema.Property.Primitive("timestamp", Realms.RealmValueType.Date, isPrimaryKey: false, indexType: Realms.IndexType.None, isNullable: false, managedName: "Timestamp"),
        }.Build();

        [Realms.PreserveAttribute]
        static ShowroomScan()
        {
            // Runs once, before the type is first used, so that any RealmObjectSerializer lookup
            // for ShowroomScan finds this serializer. That includes a lookup made while another
            // object that links to a scan is being read.
            Realms.Serialization.RealmObjectSerializer.Register(new ShowroomScanSerializer());
        }

        /// <summary>
        /// Stays null until the private Accessor property first touches it. Afterwards it holds
        /// either the in-memory accessor or the managed one assigned by SetManagedAccessor.
        /// </summary>
        private IShowroomScanAccessor _accessor;

        /// <summary>
        /// Unlike the other properties, the managed setter writes through SetValueUnique, because
        /// both accessors' SetValue refuse the "_id" primary key.
        /// </summary>
        [Realms.PrimaryKeyAttribute()]
        [Realms.MapToAttribute("_id")]
        [PropertyChanged.DoNotNotify()]
        public global::MongoDB.Bson.ObjectId Id
        {
            get
            {
                return this.Accessor.Id;
            }

            set
            {
                this.Accessor.Id = value;
            }

        }

        [Realms.MapToAttribute("_showroomVisit_id")]
        [PropertyChanged.DoNotNotify()]
        public ShowroomVisit ShowroomVisit
        {
            get
            {
                return this.Accessor.ShowroomVisit;
            }

            set
            {
                this.Accessor.ShowroomVisit = value;
            }

        }

        /// <summary>
        /// Required marks this string as non-nullable in the schema. Its stored column is
        /// "_partition", not a name derived from BuyerId.
        /// </summary>
        [Realms.RequiredAttribute()]
        [Realms.MapToAttribute("_partition")]
        [PropertyChanged.DoNotNotify()]
        public string BuyerId
        {
            get
            {
                return this.Accessor.BuyerId;
            }

            set
            {
                this.Accessor.BuyerId = value;
            }

        }

        [Realms.MapToAttribute("marketId")]
        [PropertyChanged.DoNotNotify()]
        public int MarketId
        {
            get
            {
                return this.Accessor.MarketId;
            }

            set
            {
                this.Accessor.MarketId = value;
            }

        }

        [Realms.RequiredAttribute()]
        [Realms.MapToAttribute("exhibitorCoreBrandId")]
        [PropertyChanged.DoNotNotify()]
        public string ExhibitorCoreBrandId
        {
            get
            {
                return this.Accessor.ExhibitorCoreBrandId;
            }

            set
            {
                this.Accessor.ExhibitorCoreBrandId = value;
            }

        }

        [Realms.MapToAttribute("timestamp")]
        [PropertyChanged.DoNotNotify()]
        public DateTimeOffset Timestamp
        {
            get
            {
                return this.Accessor.Timestamp;
            }

            set
            {
                this.Accessor.Timestamp = value;
            }

        }

        Realms.IRealmAccessor Realms.IRealmObjectBase.Accessor => this.Accessor;
        /// <summary>
        /// Lazy creation means a scan built with new gets an unmanaged accessor on first use with
        /// no setup. The same accessor then keeps any values set before the object is added to a
        /// Realm.
        /// </summary>
        private IShowroomScanAccessor Accessor => this._accessor ?? (this._accessor = new ShowroomScanUnmanagedAccessor(typeof(ShowroomScan)));
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsManaged => this.Accessor.IsManaged;
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsValid => this.Accessor.IsValid;
        [IgnoreDataMember]
        [XmlIgnore]
        public bool IsFrozen => this.Accessor.IsFrozen;
        [IgnoreDataMember]
        [XmlIgnore]
        public Realms.Realm Realm => this.Accessor.Realm;
        [IgnoreDataMember]
        [XmlIgnore]
        public Realms.Schema.ObjectSchema ObjectSchema => this.Accessor.ObjectSchema;
        [IgnoreDataMember]
        [XmlIgnore]
        public Realms.DynamicObjectApi DynamicApi => this.Accessor.DynamicApi;
        [IgnoreDataMember]
        [XmlIgnore]
        public int BacklinksCount => this.Accessor.BacklinksCount;

        /// <summary>
        /// Called when the object becomes managed. The new accessor is installed first, and the
        /// values gathered in the old, usually unmanaged, accessor are then copied across. Later
        /// reads therefore already see the database row.
        /// </summary>
        void Realms.ISettableManagedAccessor.SetManagedAccessor(Realms.IRealmAccessor managedAccessor, Realms.Weaving.IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            var newAccessor = (IShowroomScanAccessor)managedAccessor;
            var oldAccessor = this._accessor;
            this._accessor = newAccessor;
            // With no helper or no previous accessor there is nothing to carry over. In that case
            // only the notification re-subscription below applies.
            if (helper != null && oldAccessor != null)
            {
                // When skipDefaults is true, a default-valued Id or MarketId is not written, so
                // whatever the managed row already holds is kept. For example, MarketId 0 with
                // skipDefaults true is skipped, while MarketId 7 is copied. BuyerId,
                // ExhibitorCoreBrandId, Timestamp and the visit link are always copied.
                if (!skipDefaults || (oldAccessor.Id != default(global::MongoDB.Bson.ObjectId)))
                {
                    newAccessor.Id = oldAccessor.Id;
                }

                // The linked visit is added to the same Realm first, passing the caller's update
                // flag, so that the link assigned next refers to an object stored there. This step
                // is skipped when there is no visit or the new accessor has no Realm.
                if (oldAccessor.ShowroomVisit != null && newAccessor.Realm != null)
                {
                    newAccessor.Realm.Add(oldAccessor.ShowroomVisit, update: update);
                }

                newAccessor.ShowroomVisit = oldAccessor.ShowroomVisit;
                newAccessor.BuyerId = oldAccessor.BuyerId;
                if (!skipDefaults || (oldAccessor.MarketId != 0))
                {
                    newAccessor.MarketId = oldAccessor.MarketId;
                }

                newAccessor.ExhibitorCoreBrandId = oldAccessor.ExhibitorCoreBrandId;
                newAccessor.Timestamp = oldAccessor.Timestamp;
            }

            // Handlers attached while the object was unmanaged were subscribed on the old
            // accessor. Subscribing again on the new one keeps those handlers receiving changes.
            if (this._propertyChanged != null)
            {
                this.SubscribeForNotifications();
            }
        }

        /// <summary>
        /// Holds the combined handlers. Null means nobody is listening, and the add and remove
        /// accessors use that to decide when to subscribe or unsubscribe.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Only the first handler triggers a subscription, so the accessor holds one
            // subscription however many handlers are attached.
            add
            {
                if (this._propertyChanged == null)
                {
                    this.SubscribeForNotifications();
                }

                this._propertyChanged += value;
            }

            // Removing the last handler leaves the delegate null, and the accessor subscription is
            // then dropped. Removing a handler that was never added follows the same path.
            remove
            {
                this._propertyChanged -= value;
                if (this._propertyChanged == null)
                {
                    this.UnsubscribeFromNotifications();
                }
            }

        }

        /// <summary>
        /// CallerMemberName fills in the caller's name when no name is passed. The accessor passes
        /// the changed property's name explicitly when it invokes this callback.
        /// </summary>
        private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Copying the delegate to a local first means a handler removed by another thread
            // between the null check and the call cannot cause a null invocation.
            var handler = this._propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void SubscribeForNotifications()
        {
            this.Accessor.SubscribeForNotifications(this.RaisePropertyChanged);
        }

        private void UnsubscribeFromNotifications()
        {
            this.Accessor.UnsubscribeFromNotifications();
        }

        /// <summary>
        /// A RealmValue of type Null converts to a null reference. Any other value goes through
        /// AsRealmObject as a ShowroomScan.
        /// </summary>
        public static explicit operator ShowroomScan(Realms.RealmValue val)
        {
            return val.Type == Realms.RealmValueType.Null ? null : val.AsRealmObject<ShowroomScan>();
        }

        /// <summary>
        /// A null scan becomes RealmValue.Null rather than an object value, matching the explicit
        /// conversion above so a null round-trips.
        /// </summary>
        public static implicit operator Realms.RealmValue(ShowroomScan val)
        {
            return val == null ? Realms.RealmValue.Null : Realms.RealmValue.Object(val);
        }

        /// <summary>
        /// Lets a scan be passed directly as a query argument by reusing the RealmValue conversion,
        /// null handling included.
        /// </summary>
        public static implicit operator Realms.QueryArgument(ShowroomScan val)
        {
            return (Realms.RealmValue)val;
        }

        /// <summary>
        /// Gets a <see cref="TypeInfo"/> representing the .NET type information for <see cref="ShowroomScan"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeInfo GetTypeInfo()
        {
            return this.Accessor.GetTypeInfo(this);
        }

        /// <summary>
        /// The checks run in a fixed order. Null is never equal and the same reference always is.
        /// An InvalidObject equals this scan only when this scan is no longer valid. Anything that
        /// is not a Realm object is unequal. Otherwise the two accessors decide.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj is Realms.InvalidObject)
            {
                return !IsValid;
            }

            if (!(obj is Realms.IRealmObjectBase realmObj))
                return false;

            return Accessor.Equals(realmObj.Accessor);
        }

        /// <summary>
        /// Unmanaged scans use the default object hash. Managed ones take the hash from their
        /// accessor, the same accessor that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            if (!IsManaged)
                return base.GetHashCode();

            return Accessor.GetHashCode();
        }

        public override string ToString()
        {
            return Accessor.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ShowroomScanObjectHelper : Realms.Weaving.IRealmObjectHelper
        {
            public void CopyToRealm(Realms.IRealmObjectBase instance, bool update, bool skipDefaults)
            {
                throw new InvalidOperationException("This method should not be called for source generated classes.");
            }

            public Realms.ManagedAccessor CreateAccessor()
            {
                return new ShowroomScanManagedAccessor();
            }

            public Realms.IRealmObjectBase CreateInstance()
            {
                return new ShowroomScan();
            }

            /// <summary>
            /// The type always has a primary key, so this always returns true with the Id of
            /// whichever accessor the instance currently holds.
            /// </summary>
            public bool TryGetPrimaryKeyValue(Realms.IRealmObjectBase instance, out Realms.RealmValue value)
            {
                value = ((IShowroomScanAccessor)instance.Accessor).Id;
                return true;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ShowroomScanManagedAccessor : Realms.ManagedAccessor, IShowroomScanAccessor
        {
            public global::MongoDB.Bson.ObjectId Id
            {
                get
                {
                    // GetValue returns a RealmValue, and the cast converts it to ObjectId; the
                    // other getters below do the same for their own types.
                    return (global::MongoDB.Bson.ObjectId)this.GetValue("_id");
                }

                set
                {
                    this.SetValueUnique("_id", value);
                }

            }

            public ShowroomVisit ShowroomVisit
            {
                get
                {
                    return (ShowroomVisit)this.GetValue("_showroomVisit_id");
                }

                set
                {
                    this.SetValue("_showroomVisit_id", value);
                }

            }

            public string BuyerId
            {
                get
                {
                    return (string)this.GetValue("_partition");
                }

                set
                {
                    this.SetValue("_partition", value);
                }

            }

            public int MarketId
            {
                get
                {
                    return (int)this.GetValue("marketId");
                }

                set
                {
                    this.SetValue("marketId", value);
                }

            }

            public string ExhibitorCoreBrandId
            {
                get
                {
                    return (string)this.GetValue("exhibitorCoreBrandId");
                }

                set
                {
                    this.SetValue("exhibitorCoreBrandId", value);
                }

            }

            public System.DateTimeOffset Timestamp
            {
                get
                {
                    return (System.DateTimeOffset)this.GetValue("timestamp");
                }

                set
                {
                    this.SetValue("timestamp", value);
                }

            }

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ShowroomScanUnmanagedAccessor : Realms.UnmanagedAccessor, IShowroomScanAccessor
        {
            /// <summary>
            /// Returns the shared static schema, so an unmanaged scan reports the same properties a
            /// managed one would.
            /// </summary>
            public override Realms.Schema.ObjectSchema ObjectSchema => ShowroomScan.RealmSchema;

            private global::MongoDB.Bson.ObjectId _id;
            public global::MongoDB.Bson.ObjectId Id
            {
                get
                {
                    return this._id;
                }

                set
                {
                    this._id = value;
                    this.RaisePropertyChanged("Id");
                }

            }

            private ShowroomVisit _showroomVisit;
            public ShowroomVisit ShowroomVisit
            {
                get
                {
                    return this._showroomVisit;
                }

                set
                {
                    this._showroomVisit = value;
                    this.RaisePropertyChanged("ShowroomVisit");
                }

            }

            private string _buyerId;
            public string BuyerId
            {
                get
                {
                    return this._buyerId;
                }

                set
                {
                    this._buyerId = value;
                    this.RaisePropertyChanged("BuyerId");
                }

            }

            private int _marketId;
            public int MarketId
            {
                get
                {
                    return this._marketId;
                }

                set
                {
                    this._marketId = value;
                    this.RaisePropertyChanged("MarketId");
                }

            }

            private string _exhibitorCoreBrandId;
            public string ExhibitorCoreBrandId
            {
                get
                {
                    return this._exhibitorCoreBrandId;
                }

                set
                {
                    this._exhibitorCoreBrandId = value;
                    this.RaisePropertyChanged("ExhibitorCoreBrandId");
                }

            }

            private System.DateTimeOffset _timestamp;
            public System.DateTimeOffset Timestamp
            {
                get
                {
                    return this._timestamp;
                }

                set
                {
                    this._timestamp = value;
                    this.RaisePropertyChanged("Timestamp");
                }

            }

            public ShowroomScanUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Keys are stored names, not C# names, so GetValue("BuyerId") throws while
            /// GetValue("_partition") returns the buyer field. Any unknown name throws
            /// MissingMemberException.
            /// </summary>
            public override Realms.RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "_id":
                        return this._id;
                    case "_showroomVisit_id":
                        return this._showroomVisit;
                    case "_partition":
                        return this._buyerId;
                    case "marketId":
                        return this._marketId;
                    case "exhibitorCoreBrandId":
                        return this._exhibitorCoreBrandId;
                    case "timestamp":
                        return this._timestamp;
                    default:
                        throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Assigns through the properties rather than the fields, so change notifications fire
            /// just as with direct property sets. "_id" is always rejected here and must go through
            /// SetValueUnique.
            /// </summary>
            public override void SetValue(string propertyName, Realms.RealmValue val)
            {
                switch (propertyName)
                {
                    case "_id":
                        throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
                    case "_showroomVisit_id":
                        this.ShowroomVisit = (ShowroomVisit)val;
                        return;
                    case "_partition":
                        this.BuyerId = (string)val;
                        return;
                    case "marketId":
                        this.MarketId = (int)val;
                        return;
                    case "exhibitorCoreBrandId":
                        this.ExhibitorCoreBrandId = (string)val;
                        return;
                    case "timestamp":
                        this.Timestamp = (System.DateTimeOffset)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Accepts only "_id"; every other name throws, so the primary key and ordinary
            /// properties stay on separate paths.
            /// </summary>
            public override void SetValueUnique(string propertyName, Realms.RealmValue val)
            {
                if (propertyName != "_id")
                {
                    throw new InvalidOperationException("Cannot set the value of non primary key property (" + propertyName + ") with SetValueUnique");
                }

                this.Id = (global::MongoDB.Bson.ObjectId)val;
            }

            /// <summary>
            /// The schema has no list, set or dictionary properties, so these three lookups throw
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

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        private class ShowroomScanSerializer : Realms.Serialization.RealmObjectSerializerBase<ShowroomScan>
        {
            /// <summary>
            /// Must match the name given to the schema builder for lookups by schema to resolve to
            /// this serializer.
            /// </summary>
            public override string SchemaName => "ShowroomScan";

            protected override void SerializeValue(MongoDB.Bson.Serialization.BsonSerializationContext context, MongoDB.Bson.Serialization.BsonSerializationArgs args, ShowroomScan value)
            {
                // Fields are written in schema order between one start and end document pair. The
                // visit is passed to WriteValue as a typed value, and how it is written depends on
                // that method.
                context.Writer.WriteStartDocument();

                // Serialize `_id` property.
                this.WriteValue<global::MongoDB.Bson.ObjectId>(context, args, "_id", value.Id);

                // Serialize `_showroomVisit_id` property.
                this.WriteValue<ShowroomVisit>(context, args, "_showroomVisit_id", value.ShowroomVisit);

                // Serialize `_partition` property.
                this.WriteValue<string>(context, args, "_partition", value.BuyerId);

                // Serialize `marketId` property.
                this.WriteValue<int>(context, args, "marketId", value.MarketId);

                // Serialize `exhibitorCoreBrandId` property.
                this.WriteValue<string>(context, args, "exhibitorCoreBrandId", value.ExhibitorCoreBrandId);

                // Serialize `timestamp` property.
                this.WriteValue<System.DateTimeOffset>(context, args, "timestamp", value.Timestamp);

                // Closes the document opened above, so every write is balanced for each scan.
                context.Writer.WriteEndDocument();
            }

            protected override ShowroomScan CreateInstance()
            {
                return new ShowroomScan();
            }

            /// <summary>
            /// Called once per field read. Each known stored name sets the matching property on the
            /// new instance, which is still unmanaged at this point, so the values land in its
            /// in-memory fields.
            /// </summary>
            protected override void ReadValue(ShowroomScan instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "_id":
                        instance.Id = BsonSerializer.LookupSerializer<global::MongoDB.Bson.ObjectId>().Deserialize(context);
                        return;
                    case "_showroomVisit_id":
                        // The visit is not read inline but resolved by id through the
                        // ShowroomVisit serializer, matching how the link is stored.
                        instance.ShowroomVisit = RealmObjectSerializer.LookupSerializer<ShowroomVisit>().DeserializeById(context);
                        return;
                    case "_partition":
                        instance.BuyerId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        return;
                    case "marketId":
                        instance.MarketId = BsonSerializer.LookupSerializer<int>().Deserialize(context);
                        return;
                    case "exhibitorCoreBrandId":
                        instance.ExhibitorCoreBrandId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        return;
                    case "timestamp":
                        instance.Timestamp = BsonSerializer.LookupSerializer<System.DateTimeOffset>().Deserialize(context);
                        return;
                    // Unknown fields are skipped rather than rejected, so documents carrying extra
                    // fields still deserialize.
                    default:
                        context.Reader.SkipValue();
                        return;
                }
            }

            /// <summary>
            /// Left empty because the schema has no array-valued properties.
            /// </summary>
            protected override void ReadArrayElement(ShowroomScan instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }

            /// <summary>
            /// Left empty because the schema has no embedded-document fields to fill.
            /// </summary>
            protected override void ReadDocumentField(ShowroomScan instance, string name, string fieldName, MongoDB.Bson.Serialization.BsonDeserializationContext context)
            {
            }

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Realms.PreserveAttribute(AllMembers = true)]
        internal interface IShowroomScanAccessor : Realms.IRealmAccessor
        {
            global::MongoDB.Bson.ObjectId Id { get; set; }
            ShowroomVisit ShowroomVisit { get; set; }
            string BuyerId { get; set; }
            int MarketId { get; set; }
            string ExhibitorCoreBrandId { get; set; }
            System.DateTimeOffset Timestamp { get; set; }
        }

    }
}
