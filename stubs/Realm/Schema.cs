// Stand-in for Realm .NET's schema (Realms.Schema): the object schemas the generated models build in their
// static constructors, and the default set of model types. Realms.Dynamic reads the schema of a plain
// RealmObject class from its properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MongoDB.Bson;
using Realms.Native;
using Realms.Weaving;

namespace Realms.Schema
{
    public sealed class ObjectSchema : IReadOnlyCollection<Property>
    {
        private readonly List<Property> properties;

        private ObjectSchema(string name, ObjectType type, List<Property> properties)
        {
            Name = name;
            BaseType = type;
            this.properties = properties;
        }

        public enum ObjectType
        {
            RealmObject,
            EmbeddedObject,
        }

        /// <summary>
        /// Name and BaseType are internal in this stub, so code outside it can't read them; Realm's
        /// ObjectSchema exposes both publicly.
        /// </summary>
        internal string Name { get; }

        internal ObjectType BaseType { get; }

        public int Count => properties.Count;

        internal Property? PrimaryKey => properties.Where(p => p.IsPrimaryKey).Cast<Property?>().FirstOrDefault();

        public IEnumerator<Property> GetEnumerator() => properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public sealed class Builder : IEnumerable<Property>
        {
            private readonly List<Property> properties = new List<Property>();
            private readonly string name;
            private readonly ObjectType type;

            public Builder(string name, ObjectType schemaType = ObjectType.RealmObject)
            {
                this.name = name;
                type = schemaType;
            }

            public Builder Add(Property property)
            {
                properties.Add(property);
                return this;
            }

            public ObjectSchema Build() => new ObjectSchema(name, type, properties.ToList());

            public IEnumerator<Property> GetEnumerator() => properties.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    internal enum PropertyKind
    {
        Primitive,
        Object,
        List,
    }

    public readonly struct Property
    {
        private Property(string name, PropertyKind kind, RealmValueType type, string objectType, bool isPrimaryKey, bool isNullable, string managedName)
        {
            Name = name;
            Kind = kind;
            Type = type;
            ObjectType = objectType;
            IsPrimaryKey = isPrimaryKey;
            IsNullable = isNullable;
            ManagedName = managedName ?? name;
        }

        /// <summary>The stored name (MapTo).</summary>
        internal string Name { get; }

        internal string ManagedName { get; }

        internal PropertyKind Kind { get; }

        /// <summary>The value type, or of a list's elements; Object for links and embedded objects.</summary>
        internal RealmValueType Type { get; }

        /// <summary>The schema name of the linked or embedded object type.</summary>
        internal string ObjectType { get; }

        internal bool IsPrimaryKey { get; }

        internal bool IsNullable { get; }

        /// <summary>
        /// This stub ignores the indexType argument and keeps it nowhere, so no property is ever
        /// indexed; Realm records the index type in the property's schema.
        /// </summary>
        public static Property Primitive(string name, RealmValueType type, bool isPrimaryKey = false, IndexType indexType = IndexType.None, bool isNullable = false, string managedName = null)
            => new Property(name, PropertyKind.Primitive, type, null, isPrimaryKey, isNullable, managedName);

        public static Property Object(string name, string objectType, string managedName = null)
            => new Property(name, PropertyKind.Object, RealmValueType.Object, objectType, false, true, managedName);

        public static Property ObjectList(string name, string objectType, string managedName = null)
            => new Property(name, PropertyKind.List, RealmValueType.Object, objectType, false, false, managedName);

        public static Property PrimitiveList(string name, RealmValueType type, bool areElementsNullable = false, string managedName = null)
            => new Property(name, PropertyKind.List, type, null, false, areElementsNullable, managedName);
    }

    /// <summary>The model types a realm holds. Realms opened without a schema of their own use the default types.</summary>
    public sealed class RealmSchema
    {
        private static readonly List<Type> DefaultTypes = new List<Type>();

        private RealmSchema(IEnumerable<Type> types) => Types = types.ToArray();

        internal IReadOnlyList<Type> Types { get; }

        internal static RealmSchema Default
        {
            get
            {
                lock (DefaultTypes)
                {
                    return new RealmSchema(DefaultTypes);
                }
            }
        }

        public static void AddDefaultTypes(params Type[] types)
        {
            lock (DefaultTypes)
            {
                DefaultTypes.AddRange(types.Except(DefaultTypes));
            }
        }

        public static implicit operator RealmSchema(Type[] types) => new RealmSchema(types);
    }
}

namespace Realms.Native
{
    using Realms.Schema;

    /// <summary>A model type as the realm handles it: its schema and the helper that makes its objects and accessors.</summary>
    internal sealed class ModelType
    {
        private static readonly Dictionary<Type, ModelType> ByType = new Dictionary<Type, ModelType>();
        private static readonly Dictionary<string, ModelType> ByName = new Dictionary<string, ModelType>();

        private ModelType(Type type, IRealmObjectHelper helper)
        {
            Type = type;
            Helper = helper;
            Schema = (helper as Dynamic.PlainModel)?.Schema ?? helper.CreateInstance().ObjectSchema;
        }

        public Type Type { get; }

        public IRealmObjectHelper Helper { get; }

        public ObjectSchema Schema { get; }

        public string Name => Schema.Name;

        public bool IsEmbedded => Schema.BaseType == ObjectSchema.ObjectType.EmbeddedObject;

        public static ModelType Of(Type type)
        {
            lock (ByType)
            {
                if (!ByType.TryGetValue(type, out var model))
                {
                    var woven = type.GetCustomAttribute<WovenAttribute>();
                    IRealmObjectHelper helper = woven != null
                        ? (IRealmObjectHelper)Activator.CreateInstance(woven.Type, nonPublic: true)
                        : typeof(RealmObject).IsAssignableFrom(type) ? new Dynamic.PlainModel(type)
                        : throw new NotSupportedException($"{type} is not a realm model.");
                    model = new ModelType(type, helper);
                    ByType[type] = model;
                    ByName[model.Name] = model;
                }

                return model;
            }
        }

        /// <summary>The model of a schema name, among the types seen so far.</summary>
        public static ModelType Named(string name)
        {
            lock (ByType)
            {
                return ByName.TryGetValue(name, out var model) ? model : throw new InvalidOperationException($"No model type with the schema name {name} is known.");
            }
        }
    }
}

namespace Realms.Dynamic
{
    using Realms.Native;
    using Realms.Schema;

    /// <summary>The helper of a plain RealmObject class: its schema and values are read from its properties by name.</summary>
    internal sealed class PlainModel : IRealmObjectHelper
    {
        private readonly Type type;

        public PlainModel(Type type)
        {
            this.type = type;
            Schema = BuildSchema();
        }

        public ObjectSchema Schema { get; }

        public static IEnumerable<(string Name, PropertyInfo Property)> Properties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType != typeof(RealmObject) && p.CanRead && p.CanWrite)
                .Select(p => (p.GetCustomAttribute<MapToAttribute>()?.Mapping ?? p.Name, p));

        public void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults) => throw new NotSupportedException();

        public ManagedAccessor CreateAccessor() => new PlainAccessor();

        public IRealmObjectBase CreateInstance() => (IRealmObjectBase)Activator.CreateInstance(type);

        public bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value)
        {
            var key = Properties(type).FirstOrDefault(p => p.Property.GetCustomAttribute<PrimaryKeyAttribute>() != null).Property;
            value = key == null ? RealmValue.Null : RealmValue.From(key.GetValue(instance));
            return key != null;
        }

        private ObjectSchema BuildSchema()
        {
            var builder = new ObjectSchema.Builder(type.Name);
            foreach (var (name, property) in Properties(type))
            {
                var clrType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // A plain class may hold only these value types here, and no links or collections,
                // or BuildSchema throws; Realm also stores types such as float, decimal and Guid,
                // and models that link objects or hold lists.
                var valueType = clrType == typeof(string) ? RealmValueType.String
                    : clrType == typeof(int) || clrType == typeof(long) ? RealmValueType.Int
                    : clrType == typeof(bool) ? RealmValueType.Bool
                    : clrType == typeof(double) ? RealmValueType.Double
                    : clrType == typeof(DateTimeOffset) ? RealmValueType.Date
                    : clrType == typeof(ObjectId) ? RealmValueType.ObjectId
                    : clrType == typeof(byte[]) ? RealmValueType.Data
                    : throw new NotSupportedException($"{type.Name}.{property.Name}: a plain RealmObject holds primitive values only.");
                builder.Add(Property.Primitive(name, valueType, property.GetCustomAttribute<PrimaryKeyAttribute>() != null, isNullable: !clrType.IsValueType || clrType != property.PropertyType, managedName: property.Name));
            }

            return builder.Build();
        }

        private sealed class PlainAccessor : ManagedAccessor
        {
        }
    }
}
