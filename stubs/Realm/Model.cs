// Stand-in for Realm .NET's model contract (Realms, Realms.Weaving): the interfaces, attributes, accessors and
// values the generated model code in EvsaVia.OblaDor.Shared runs through. A managed accessor keeps nothing of
// its own: it reads and writes its object's row in the realm by the stored (MapTo) names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MongoDB.Bson;
using Realms.Native;
using Realms.Schema;
using Realms.Weaving;

namespace Realms
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class MapToAttribute : Attribute
    {
        public MapToAttribute(string mapping) => Mapping = mapping;

        public string Mapping { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GeneratedAttribute : Attribute
    {
    }

    /// <summary>Names the object helper of a generated model; the realm makes its accessors through it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WovenAttribute : Attribute
    {
        public WovenAttribute(Type type) => Type = type;

        public Type Type { get; }
    }

    public interface ISettableManagedAccessor
    {
        void SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper = null, bool update = false, bool skipDefaults = false);
    }

    public interface IRealmObjectBase : ISettableManagedAccessor
    {
        IRealmAccessor Accessor { get; }

        bool IsManaged { get; }

        bool IsValid { get; }

        bool IsFrozen { get; }

        Realm Realm { get; }

        ObjectSchema ObjectSchema { get; }

        DynamicObjectApi DynamicApi { get; }

        int BacklinksCount { get; }
    }

    public interface IRealmObject : IRealmObjectBase
    {
    }

    public interface IEmbeddedObject : IRealmObjectBase
    {
        IRealmObjectBase Parent { get; }
    }

    public interface IRealmAccessor
    {
        bool IsManaged { get; }

        bool IsValid { get; }

        bool IsFrozen { get; }

        Realm Realm { get; }

        ObjectSchema ObjectSchema { get; }

        DynamicObjectApi DynamicApi { get; }

        int BacklinksCount { get; }

        IRealmObjectBase GetParent();

        void SubscribeForNotifications(Action<string> notifyPropertyChangedDelegate);

        void UnsubscribeFromNotifications();

        TypeInfo GetTypeInfo(IRealmObjectBase obj);
    }

    /// <summary>The type of the marker an object compares equal to once it is no longer valid.</summary>
    public sealed class InvalidObject
    {
        private InvalidObject()
        {
        }
    }

    /// <summary>Named by the models' DynamicApi property; nothing here calls into it.</summary>
    public sealed class DynamicObjectApi
    {
        private DynamicObjectApi()
        {
        }
    }

    /// <summary>
    /// Reads and writes one stored object's row by stored name. The generated accessors are made with no
    /// arguments (IRealmObjectHelper.CreateAccessor); the realm then binds them to their row.
    /// </summary>
    public abstract class ManagedAccessor : IRealmAccessor
    {
        private Action<string> onPropertyChanged;

        internal Realm Owner { get; private set; }

        internal ObjectRow Row { get; private set; }

        internal ModelType Model { get; private set; }

        internal void Bind(Realm realm, ObjectRow row, ModelType model)
        {
            Owner = realm;
            Row = row;
            Model = model;
        }

        public bool IsManaged => true;

        public bool IsValid => !Row.IsRemoved;

        /// <summary>
        /// Always false in this stub, unlike Realm .NET, where an object read from a frozen realm
        /// reports true; this accessor has no frozen state.
        /// </summary>
        public bool IsFrozen => false;

        public Realm Realm => Owner;

        public ObjectSchema ObjectSchema => Model.Schema;

        /// <summary>
        /// Null here, unlike Realm .NET, which gives a managed object a DynamicObjectApi for
        /// reading and writing its properties by name.
        /// </summary>
        public DynamicObjectApi DynamicApi => null;

        public int BacklinksCount => Owner.File.CountLinksTo(Row);

        public IRealmObjectBase GetParent() => Row.Owner == null ? null : Owner.Materialize(Row.Owner);

        public RealmValue GetValue(string propertyName)
        {
            Row.Values.TryGetValue(propertyName, out var value);
            return value.In(Owner);
        }

        public void SetValue(string propertyName, RealmValue val) => Owner.File.SetValue(Owner, Row, propertyName, val);

        /// <summary>Sets the primary key: only to the value the row already holds, which Realm.Add set.</summary>
        public void SetValueUnique(string propertyName, RealmValue val)
        {
            if (!Row.Key.Equals(val))
            {
                throw new InvalidOperationException("Once set, the primary key can't be changed.");
            }
        }

        public IList<T> GetListValue<T>(string propertyName) => new RealmList<T>(Owner, Row, propertyName);

        public void SubscribeForNotifications(Action<string> notifyPropertyChangedDelegate)
        {
            UnsubscribeFromNotifications();
            onPropertyChanged = notifyPropertyChangedDelegate;
            Owner.File.WatchObject(this, Dispatcher.Current());
        }

        public void UnsubscribeFromNotifications()
        {
            if (onPropertyChanged != null)
            {
                Owner.File.UnwatchObject(this);
                onPropertyChanged = null;
            }
        }

        internal void RaisePropertyChanged(string managedName) => onPropertyChanged?.Invoke(managedName);

        public TypeInfo GetTypeInfo(IRealmObjectBase obj) => obj.GetType().GetTypeInfo();

        public override bool Equals(object obj) => obj is ManagedAccessor other && other.Row == Row;

        public override int GetHashCode() => Row.GetHashCode();

        public override string ToString() => Row.Key.Type == RealmValueType.Null ? Row.SchemaName : $"{Row.SchemaName} ({Row.Key})";
    }

    /// <summary>Holds an object's values in the object's own fields until a realm manages it.</summary>
    public abstract class UnmanagedAccessor : IRealmAccessor
    {
        private readonly Type objectType;
        private Action<string> onPropertyChanged;

        protected UnmanagedAccessor(Type objectType) => this.objectType = objectType;

        public bool IsManaged => false;

        public bool IsValid => true;

        public bool IsFrozen => false;

        public Realm Realm => null;

        public abstract ObjectSchema ObjectSchema { get; }

        public DynamicObjectApi DynamicApi => null;

        public int BacklinksCount => 0;

        public IRealmObjectBase GetParent() => null;

        public abstract RealmValue GetValue(string propertyName);

        public abstract void SetValue(string propertyName, RealmValue val);

        public abstract void SetValueUnique(string propertyName, RealmValue val);

        public abstract IList<T> GetListValue<T>(string propertyName);

        public abstract ISet<T> GetSetValue<T>(string propertyName);

        public abstract IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName);

        public void SubscribeForNotifications(Action<string> notifyPropertyChangedDelegate) => onPropertyChanged = notifyPropertyChangedDelegate;

        public void UnsubscribeFromNotifications() => onPropertyChanged = null;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "") => onPropertyChanged?.Invoke(propertyName);

        public TypeInfo GetTypeInfo(IRealmObjectBase obj) => objectType.GetTypeInfo();

        public override string ToString() => $"{objectType.Name} (unmanaged)";
    }

    /// <summary>
    /// A model written without generated code: a class of plain properties. With no weaver here, its
    /// properties are copied into its row when it is added and out of the row when it is read back; later
    /// changes to such an object's properties stay with the object.
    /// </summary>
    public abstract class RealmObject : IRealmObject
    {
        private ManagedAccessor accessor;

        IRealmAccessor IRealmObjectBase.Accessor => accessor;

        public bool IsManaged => accessor != null;

        public bool IsValid => accessor?.IsValid ?? true;

        public bool IsFrozen => false;

        public Realm Realm => accessor?.Realm;

        public ObjectSchema ObjectSchema => ModelType.Of(GetType()).Schema;

        public DynamicObjectApi DynamicApi => null;

        public int BacklinksCount => accessor?.BacklinksCount ?? 0;

        void ISettableManagedAccessor.SetManagedAccessor(IRealmAccessor managedAccessor, IRealmObjectHelper helper, bool update, bool skipDefaults)
        {
            accessor = (ManagedAccessor)managedAccessor;
            foreach (var (name, property) in Dynamic.PlainModel.Properties(GetType()))
            {
                if (helper == null)
                {
                    property.SetValue(this, accessor.GetValue(name).As(property.PropertyType));
                }
                else if (accessor.ObjectSchema.Single(p => p.Name == name).IsPrimaryKey)
                {
                    accessor.SetValueUnique(name, RealmValue.From(property.GetValue(this)));
                }
                else
                {
                    accessor.SetValue(name, RealmValue.From(property.GetValue(this)));
                }
            }
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || (accessor != null && obj is IRealmObjectBase other && accessor.Equals(other.Accessor));

        public override int GetHashCode() => accessor?.GetHashCode() ?? base.GetHashCode();
    }

    /// <summary>
    /// This stub has fewer kinds than Realm .NET, which also has Float, Decimal128 and Guid, so
    /// Double, ObjectId and Object have other numbers here than there.
    /// </summary>
    public enum RealmValueType
    {
        Null,
        Int,
        Bool,
        String,
        Data,
        Date,
        Double,
        ObjectId,
        Object,
    }

    /// <summary>
    /// Only None here, where Realm .NET also has General and FullText.
    /// </summary>
    public enum IndexType
    {
        None,
    }

    /// <summary>
    /// A value as the realm keeps it. Whole numbers are kept as long, dates as the instant in UTC. An object
    /// value read from a row holds the row, and becomes an object of the asked type in AsRealmObject.
    /// </summary>
    public readonly struct RealmValue : IEquatable<RealmValue>
    {
        private readonly object value;
        private readonly Realm realm;

        private RealmValue(RealmValueType type, object value, Realm realm = null)
        {
            Type = type;
            this.value = value;
            this.realm = realm;
        }

        public static RealmValue Null => default;

        public RealmValueType Type { get; }

        internal ObjectRow Row => value as ObjectRow ?? ((value as IRealmObjectBase)?.Accessor as ManagedAccessor)?.Row;

        internal object Raw => value;

        public static RealmValue Object(IRealmObjectBase value) => value == null ? Null : new RealmValue(RealmValueType.Object, value);

        internal static RealmValue Link(ObjectRow row) => new RealmValue(RealmValueType.Object, row);

        internal RealmValue In(Realm owner) => value is ObjectRow ? new RealmValue(Type, value, owner) : this;

        /// <summary>
        /// Float, decimal and Guid values throw here, though Realm .NET keeps each of them.
        /// </summary>
        internal static RealmValue From(object value) => value switch
        {
            null => Null,
            RealmValue rv => rv,
            string s => s,
            int i => i,
            long l => new RealmValue(RealmValueType.Int, l),
            bool b => b,
            double d => new RealmValue(RealmValueType.Double, d),
            DateTimeOffset d => d,
            ObjectId o => o,
            byte[] data => data,
            IRealmObjectBase o => Object(o),
            _ => throw new NotSupportedException($"A realm does not keep values of type {value.GetType()}."),
        };

        public T AsRealmObject<T>() where T : IRealmObjectBase => value switch
        {
            ObjectRow row => (T)realm.Materialize(row, typeof(T)),
            T obj => obj,
            _ => throw new InvalidCastException($"Can't convert a {Type} value to {typeof(T).Name}."),
        };

        internal T As<T>() => (T)As(typeof(T));

        internal object As(Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (Type == RealmValueType.Null)
            {
                return target.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            }

            if (value is ObjectRow row)
            {
                return realm.Materialize(row, type);
            }

            return value is long l && target != typeof(long) ? Convert.ChangeType(l, target) : value;
        }

        public string AsNullableString() => As<string>();

        public DateTimeOffset? AsNullableDate() => As<DateTimeOffset?>();

        public int? AsNullableInt32() => As<int?>();

        public static implicit operator RealmValue(string value) => value == null ? Null : new RealmValue(RealmValueType.String, value);

        public static implicit operator RealmValue(int value) => new RealmValue(RealmValueType.Int, (long)value);

        public static implicit operator RealmValue(int? value) => value == null ? Null : value.Value;

        public static implicit operator RealmValue(bool value) => new RealmValue(RealmValueType.Bool, value);

        public static implicit operator RealmValue(bool? value) => value == null ? Null : value.Value;

        public static implicit operator RealmValue(DateTimeOffset value) => new RealmValue(RealmValueType.Date, value);

        public static implicit operator RealmValue(DateTimeOffset? value) => value == null ? Null : value.Value;

        public static implicit operator RealmValue(ObjectId value) => new RealmValue(RealmValueType.ObjectId, value);

        public static implicit operator RealmValue(byte[] value) => value == null ? Null : new RealmValue(RealmValueType.Data, value);

        public static explicit operator string(RealmValue value) => value.As<string>();

        public static explicit operator int(RealmValue value) => value.As<int>();

        public static explicit operator int?(RealmValue value) => value.As<int?>();

        public static explicit operator bool(RealmValue value) => value.As<bool>();

        public static explicit operator bool?(RealmValue value) => value.As<bool?>();

        public static explicit operator DateTimeOffset(RealmValue value) => value.As<DateTimeOffset>();

        public static explicit operator DateTimeOffset?(RealmValue value) => value.As<DateTimeOffset?>();

        public static explicit operator ObjectId(RealmValue value) => value.As<ObjectId>();

        public static explicit operator byte[](RealmValue value) => value.As<byte[]>();

        public bool Equals(RealmValue other)
        {
            if (Type != other.Type)
            {
                return false;
            }

            return Type switch
            {
                RealmValueType.Null => true,
                RealmValueType.Object => Row != null ? Row == other.Row : ReferenceEquals(value, other.value),
                RealmValueType.Data => ((byte[])value).SequenceEqual((byte[])other.value),
                _ => value.Equals(other.value),
            };
        }

        public override bool Equals(object obj) => obj is RealmValue other && Equals(other);

        public override int GetHashCode() => Type switch
        {
            RealmValueType.Null => 0,
            RealmValueType.Object => Row?.GetHashCode() ?? 0,
            RealmValueType.Data => ((byte[])value).Length,
            _ => value.GetHashCode(),
        };

        public override string ToString() => value?.ToString() ?? "<null>";
    }

    /// <summary>An argument of a string query (CollectionExtensions.Filter), put in as $0, $1...</summary>
    public readonly struct QueryArgument
    {
        private QueryArgument(RealmValue value) => Value = value;

        internal RealmValue Value { get; }

        public static implicit operator QueryArgument(RealmValue value) => new QueryArgument(value);

        /// <summary>
        /// Only RealmValue, int and string convert to an argument in this stub; Realm .NET also
        /// takes long, bool, double, dates, ObjectId and other kinds.
        /// </summary>
        public static implicit operator QueryArgument(int value) => new QueryArgument(value);

        public static implicit operator QueryArgument(string value) => new QueryArgument(value);
    }
}

namespace Realms.Weaving
{
    public interface IRealmObjectHelper
    {
        void CopyToRealm(IRealmObjectBase instance, bool update, bool skipDefaults);

        ManagedAccessor CreateAccessor();

        IRealmObjectBase CreateInstance();

        bool TryGetPrimaryKeyValue(IRealmObjectBase instance, out RealmValue value);
    }
}
