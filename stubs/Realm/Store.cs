// Stand-in for the storage under Realm .NET (its native core): the rows of one realm file, kept in memory while
// the file is open and written to it as BSON at each commit. Rows are kept by schema name and hold their values by
// stored name; an embedded object is a row owned by its parent, a link holds the linked row. A write records each
// row's state before its first change, so a rollback puts those states back, and a commit reports the changed
// rows to the collection notifiers and the objects' property watchers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms.Schema;
using Realms.Exceptions;

namespace Realms.Native
{
    internal sealed class ObjectRow
    {
        public ObjectRow(long id, string schemaName, ObjectRow owner)
        {
            Id = id;
            SchemaName = schemaName;
            Owner = owner;
        }

        public long Id { get; }

        public string SchemaName { get; }

        /// <summary>The row holding this embedded object; null for a top-level object.</summary>
        public ObjectRow Owner { get; }

        public ObjectRow Top => Owner?.Top ?? this;

        public RealmValue Key { get; set; }

        public bool IsRemoved { get; set; }

        public Dictionary<string, RealmValue> Values { get; private set; } = new Dictionary<string, RealmValue>();

        public Dictionary<string, List<RealmValue>> Lists { get; private set; } = new Dictionary<string, List<RealmValue>>();

        public IEnumerable<RealmValue> AllValues => Values.Values.Concat(Lists.Values.SelectMany(list => list));

        public IEnumerable<ObjectRow> Embedded => AllValues.Select(v => v.Row).Where(row => row?.Owner == this);

        public (Dictionary<string, RealmValue>, Dictionary<string, List<RealmValue>>, bool) State =>
            (new Dictionary<string, RealmValue>(Values), Lists.ToDictionary(list => list.Key, list => list.Value.ToList()), IsRemoved);

        public void Restore((Dictionary<string, RealmValue> Values, Dictionary<string, List<RealmValue>> Lists, bool IsRemoved) state) =>
            (Values, Lists, IsRemoved) = state;
    }

    /// <summary>Runs callbacks where the subscriber subscribed: on its synchronization context, or in order on the pool.</summary>
    internal sealed class Dispatcher
    {
        private readonly SynchronizationContext context;
        private Task queue = Task.CompletedTask;

        private Dispatcher(SynchronizationContext context) => this.context = context;

        /// <summary>
        /// When the subscribing thread has no synchronization context, this stub still delivers
        /// callbacks, in order on the thread pool; Realm delivers notifications only through a
        /// synchronization context.
        /// </summary>
        public static Dispatcher Current() => new Dispatcher(SynchronizationContext.Current);

        public void Post(Action action)
        {
            if (context != null)
            {
                context.Post(_ => action(), null);
                return;
            }

            lock (this)
            {
                queue = queue.ContinueWith(_ => action(), TaskScheduler.Default);
            }
        }
    }

    internal sealed class RealmFile
    {
        private static readonly Dictionary<string, RealmFile> OpenFiles = new Dictionary<string, RealmFile>();

        private readonly string path;
        private readonly Dictionary<string, List<ObjectRow>> tables = new Dictionary<string, List<ObjectRow>>();
        private readonly Dictionary<string, Dictionary<RealmValue, ObjectRow>> keys = new Dictionary<string, Dictionary<RealmValue, ObjectRow>>();
        /// <summary>
        /// The write lock and the shared store exist only in this process. Two processes writing
        /// one path are not kept apart, and each writes its whole in-memory store over the file at
        /// commit. Realm serializes writes across processes through a lock on the file.
        /// </summary>
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
        private readonly List<Notifier> notifiers = new List<Notifier>();
        private readonly Dictionary<ManagedAccessor, Dispatcher> watchers = new Dictionary<ManagedAccessor, Dispatcher>();
        private int handles;
        private long nextId = 1;
        private Write write;

        private RealmFile(string path) => this.path = path;

        public static RealmFile Open(string path)
        {
            lock (OpenFiles)
            {
                if (!OpenFiles.TryGetValue(path, out var file))
                {
                    file = new RealmFile(path);
                    file.Load();
                    OpenFiles[path] = file;
                }

                file.handles++;
                return file;
            }
        }

        /// <summary>When the last realm on the file closes, the store is let go; the next open reads the file again.</summary>
        public void Close()
        {
            lock (OpenFiles)
            {
                if (--handles == 0)
                {
                    OpenFiles.Remove(path);
                }
            }
        }

        /// <summary>
        /// Only the single file at the path is deleted, and a missing file is no error. Realm's
        /// DeleteRealm also removes the auxiliary files it keeps beside the realm, such as its lock
        /// and management files.
        /// </summary>
        public static void Delete(string path)
        {
            lock (OpenFiles)
            {
                if (OpenFiles.ContainsKey(path))
                {
                    throw new RealmException($"The realm at {path} is open; it can't be deleted.");
                }

                File.Delete(path);
            }
        }

        public IReadOnlyList<ObjectRow> Rows(string schemaName)
        {
            lock (this)
            {
                return tables.TryGetValue(schemaName, out var rows) ? rows.ToList() : new List<ObjectRow>();
            }
        }

        public ObjectRow Find(string schemaName, RealmValue key)
        {
            lock (this)
            {
                return keys.TryGetValue(schemaName, out var index) && index.TryGetValue(key, out var row) ? row : null;
            }
        }

        public int CountLinksTo(ObjectRow target)
        {
            lock (this)
            {
                return AllRows().Sum(row => row.AllValues.Count(v => v.Row == target && target.Owner != row));
            }
        }

        public void BeginWrite()
        {
            if (write?.Thread == Thread.CurrentThread)
            {
                throw new RealmException("The realm is already in a write transaction.");
            }

            writeLock.Wait();
            write = new Write();
        }

        /// <summary>Writes the file; <paramref name="committed"/> (the sync upload) sees the changed top-level rows before the next write may start.</summary>
        public void Commit(Action<List<ObjectRow>> committed = null)
        {
            Write done;
            lock (this)
            {
                done = write;
                write = null;
                Save();
            }

            try
            {
                // The sync upload runs inside the commit, before the write lock is released, so
                // the next write waits for it; Realm commits locally and uploads changes in the
                // background.
                committed?.Invoke(done.Before.Keys.Concat(done.Created).Select(row => row.Top).Distinct().ToList());
            }
            finally
            {
                writeLock.Release();
            }

            Notify(done);
        }

        /// <summary>True when the file did not exist when it was opened, until the sync layer has set it up.</summary>
        public bool IsNew { get; set; }

        /// <summary>The sync layer's own state (subscriptions, the server synced with), kept in the file.</summary>
        public BsonDocument SyncState { get; private set; } = new BsonDocument();

        public bool IsOpen
        {
            get
            {
                lock (OpenFiles)
                {
                    return OpenFiles.TryGetValue(path, out var file) && file == this;
                }
            }
        }

        public void Rollback()
        {
            lock (this)
            {
                foreach (var (row, state) in write.Before)
                {
                    row.Restore(state);
                }

                foreach (var row in write.Created)
                {
                    row.IsRemoved = true;
                }

                foreach (var (name, rows) in write.Tables)
                {
                    tables[name] = rows;
                    keys[name] = rows.Where(row => row.Key.Type != RealmValueType.Null).ToDictionary(row => row.Key);
                }

                write = null;
            }

            writeLock.Release();
        }

        public ObjectRow Insert(ModelType model, RealmValue key, ObjectRow owner)
        {
            var schema = model.Schema;
            lock (this)
            {
                RequireWrite();
                var row = new ObjectRow(nextId++, schema.Name, owner) { Key = key };
                write.Created.Add(row);
                if (schema.PrimaryKey is Property primaryKey)
                {
                    row.Values[primaryKey.Name] = key;
                }

                if (owner == null)
                {
                    Table(schema.Name).Add(row);
                    if (key.Type != RealmValueType.Null)
                    {
                        keys[schema.Name][key] = row;
                    }
                }

                return row;
            }
        }

        public void SetValue(Realm realm, ObjectRow row, string name, RealmValue value)
        {
            value = Adopt(realm, row, value, update: false);
            lock (this)
            {
                Touch(row);
                if (row.Values.TryGetValue(name, out var old) && old.Row?.Owner == row && old.Row != value.Row)
                {
                    RemoveRow(old.Row);
                }

                row.Values[name] = value.Type == RealmValueType.Date ? ((DateTimeOffset)value).ToUniversalTime() : value;
            }
        }

        public void ListInsert(Realm realm, ObjectRow row, string name, int index, RealmValue value, bool update)
        {
            value = Adopt(realm, row, value, update);
            lock (this)
            {
                Touch(row);
                if (!row.Lists.TryGetValue(name, out var list))
                {
                    row.Lists[name] = list = new List<RealmValue>();
                }

                list.Insert(index, value);
            }
        }

        public void ListSet(Realm realm, ObjectRow row, string name, int index, RealmValue value)
        {
            ListRemoveAt(row, name, index);
            ListInsert(realm, row, name, index, value, update: false);
        }

        public void ListRemoveAt(ObjectRow row, string name, int index)
        {
            lock (this)
            {
                Touch(row);
                var list = row.Lists[name];
                var removed = list[index];
                list.RemoveAt(index);
                if (removed.Row?.Owner == row)
                {
                    RemoveRow(removed.Row);
                }
            }
        }

        public void ListClear(ObjectRow row, string name)
        {
            while (row.Lists.TryGetValue(name, out var list) && list.Count > 0)
            {
                ListRemoveAt(row, name, list.Count - 1);
            }
        }

        public void Remove(ObjectRow row)
        {
            lock (this)
            {
                RequireWrite();
                if (row.Owner != null)
                {
                    Touch(row.Owner);
                    foreach (var name in row.Owner.Values.Where(v => v.Value.Row == row).Select(v => v.Key).ToList())
                    {
                        row.Owner.Values[name] = RealmValue.Null;
                    }

                    foreach (var list in row.Owner.Lists.Values)
                    {
                        list.RemoveAll(v => v.Row == row);
                    }
                }

                RemoveRow(row);
            }
        }

        public void WatchObject(ManagedAccessor accessor, Dispatcher dispatcher)
        {
            lock (this)
            {
                watchers[accessor] = dispatcher;
            }
        }

        public void UnwatchObject(ManagedAccessor accessor)
        {
            lock (this)
            {
                watchers.Remove(accessor);
            }
        }

        /// <summary>
        /// Calls back with a null change set first, then, where it is delivered, with a ChangeSet for the commits
        /// since the last delivery that changed the results (rows in or out, or a change to a row in them or to its
        /// embedded objects).
        /// </summary>
        public IDisposable Subscribe(Func<List<ObjectRow>> evaluate, Action<ChangeSet> callback)
        {
            var notifier = new Notifier(this, evaluate, callback);
            lock (this)
            {
                notifiers.Add(notifier);
            }

            notifier.Dispatcher.Post(notifier.Deliver);
            return notifier;
        }

        private void RequireWrite()
        {
            if (write == null)
            {
                throw new RealmException("Cannot modify managed objects outside of a write transaction.");
            }
        }

        private List<ObjectRow> Table(string name)
        {
            if (!tables.TryGetValue(name, out var rows))
            {
                tables[name] = rows = new List<ObjectRow>();
                keys[name] = new Dictionary<RealmValue, ObjectRow>();
            }

            if (write != null && !write.Tables.ContainsKey(name))
            {
                write.Tables[name] = rows.ToList();
            }

            return rows;
        }

        private void Touch(ObjectRow row)
        {
            RequireWrite();
            if (row.IsRemoved)
            {
                throw new RealmException("The object was removed from the realm.");
            }

            write.Before.TryAdd(row, row.State);
        }

        /// <summary>Turns an object value into a link to its row: an unmanaged object is added, or embedded under the owner.</summary>
        private RealmValue Adopt(Realm realm, ObjectRow owner, RealmValue value, bool update)
        {
            if (!(value.Raw is IRealmObjectBase obj))
            {
                return value;
            }

            if (obj.IsManaged)
            {
                var row = ((ManagedAccessor)obj.Accessor).Row;
                if (row.Owner != null && row.Owner != owner)
                {
                    throw new RealmException("An embedded object can't be moved to another parent.");
                }

                return RealmValue.Link(row);
            }

            var model = ModelType.Of(obj.GetType());
            if (model.IsEmbedded)
            {
                realm.Manage(obj, model, Insert(model, RealmValue.Null, owner), update);
            }
            else
            {
                realm.Add((IRealmObject)obj, update);
            }

            return RealmValue.Link(((ManagedAccessor)obj.Accessor).Row);
        }

        private void RemoveRow(ObjectRow row)
        {
            var removed = new List<ObjectRow>();
            void Mark(ObjectRow r)
            {
                foreach (var child in r.Embedded.ToList())
                {
                    Mark(child);
                }

                Touch(r);
                r.IsRemoved = true;
                removed.Add(r);
            }

            Mark(row);
            if (row.Owner == null)
            {
                Table(row.SchemaName).Remove(row);
                keys[row.SchemaName].Remove(row.Key);
            }

            foreach (var holder in AllRows().Where(r => r.AllValues.Any(v => v.Row?.IsRemoved == true)).ToList())
            {
                Touch(holder);
                foreach (var name in holder.Values.Where(v => v.Value.Row?.IsRemoved == true).Select(v => v.Key).ToList())
                {
                    holder.Values[name] = RealmValue.Null;
                }

                foreach (var list in holder.Lists.Values)
                {
                    list.RemoveAll(v => v.Row?.IsRemoved == true);
                }
            }
        }

        private IEnumerable<ObjectRow> AllRows()
        {
            IEnumerable<ObjectRow> WithEmbedded(ObjectRow row) => new[] { row }.Concat(row.Embedded.SelectMany(WithEmbedded));
            return tables.Values.SelectMany(rows => rows).SelectMany(WithEmbedded);
        }

        private void Notify(Write done)
        {
            var changed = done.Before.Keys.Concat(done.Created).Select(row => row.Top).ToHashSet();
            List<Notifier> toCheck;
            List<KeyValuePair<ManagedAccessor, Dispatcher>> toTell;
            lock (this)
            {
                toCheck = notifiers.ToList();
                toTell = watchers.Where(w => done.Before.ContainsKey(w.Key.Row)).ToList();
            }

            foreach (var notifier in toCheck)
            {
                notifier.Check(changed);
            }

            foreach (var (accessor, dispatcher) in toTell)
            {
                var (values, lists, _) = done.Before[accessor.Row];
                var row = accessor.Row;
                var names = accessor.ObjectSchema.Where(p => p.Kind == PropertyKind.List
                        ? !(lists.GetValueOrDefault(p.Name) ?? new List<RealmValue>()).SequenceEqual(row.Lists.GetValueOrDefault(p.Name) ?? new List<RealmValue>())
                        : !values.GetValueOrDefault(p.Name).Equals(row.Values.GetValueOrDefault(p.Name)))
                    .Select(p => p.ManagedName).ToList();
                dispatcher.Post(() => names.ForEach(accessor.RaisePropertyChanged));
            }
        }

        private void Load()
        {
            if (!File.Exists(path))
            {
                IsNew = true;
                return;
            }

            // The file is a BSON document in this stub's own layout (next id, sync state, tables
            // of rows), not Realm's file format. A file written by the library can't be read here,
            // nor one written here by the library.
            var document = BsonSerializer.Deserialize<BsonDocument>(File.ReadAllBytes(path));
            nextId = document["next"].AsInt64;
            SyncState = document.GetValue("sync", new BsonDocument()).AsBsonDocument;
            var rows = new Dictionary<long, ObjectRow>();
            var pending = new List<(ObjectRow, BsonDocument)>();
            foreach (var table in document["tables"].AsBsonDocument)
            {
                var list = tables[table.Name] = new List<ObjectRow>();
                keys[table.Name] = new Dictionary<RealmValue, ObjectRow>();
                foreach (var item in table.Value.AsBsonArray.Select(v => v.AsBsonDocument))
                {
                    var row = new ObjectRow(item["id"].AsInt64, table.Name, null) { Key = ToValue(item["key"], null, null) };
                    list.Add(row);
                    rows[row.Id] = row;
                    pending.Add((row, item));
                    if (row.Key.Type != RealmValueType.Null)
                    {
                        keys[table.Name][row.Key] = row;
                    }
                }
            }

            foreach (var (row, item) in pending)
            {
                ReadRow(row, item, rows);
            }
        }

        private void ReadRow(ObjectRow row, BsonDocument item, Dictionary<long, ObjectRow> rows)
        {
            foreach (var value in item["values"].AsBsonDocument)
            {
                row.Values[value.Name] = ToValue(value.Value, row, rows);
            }

            foreach (var list in item["lists"].AsBsonDocument)
            {
                row.Lists[list.Name] = list.Value.AsBsonArray.Select(v => ToValue(v, row, rows)).ToList();
            }
        }

        private RealmValue ToValue(BsonValue value, ObjectRow owner, Dictionary<long, ObjectRow> rows)
        {
            if (value is BsonDocument document)
            {
                var tag = document.GetElement(0);
                switch (tag.Name)
                {
                    case "date":
                        return new DateTimeOffset(tag.Value.AsInt64, TimeSpan.Zero);
                    case "link":
                        return RealmValue.Link(rows[tag.Value.AsInt64]);
                    default:
                        var embedded = new ObjectRow(tag.Value["id"].AsInt64, tag.Name, owner);
                        ReadRow(embedded, tag.Value.AsBsonDocument, rows);
                        return RealmValue.Link(embedded);
                }
            }

            return ToValue(value);
        }

        internal static RealmValue ToValue(BsonValue value) => value.BsonType switch
        {
            BsonType.Null => RealmValue.Null,
            BsonType.String => value.AsString,
            BsonType.Int32 => value.AsInt32,
            BsonType.Int64 => RealmValue.From(value.AsInt64),
            BsonType.Boolean => value.AsBoolean,
            BsonType.Double => RealmValue.From(value.AsDouble),
            BsonType.ObjectId => value.AsObjectId,
            BsonType.Binary => value.AsByteArray,
            _ => throw new NotSupportedException($"A {value.BsonType} value is not kept in a realm."),
        };

        /// <summary>
        /// Only these value types have a stored form in this stub; Realm also stores values such as
        /// float, decimal and Guid, which have no form here.
        /// </summary>
        internal static BsonValue ToBson(RealmValue value) => value.Type switch
        {
            RealmValueType.Null => BsonNull.Value,
            RealmValueType.String => (string)value,
            RealmValueType.Int => (long)value.Raw,
            RealmValueType.Bool => (bool)value,
            RealmValueType.Double => (double)value.Raw,
            RealmValueType.ObjectId => (ObjectId)value,
            RealmValueType.Data => (byte[])value,
            RealmValueType.Date => new BsonDocument("date", ((DateTimeOffset)value).UtcTicks),
            _ => throw new NotSupportedException($"A {value.Type} value has no BSON form here."),
        };

        private void Save()
        {
            BsonValue Stored(RealmValue value) => value.Row switch
            {
                null => ToBson(value),
                ObjectRow row when row.Owner == null => new BsonDocument("link", row.Id),
                ObjectRow row => new BsonDocument(row.SchemaName, WriteRow(row)),
            };

            BsonDocument WriteRow(ObjectRow row) => new BsonDocument
            {
                { "id", row.Id },
                { "key", ToBson(row.Key) },
                { "values", new BsonDocument(row.Values.Select(v => new BsonElement(v.Key, Stored(v.Value)))) },
                { "lists", new BsonDocument(row.Lists.Select(l => new BsonElement(l.Key, new BsonArray(l.Value.Select(Stored))))) },
            };

            var document = new BsonDocument
            {
                { "next", nextId },
                { "sync", SyncState },
                { "tables", new BsonDocument(tables.Select(t => new BsonElement(t.Key, new BsonArray(t.Value.Select(WriteRow))))) },
            };
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path + ".new", document.ToBson());
            File.Move(path + ".new", path, overwrite: true);
        }

        private sealed class Write
        {
            public Thread Thread { get; } = Thread.CurrentThread;

            public Dictionary<ObjectRow, (Dictionary<string, RealmValue>, Dictionary<string, List<RealmValue>>, bool)> Before { get; } = new Dictionary<ObjectRow, (Dictionary<string, RealmValue>, Dictionary<string, List<RealmValue>>, bool)>();

            public List<ObjectRow> Created { get; } = new List<ObjectRow>();

            public Dictionary<string, List<ObjectRow>> Tables { get; } = new Dictionary<string, List<ObjectRow>>();
        }

        private sealed class Notifier : IDisposable
        {
            private readonly RealmFile file;
            private readonly Func<List<ObjectRow>> evaluate;
            private readonly Action<ChangeSet> callback;
            private List<ObjectRow> last;
            private HashSet<ObjectRow> pending;
            private bool disposed;

            public Notifier(RealmFile file, Func<List<ObjectRow>> evaluate, Action<ChangeSet> callback)
            {
                this.file = file;
                this.evaluate = evaluate;
                this.callback = callback;
            }

            public Dispatcher Dispatcher { get; } = Dispatcher.Current();

            /// <summary>Keeps the rows a commit changed; one delivery is posted for all the commits before it runs.</summary>
            public void Check(HashSet<ObjectRow> changed)
            {
                lock (this)
                {
                    if (pending != null)
                    {
                        pending.UnionWith(changed);
                        return;
                    }

                    pending = new HashSet<ObjectRow>(changed);
                }

                Dispatcher.Post(Deliver);
            }

            /// <summary>
            /// Hands the subscriber the changes from the results it was last handed to the results now, with the rows
            /// changed since; the first delivery has a null change set.
            /// </summary>
            public void Deliver()
            {
                HashSet<ObjectRow> changed;
                lock (this)
                {
                    changed = pending ?? new HashSet<ObjectRow>();
                    pending = null;
                }

                if (disposed)
                {
                    return;
                }

                var before = last;
                var now = last = evaluate();
                if (before == null)
                {
                    callback(null);
                    return;
                }

                var beforeSet = before.ToHashSet();
                var nowSet = now.ToHashSet();
                int[] Indices(List<ObjectRow> rows, Func<ObjectRow, bool> test) => rows.Select((row, i) => test(row) ? i : -1).Where(i => i >= 0).ToArray();
                var changes = new ChangeSet(
                    inserted: Indices(now, row => !beforeSet.Contains(row)),
                    modified: Indices(before, row => nowSet.Contains(row) && changed.Contains(row)),
                    newModified: Indices(now, row => beforeSet.Contains(row) && changed.Contains(row)),
                    deleted: Indices(before, row => !nowSet.Contains(row)));
                if (changes.InsertedIndices.Length + changes.ModifiedIndices.Length + changes.DeletedIndices.Length > 0)
                {
                    callback(changes);
                }
            }

            public void Dispose()
            {
                disposed = true;
                lock (file)
                {
                    file.notifiers.Remove(this);
                }
            }
        }
    }
}
