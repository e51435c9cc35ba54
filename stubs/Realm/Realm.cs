// Stand-in for Realm .NET's object store (Realms.Realm and its configuration, write transactions, exceptions,
// logger). A realm keeps its objects in the file its configuration names (Realms.Native.RealmFile), written at
// each commit, so a later GetInstance on the same path, in this process or another, finds them. Instances on one
// path share one store; a write that is disposed without Commit rolls back. A realm of a FlexibleSyncConfiguration
// is synced with the stand-in server (Sync.cs): its subscriptions and session, its commits sent at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Realms.Exceptions;
using Realms.Native;
using Realms.Schema;
using Realms.Sync;

namespace Realms
{
    public abstract class RealmConfigurationBase
    {
        /// <summary>A relative path is taken in the app's files folder (LocalApplicationData/PriroNia), as on the device.</summary>
        protected RealmConfigurationBase(string path)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriroNia");
            DatabasePath = Path.GetFullPath(Path.Combine(folder, path ?? "default.realm"));
        }

        public string DatabasePath { get; }

        /// <summary>The model types the realm holds; null means the default types (RealmSchema.AddDefaultTypes).</summary>
        public RealmSchema Schema { get; set; }
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public RealmConfiguration(string optionalPath = null)
            : base(optionalPath)
        {
        }
    }

    public class Realm : IDisposable
    {
        private readonly Dictionary<ObjectRow, IRealmObjectBase> objects = new Dictionary<ObjectRow, IRealmObjectBase>();

        /// <summary>
        /// A realm of a FlexibleSyncConfiguration gets its subscriptions and the file's sync session; a new file
        /// gets its initial subscriptions first. The sync layer's own instances (<paramref name="bySync"/>) get neither.
        /// </summary>
        private Realm(RealmConfigurationBase config, bool bySync = false)
        {
            Config = config;
            foreach (var type in (config.Schema ?? RealmSchema.Default).Types)
            {
                ModelType.Of(type);
            }

            File = RealmFile.Open(config.DatabasePath);
            if (config is FlexibleSyncConfiguration syncConfig && !bySync)
            {
                Subscriptions = new SubscriptionSet(this);
                SyncSession = Session.Open(this, syncConfig);
                if (File.IsNew)
                {
                    File.IsNew = false;
                    Subscriptions.Update(() => syncConfig.PopulateInitialSubscriptions?.Invoke(this));
                }
            }
        }

        /// <summary>The sync session of the realm's file; null for a realm that is not synced.</summary>
        public Session SyncSession { get; }

        /// <summary>The flexible sync subscriptions kept in the realm's file; null for a realm that is not synced.</summary>
        public SubscriptionSet Subscriptions { get; }

        internal static Realm OpenBySync(RealmConfigurationBase config) => new Realm(config, bySync: true);

        public RealmConfigurationBase Config { get; }

        private bool closed;

        internal RealmFile File { get; }

        public static Realm GetInstance(RealmConfigurationBase config) => new Realm(config);

        /// <summary>A synced realm is handed out once its subscriptions' data has been downloaded.</summary>
        public static async Task<Realm> GetInstanceAsync(RealmConfigurationBase config, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var realm = GetInstance(config);
            if (realm.Subscriptions != null)
            {
                try
                {
                    await realm.Subscriptions.WaitForSynchronizationAsync(cancellationToken);
                }
                catch
                {
                    realm.Dispose();
                    throw;
                }
            }

            return realm;
        }

        /// <summary>Deletes the realm's file; the realm must not be open.</summary>
        public static void DeleteRealm(RealmConfigurationBase configuration) => RealmFile.Delete(configuration.DatabasePath);

        public IQueryable<T> All<T>() where T : IRealmObject
        {
            ModelType.Of(typeof(T));
            return new RealmResults<T>(this);
        }

        public T Find<T>(RealmValue primaryKey) where T : IRealmObject
        {
            var row = File.Find(ModelType.Of(typeof(T)).Name, primaryKey);
            return row == null ? default : (T)Materialize(row, typeof(T));
        }

        /// <summary>
        /// Makes the object managed: its values, its embedded objects and the objects it links to go into this
        /// realm. With update, an object whose primary key is already stored is overwritten, otherwise that throws.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : IRealmObject
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            if (obj.IsManaged)
            {
                return obj.Realm?.File == File && obj.IsValid ? obj : throw new RealmException("The object is managed by another realm or was removed.");
            }

            var model = ModelType.Of(obj.GetType());
            ObjectRow row = null;
            if (model.Helper.TryGetPrimaryKeyValue(obj, out var key))
            {
                row = File.Find(model.Name, key);
                if (row != null && !update)
                {
                    throw new RealmException($"A {model.Name} with the primary key {key} is already stored.");
                }
            }

            Manage(obj, model, row ?? File.Insert(model, key, owner: null), update);
            return obj;
        }

        /// <summary>Removes a stored object, with its embedded objects; links to it become null. An embedded object leaves its parent.</summary>
        public void Remove(IRealmObjectBase obj)
        {
            if (!(obj?.Accessor is ManagedAccessor accessor) || accessor.Realm.File != File)
            {
                throw new ArgumentException("The object is not managed by this realm.", nameof(obj));
            }

            File.Remove(accessor.Row);
        }

        public Transaction BeginWrite()
        {
            File.BeginWrite();
            return new Transaction(File, this);
        }

        public void Dispose()
        {
            if (!closed)
            {
                closed = true;
                SyncSession?.Release();
                File.Close();
            }
        }

        internal void Manage(IRealmObjectBase obj, ModelType model, ObjectRow row, bool update)
        {
            var accessor = model.Helper.CreateAccessor();
            accessor.Bind(this, row, model);
            lock (objects)
            {
                objects.TryAdd(row, obj);
            }

            obj.SetManagedAccessor(accessor, model.Helper, update, false);
        }

        /// <summary>The object over a stored row: one per row in this realm, made on first use.</summary>
        internal IRealmObjectBase Materialize(ObjectRow row, Type type = null)
        {
            lock (objects)
            {
                if (objects.TryGetValue(row, out var obj))
                {
                    return obj;
                }

                var model = type != null && type.IsClass && !type.IsAbstract ? ModelType.Of(type) : ModelType.Named(row.SchemaName);
                obj = model.Helper.CreateInstance();
                var accessor = model.Helper.CreateAccessor();
                accessor.Bind(this, row, model);
                objects[row] = obj;
                obj.SetManagedAccessor(accessor, null, false, false);
                return obj;
            }
        }

        internal List<T> Objects<T>() => File.Rows(ModelType.Of(typeof(T)).Name).Select(row => (T)Materialize(row, typeof(T))).ToList();
    }

    public sealed class Transaction : IDisposable
    {
        private readonly Realm realm;
        private RealmFile file;

        internal Transaction(RealmFile file, Realm realm)
        {
            this.file = file;
            this.realm = realm;
        }

        /// <summary>On a synced realm, the changed objects go to the server as the write ends.</summary>
        public void Commit() => End().Commit(rows => realm.SyncSession?.Upload(realm, rows));

        public void Rollback() => End().Rollback();

        /// <summary>A write that ends without Commit leaves nothing written.</summary>
        public void Dispose()
        {
            if (file != null)
            {
                Rollback();
            }
        }

        private RealmFile End()
        {
            var ending = file ?? throw new InvalidOperationException("The transaction has already ended.");
            file = null;
            return ending;
        }
    }
}

namespace Realms.Exceptions
{
    public class RealmException : Exception
    {
        public RealmException(string message)
            : base(message)
        {
        }
    }
}

namespace Realms.Logging
{
    public enum LogLevel
    {
        Info,
        Off,
    }

    /// <summary>The stand-in writes no log; the level is only kept.</summary>
    public static class Logger
    {
        public static LogLevel LogLevel { get; set; } = LogLevel.Info;
    }
}
