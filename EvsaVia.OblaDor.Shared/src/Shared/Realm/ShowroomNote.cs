using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;
using PropertyChanged;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;

namespace EvsaVia.OblaDor.Shared.Realm;

[Generated]
[Woven(typeof(ShowroomNoteObjectHelper))]
[Preserve(AllMembers = true)]
public class ShowroomNote : IRealmObject, ISettableManagedAccessor, INotifyPropertyChanged, System.Reflection.IReflectableType
{

   #region Realm Defined Code -- DO NOT EDIT

   [EditorBrowsable(EditorBrowsableState.Never)]
   [Preserve(AllMembers = true)]
   internal interface IShowroomNoteAccessor : IRealmAccessor
   {
      MongoDB.Bson.ObjectId Id { get; set; }

      String BuyerId { get; set; }

      Int32 MarketId { get; set; }

      EvsaVia.OblaDor.Realm.ExhibitorInfo? Exhibitor { get; set; }

      String Message { get; set; }

      DateTimeOffset LastModified { get; set; }

   }

   private IShowroomNoteAccessor? _accessor;

   [PrimaryKey]
   [MapTo("_id")]
   [DoNotNotify]
   public MongoDB.Bson.ObjectId Id
   {
      get { return Accessor.Id; }
      set { Accessor.Id = value; }
   }

   [Required]
   [MapTo("_partition")]
   [DoNotNotify]
   public String BuyerId
   {
      get { return Accessor.BuyerId; }
      set { Accessor.BuyerId = value; }
   }

   [MapTo("marketId")]
   [DoNotNotify]
   public Int32 MarketId
   {
      get { return Accessor.MarketId; }
      set { Accessor.MarketId = value; }
   }

   [MapTo("_exhibitor_id")]
   [DoNotNotify]
   public EvsaVia.OblaDor.Realm.ExhibitorInfo? Exhibitor
   {
      get { return Accessor.Exhibitor; }
      set { Accessor.Exhibitor = value; }
   }

   [MapTo("message")]
   [DoNotNotify]
   public String Message
   {
      get { return Accessor.Message; }
      set { Accessor.Message = value; }
   }

   [MapTo("lastModified")]
   [DoNotNotify]
   public DateTimeOffset LastModified
   {
      get { return Accessor.LastModified; }
      set { Accessor.LastModified = value; }
   }

   [Preserve]
   static ShowroomNote()
   {
      var schema = new Realms.Schema.ObjectSchema.Builder("ShowroomNote", Realms.Schema.ObjectSchema.ObjectType.RealmObject);
      schema.Add(Property.Primitive("_id", RealmValueType.ObjectId, true, IndexType.None, false, "Id"));
      schema.Add(Property.Primitive("_partition", RealmValueType.String, false, IndexType.None, false, "BuyerId"));
      schema.Add(Property.Primitive("marketId", RealmValueType.Int, false, IndexType.None, false, "MarketId"));
      schema.Add(Property.Object("_exhibitor_id", "ExhibitorInfo", "Exhibitor"));
      schema.Add(Property.Primitive("message", RealmValueType.String, false, IndexType.None, true, "Message"));
      schema.Add(Property.Primitive("lastModified", RealmValueType.Date, false, IndexType.None, false, "LastModified"));
      RealmSchema = schema.Build();
      RealmObjectSerializer.Register(new ShowroomNoteSerializer());
   }

   IRealmAccessor IRealmObjectBase.Accessor => Accessor;

   private IShowroomNoteAccessor Accessor => _accessor ??= new ShowroomNoteUnmanagedAccessor(typeof(ShowroomNote));

   [IgnoreDataMember, XmlIgnore]
   public bool IsManaged => Accessor.IsManaged;

   [IgnoreDataMember, XmlIgnore]
   public bool IsValid => Accessor.IsValid;

   [IgnoreDataMember, XmlIgnore]
   public bool IsFrozen => Accessor.IsFrozen;

   [IgnoreDataMember, XmlIgnore]
   public Realms.Realm? Realm => Accessor.Realm;

   [IgnoreDataMember, XmlIgnore]
   public ObjectSchema ObjectSchema => Accessor.ObjectSchema;

   [IgnoreDataMember, XmlIgnore]
   public DynamicObjectApi DynamicApi => Accessor.DynamicApi;

   [IgnoreDataMember, XmlIgnore]
   public int BacklinksCount => Accessor.BacklinksCount;

   public static Realms.Schema.ObjectSchema RealmSchema;

   [EditorBrowsable(EditorBrowsableState.Never)]
   [Preserve(AllMembers = true)]
   private class ShowroomNoteObjectHelper : IRealmObjectHelper
   {
      public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults)
      {
         throw new InvalidOperationException("This method should not be called for source generated classes.");
      }

      public ManagedAccessor CreateAccessor()
      {
         return new ShowroomNoteManagedAccessor();
      }

      public IRealmObjectBase CreateInstance()
      {
         return new ShowroomNote();
      }

      public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
      {
         value = ((IShowroomNoteAccessor)instance.Accessor).Id;
         return true;
      }
   }

   [EditorBrowsable(EditorBrowsableState.Never)]
   [Preserve(AllMembers = true)]
   private class ShowroomNoteManagedAccessor : ManagedAccessor, IShowroomNoteAccessor
   {

      #region IShowroomNoteAccessor implementation

      public MongoDB.Bson.ObjectId Id
      {
         get
         {
            return (MongoDB.Bson.ObjectId)GetValue("_id");
         }

         set
         {
            SetValueUnique("_id", value);
         }
      }

      public String BuyerId
      {
         get
         {
            return (String)GetValue("_partition");
         }

         set
         {
            SetValue("_partition", value);
         }
      }

      public Int32 MarketId
      {
         get
         {
            return (Int32)GetValue("marketId");
         }

         set
         {
            SetValue("marketId", value);
         }
      }

      public EvsaVia.OblaDor.Realm.ExhibitorInfo? Exhibitor
      {
         get
         {
            return (EvsaVia.OblaDor.Realm.ExhibitorInfo)GetValue("_exhibitor_id");
         }

         set
         {
            SetValue("_exhibitor_id", value);
         }
      }

      public String Message
      {
         get
         {
            return (String)GetValue("message");
         }

         set
         {
            SetValue("message", value);
         }
      }

      public DateTimeOffset LastModified
      {
         get
         {
            return (DateTimeOffset)GetValue("lastModified");
         }

         set
         {
            SetValue("lastModified", value);
         }
      }

      #endregion

   }

   [EditorBrowsable(EditorBrowsableState.Never)]
   [Preserve(AllMembers = true)]
   private class ShowroomNoteUnmanagedAccessor : UnmanagedAccessor, IShowroomNoteAccessor
   {
      public override ObjectSchema ObjectSchema => RealmSchema;

      public MongoDB.Bson.ObjectId Id
      {
         get { return _id; }
         set
         {
            _id = value;
            RaisePropertyChanged("Id");
         }
      }
      private MongoDB.Bson.ObjectId _id;

      public String BuyerId
      {
         get { return _buyerId; }
         set
         {
            _buyerId = value;
            RaisePropertyChanged("BuyerId");
         }
      }
      private String _buyerId;

      public Int32 MarketId
      {
         get { return _marketId; }
         set
         {
            _marketId = value;
            RaisePropertyChanged("MarketId");
         }
      }
      private Int32 _marketId;

      public EvsaVia.OblaDor.Realm.ExhibitorInfo? Exhibitor
      {
         get { return _exhibitor; }
         set
         {
            _exhibitor = value;
            RaisePropertyChanged("Exhibitor");
         }
      }
      private EvsaVia.OblaDor.Realm.ExhibitorInfo? _exhibitor;

      public String Message
      {
         get { return _message; }
         set
         {
            _message = value;
            RaisePropertyChanged("Message");
         }
      }
      private String _message = string.Empty;

      public DateTimeOffset LastModified
      {
         get { return _lastModified; }
         set
         {
            _lastModified = value;
            RaisePropertyChanged("LastModified");
         }
      }
      private DateTimeOffset _lastModified = DateTimeOffset.Now;

      public ShowroomNoteUnmanagedAccessor(Type objectType) : base(objectType)
      {
      }

      public override RealmValue GetValue(string propertyName)
      {
         return propertyName switch
         {
            "_id" => _id,
            "_partition" => _buyerId,
            "marketId" => _marketId,
            "_exhibitor_id" => _exhibitor,
            "message" => _message,
            "lastModified" => _lastModified,
            _ => throw new MissingMemberException($"The object does not have a gettable Realm property with name {propertyName}"),
         };
      }

      public override void SetValue(string propertyName, RealmValue val)
      {
         switch (propertyName)
         {
            case "_id":
               throw new InvalidOperationException("Cannot set the value of a primary key property with SetValue. You need to use SetValueUnique");
            case "_partition":
               BuyerId = (String)val;
               return;
            case "marketId":
               MarketId = (Int32)val;
               return;
            case "_exhibitor_id":
               Exhibitor = (EvsaVia.OblaDor.Realm.ExhibitorInfo?)val;
               return;
            case "message":
               Message = (String)val;
               return;
            case "lastModified":
               LastModified = (DateTimeOffset)val;
               return;
            default:
               throw new MissingMemberException($"The object does not have a settable Realm property with name {propertyName}");
         };
      }

      public override void SetValueUnique(string propertyName, RealmValue val)
      {
         if (propertyName != "_id")
         {
            throw new InvalidOperationException($"Cannot set the value of non primary key property ({propertyName}) with SetValueUnique");
         }
         Id = (MongoDB.Bson.ObjectId)val;
      }

      public override IList<T> GetListValue<T>(string propertyName)
      {
         throw new MissingMemberException($"The object does not have a Realm list property with name {propertyName}");
      }

      public override ISet<T> GetSetValue<T>(string propertyName)
      {
         throw new MissingMemberException($"The object does not have a Realm set property with name {propertyName}");
      }

      public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
      {
         throw new MissingMemberException($"The object does not have a Realm dictionary property with name {propertyName}");
      }
   }

   [EditorBrowsable(EditorBrowsableState.Never)]
   [Preserve(AllMembers = true)]
   private class ShowroomNoteSerializer : RealmObjectSerializerBase<ShowroomNote>
   {
      public override string SchemaName => "ShowroomNote";

      protected override void SerializeValue(MongoDB.Bson.Serialization.BsonSerializationContext context, MongoDB.Bson.Serialization.BsonSerializationArgs args, ShowroomNote value)
      {
         context.Writer.WriteStartDocument();
         WriteValue(context, args, "_id", value.Id);
         WriteValue(context, args, "_partition", value.BuyerId);
         WriteValue(context, args, "marketId", value.MarketId);
         WriteValue(context, args, "_exhibitor_id", value.Exhibitor);
         WriteValue(context, args, "message", value.Message);
         WriteValue(context, args, "lastModified", value.LastModified);
         context.Writer.WriteEndDocument();
      }

      protected override ShowroomNote CreateInstance() => new();

      protected override void ReadValue(ShowroomNote instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
      {
         switch (name)
         {
            case "_id":
               instance.Id = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<MongoDB.Bson.ObjectId>().Deserialize(context);
               break;
            case "_partition":
               instance.BuyerId = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
               break;
            case "marketId":
               instance.MarketId = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<int>().Deserialize(context);
               break;
            case "_exhibitor_id":
               instance.Exhibitor = RealmObjectSerializer.LookupSerializer<EvsaVia.OblaDor.Realm.ExhibitorInfo>().DeserializeById(context);
               break;
            case "message":
               instance.Message = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<string>().Deserialize(context);
               break;
            case "lastModified":
               instance.LastModified = MongoDB.Bson.Serialization.BsonSerializer.LookupSerializer<DateTimeOffset>().Deserialize(context);
               break;
            default:
               context.Reader.SkipValue();
               break;
         };
      }

      protected override void ReadArrayElement(ShowroomNote instance, string name, MongoDB.Bson.Serialization.BsonDeserializationContext context)
      {
      }

      protected override void ReadDocumentField(ShowroomNote instance, string name, string fieldName, MongoDB.Bson.Serialization.BsonDeserializationContext context)
      {
      }
   }
   void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
   {
      var newAccessor = (IShowroomNoteAccessor)managedAccessor;
      var oldAccessor = _accessor;
      _accessor = newAccessor;

      if (helper != null && oldAccessor != null)
      {
         if (!skipDefaults || (oldAccessor.Id != default(MongoDB.Bson.ObjectId)))
         {
            newAccessor.Id = oldAccessor.Id;
         }

         newAccessor.BuyerId = oldAccessor.BuyerId;
         if (!skipDefaults || (oldAccessor.MarketId != default(Int32)))
         {
            newAccessor.MarketId = oldAccessor.MarketId;
         }

         if (oldAccessor.Exhibitor != null && newAccessor.Realm != null)
         {
            newAccessor.Realm.Add(oldAccessor.Exhibitor, update);
         }
         newAccessor.Exhibitor = oldAccessor.Exhibitor;

         newAccessor.Message = oldAccessor.Message;
         newAccessor.LastModified = oldAccessor.LastModified;
      }

      if (_propertyChanged != null)
      {
         SubscribeForNotifications();
      }
   }
   #endregion

   private event PropertyChangedEventHandler? _propertyChanged;
   public event PropertyChangedEventHandler? PropertyChanged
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

   public static explicit operator ShowroomNote?(RealmValue val) => val.Type == Realms.RealmValueType.Null ? null : (ShowroomNote)val.AsRealmObject<ShowroomNote>();
   public static implicit operator RealmValue(ShowroomNote? val) => val == null ? RealmValue.Null : RealmValue.Object(val);
   public static implicit operator QueryArgument(ShowroomNote? val) => (RealmValue)val;

   [EditorBrowsable(EditorBrowsableState.Never)]
   public System.Reflection.TypeInfo GetTypeInfo() => Accessor.GetTypeInfo(this);

   public override bool Equals(object obj)
   {
      if (obj is null)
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

      if (obj is not IRealmObjectBase iRealmObject)
      {
         return false;
      }

      return Accessor.Equals(iRealmObject.Accessor);
   }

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
}
