// Stand-in for Realm .NET's BSON serialization of models (Realms.Serialization), on MongoDB.Bson: the generated
// serializers register here and are found through BsonSerializer for their model types. A linked object is
// written as its primary key and read back as an unmanaged object holding only that key.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using Realms.Native;

namespace Realms.Serialization
{
    public static class RealmObjectSerializer
    {
        private static readonly Dictionary<Type, IBsonSerializer> Serializers = new Dictionary<Type, IBsonSerializer>();

        static RealmObjectSerializer() => BsonSerializer.RegisterSerializationProvider(new Provider());

        public static void Register<T>(RealmObjectSerializerBase<T> serializer) where T : IRealmObjectBase
        {
            lock (Serializers)
            {
                Serializers[typeof(T)] = serializer;
            }
        }

        public static RealmObjectSerializerBase<T> LookupSerializer<T>() where T : IRealmObjectBase =>
            (RealmObjectSerializerBase<T>)Find(typeof(T)) ?? throw new InvalidOperationException($"{typeof(T).Name} has no registered serializer.");

        private static IBsonSerializer Find(Type type)
        {
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            lock (Serializers)
            {
                return Serializers.GetValueOrDefault(type);
            }
        }

        private sealed class Provider : IBsonSerializationProvider
        {
            public IBsonSerializer GetSerializer(Type type) => typeof(IRealmObjectBase).IsAssignableFrom(type) ? Find(type) : null;
        }
    }

    public abstract class RealmObjectSerializerBase<T> : SerializerBase<T> where T : IRealmObjectBase
    {
        public abstract string SchemaName { get; }

        public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value)
        {
            if (value == null)
            {
                context.Writer.WriteNull();
            }
            else
            {
                SerializeValue(context, args, value);
            }
        }

        public override T Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
        {
            if (context.Reader.GetCurrentBsonType() == BsonType.Null)
            {
                context.Reader.ReadNull();
                return default;
            }

            var instance = CreateInstance();
            context.Reader.ReadStartDocument();
            while (context.Reader.ReadBsonType() != BsonType.EndOfDocument)
            {
                ReadValue(instance, context.Reader.ReadName(Utf8NameDecoder.Instance), context);
            }

            context.Reader.ReadEndDocument();
            return instance;
        }

        /// <summary>Reads a link: the linked object's primary key, into an unmanaged object that holds only the key.</summary>
        public T DeserializeById(BsonDeserializationContext context)
        {
            var key = BsonValueSerializer.Instance.Deserialize(context);
            if (key.IsBsonNull)
            {
                return default;
            }

            var instance = CreateInstance();
            ((UnmanagedAccessor)instance.Accessor).SetValueUnique(instance.ObjectSchema.PrimaryKey.Value.Name, RealmFile.ToValue(key));
            return instance;
        }

        protected abstract void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, T value);

        protected abstract T CreateInstance();

        protected abstract void ReadValue(T instance, string name, BsonDeserializationContext context);

        protected abstract void ReadArrayElement(T instance, string name, BsonDeserializationContext context);

        protected abstract void ReadDocumentField(T instance, string name, string fieldName, BsonDeserializationContext context);

        protected void WriteValue<TValue>(BsonSerializationContext context, BsonSerializationArgs args, string name, TValue value)
        {
            context.Writer.WriteName(name);
            WriteElement(context, value);
        }

        protected void WriteList<TValue>(BsonSerializationContext context, BsonSerializationArgs args, string name, IList<TValue> list)
        {
            context.Writer.WriteName(name);
            context.Writer.WriteStartArray();
            foreach (var item in list)
            {
                WriteElement(context, item);
            }

            context.Writer.WriteEndArray();
        }

        protected void ReadArray(T instance, string name, BsonDeserializationContext context)
        {
            context.Reader.ReadStartArray();
            while (context.Reader.ReadBsonType() != BsonType.EndOfDocument)
            {
                ReadArrayElement(instance, name, context);
            }

            context.Reader.ReadEndArray();
        }

        private static void WriteElement<TValue>(BsonSerializationContext context, TValue value)
        {
            if (value is IRealmObject linked)
            {
                ModelType.Of(linked.GetType()).Helper.TryGetPrimaryKeyValue(linked, out var key);
                BsonValueSerializer.Instance.Serialize(context, RealmFile.ToBson(key));
            }
            else
            {
                BsonSerializer.LookupSerializer<TValue>().Serialize(context, value);
            }
        }
    }
}
