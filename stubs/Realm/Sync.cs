// Stand-in for Realm .NET's sync layer (Realms.Sync): the App with its users and sign-in, flexible sync
// configurations, sessions, subscriptions, function calls and the sync exceptions, over a stand-in server.
// The Atlas App Services server can't be had here. The stand-in server is a folder of documents, named by the
// environment variable PRIRONIA_SYNC_SERVER (none set: the server holds nothing and takes nothing): one file per
// collection, <SchemaName>.json, holding a JSON array of the documents as the generated serializers write them
// (MongoDB extended JSON). Syncing brings into the local realm the documents that match its subscriptions'
// queries; each committed change to a synced object is written back to its document, or removes it.
// Users are kept in <app data>/mongodb-realm/<app id>/users.json, so the current user outlives the process.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using Realms.Native;
using Realms.Schema;
using Realms.Sync.ErrorHandling;
using Realms.Sync.Exceptions;

namespace Realms.Sync
{
    public class AppConfiguration
    {
        public AppConfiguration(string appId) => AppId = appId;

        public string AppId { get; }

        /// <summary>Kept only: the stand-in server answers at once.</summary>
        public TimeSpan? DefaultRequestTimeout { get; set; }
    }

    public class Credentials
    {
        private Credentials(AuthProvider provider, string token, bool reuseExisting)
        {
            Provider = provider;
            Token = token;
            ReuseExisting = reuseExisting;
        }

        public enum AuthProvider
        {
            Anonymous,
            JWT,
        }

        internal AuthProvider Provider { get; }

        internal string Token { get; }

        internal bool ReuseExisting { get; }

        public static Credentials JWT(string customToken) => new Credentials(AuthProvider.JWT, customToken, false);

        /// <summary>With <paramref name="reuseExisting"/>, a signed-in anonymous user of the app is signed in again.</summary>
        public static Credentials Anonymous(bool reuseExisting = true) => new Credentials(AuthProvider.Anonymous, null, reuseExisting);
    }

    /// <summary>An app's users, kept in a file beside the app data; each call reads it, so every App over one id agrees.</summary>
    public class App
    {
        private static readonly object FileLock = new object();

        private App(AppConfiguration config)
        {
            Id = config.AppId;
            Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriroNia", "mongodb-realm", Id);
        }

        internal string Id { get; }

        internal string Folder { get; }

        public SyncClient Sync { get; } = new SyncClient();

        public User CurrentUser
        {
            get
            {
                var users = ReadUsers();
                return users.Current == null ? null : new User(this, users.Current, users.Users[users.Current]);
            }
        }

        public static App Create(AppConfiguration config) => new App(config);

        /// <summary>
        /// A JWT is accepted when it is well formed (three base64url parts, a JSON payload with a "sub"); its
        /// subject is the user id. The signature is not checked: the stand-in has no key to check it with.
        /// </summary>
        public Task<User> LogInAsync(Credentials credentials)
        {
            lock (FileLock)
            {
                var users = ReadUsers();
                string id;
                if (credentials.Provider == Credentials.AuthProvider.JWT)
                {
                    id = SubjectOf(credentials.Token) ?? throw new AppException("invalid custom auth token: the JWT is not well formed or has no subject", HttpStatusCode.Unauthorized);
                }
                else
                {
                    id = credentials.ReuseExisting ? users.Users.FirstOrDefault(u => u.Value == Credentials.AuthProvider.Anonymous).Key : null;
                    id ??= ObjectId.GenerateNewId().ToString();
                }

                users.Users[id] = credentials.Provider;
                users.Current = id;
                WriteUsers(users);
                return Task.FromResult(new User(this, id, credentials.Provider));
            }
        }

        internal void LogOut(string id)
        {
            lock (FileLock)
            {
                var users = ReadUsers();
                users.Users.Remove(id);
                if (users.Current == id)
                {
                    users.Current = users.Users.Keys.LastOrDefault();
                }

                WriteUsers(users);
            }
        }

        private static string SubjectOf(string token)
        {
            var parts = token?.Split('.');
            if (parts?.Length != 3)
            {
                return null;
            }

            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + ((4 - (payload.Length % 4)) % 4), '=');
                using var json = JsonDocument.Parse(Convert.FromBase64String(payload));
                return json.RootElement.TryGetProperty("sub", out var sub) && sub.ValueKind == JsonValueKind.String && sub.GetString().Length > 0 ? sub.GetString() : null;
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidOperationException)
            {
                return null;
            }
        }

        private UserFile ReadUsers()
        {
            lock (FileLock)
            {
                var path = Path.Combine(Folder, "users.json");
                return File.Exists(path) ? JsonSerializer.Deserialize<UserFile>(File.ReadAllText(path)) : new UserFile();
            }
        }

        private void WriteUsers(UserFile users)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "users.json"), JsonSerializer.Serialize(users));
        }

        private sealed class UserFile
        {
            public string Current { get; set; }

            /// <summary>The signed-in users, by id, in sign-in order.</summary>
            public Dictionary<string, Credentials.AuthProvider> Users { get; set; } = new Dictionary<string, Credentials.AuthProvider>();
        }
    }

    public class SyncClient
    {
        /// <summary>Every open session that is running reconnects: it sends what waits to be sent and downloads.</summary>
        public void Reconnect() => Session.All().Where(s => s.State == SessionState.Active).ToList().ForEach(s => s.Connect());
    }

    public class User
    {
        private readonly App app;

        internal User(App app, string id, Credentials.AuthProvider provider)
        {
            this.app = app;
            Id = id;
            Provider = provider;
            Functions = new FunctionsClient(this);
        }

        public string Id { get; }

        public Credentials.AuthProvider Provider { get; }

        public FunctionsClient Functions { get; }

        internal string AppId => app.Id;

        internal string Folder => Path.Combine(app.Folder, Id);

        public Task LogOutAsync()
        {
            app.LogOut(Id);
            return Task.CompletedTask;
        }

        public override bool Equals(object obj) => obj is User other && other.Id == Id && other.AppId == AppId;

        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>
    /// The server functions the app calls. The stand-in server runs no code of its own; it knows the one function
    /// the app calls: refreshMarkets (userId) brings the user's markets up to date, that is, the user's open
    /// sessions download what the server holds. Any other name is answered as a server without it answers.
    /// </summary>
    public class FunctionsClient
    {
        private readonly User user;

        internal FunctionsClient(User user) => this.user = user;

        public async Task<BsonValue> CallAsync(string name, params object[] args)
        {
            if (name != "refreshMarkets")
            {
                throw new AppException($"function not found: '{name}'", HttpStatusCode.NotFound);
            }

            await Task.WhenAll(Session.All().Where(s => s.User.Equals(user) && s.State == SessionState.Active).Select(s => s.DownloadAsync(CancellationToken.None)));
            return BsonNull.Value;
        }
    }

    public delegate void InitialSubscriptionsDelegate(Realm realm);

    public delegate void SessionErrorCallback(Session session, SessionException error);

    public class FlexibleSyncConfiguration : RealmConfigurationBase
    {
        /// <summary>A relative path is taken in the user's folder, beside the app's user file.</summary>
        public FlexibleSyncConfiguration(User user, string optionalPath = null)
            : base(Path.Combine(user.Folder, optionalPath ?? "flexible_sync.realm"))
        {
            User = user;
        }

        public User User { get; }

        /// <summary>Run, inside a subscription update, when the realm file is new.</summary>
        public InitialSubscriptionsDelegate PopulateInitialSubscriptions { get; set; }

        public SessionErrorCallback OnSessionError { get; set; }

        /// <summary>Told when the server can no longer sync with the local file (see Session).</summary>
        public ClientResetHandlerBase ClientResetHandler { get; set; }
    }

    public enum SessionState
    {
        Inactive,
        Active,
    }

    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
    }

    /// <summary>
    /// The sync session of one open realm file, shared by every realm on it. It runs from the first open:
    /// each commit's changed objects are sent at once (queued while stopped or with no server), and a download
    /// follows each start and each subscription update. A local change that waits to be sent is not overwritten
    /// by a download. The file remembers the server folder it synced with; a different one later can't sync
    /// with that history, so the client reset handler is told instead.
    /// </summary>
    public class Session : INotifyPropertyChanged
    {
        private static readonly ConditionalWeakTable<RealmFile, Session> Sessions = new ConditionalWeakTable<RealmFile, Session>();

        private readonly RealmFile file;
        private readonly FlexibleSyncConfiguration config;
        private readonly Dispatcher dispatcher = Dispatcher.Current();
        private readonly HashSet<(string Schema, RealmValue Key)> pending = new HashSet<(string, RealmValue)>();
        private Task downloads = Task.CompletedTask;
        private int realms;

        private Session(RealmFile file, FlexibleSyncConfiguration config)
        {
            this.file = file;
            this.config = config;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SessionState State { get; private set; } = SessionState.Inactive;

        public ConnectionState ConnectionState { get; private set; } = ConnectionState.Disconnected;

        internal User User => config.User;

        public void Start()
        {
            if (State != SessionState.Active)
            {
                SetState(SessionState.Active, ConnectionState.Connected);
                Connect();
            }
        }

        public void Stop()
        {
            if (State != SessionState.Inactive)
            {
                SetState(SessionState.Inactive, ConnectionState.Disconnected);
            }
        }

        internal static Session Open(Realm realm, FlexibleSyncConfiguration config)
        {
            Session session;
            lock (Sessions)
            {
                session = Sessions.GetValue(realm.File, f => new Session(f, config));
                session.realms++;
            }

            if (session.realms == 1)
            {
                session.Start();
            }

            return session;
        }

        internal static List<Session> All()
        {
            lock (Sessions)
            {
                return Sessions.Where(s => s.Key.IsOpen && s.Value.realms > 0).Select(s => s.Value).ToList();
            }
        }

        /// <summary>When the file's last realm closes, a download under way is let finish first.</summary>
        internal void Release()
        {
            Task running;
            lock (Sessions)
            {
                running = --realms == 0 ? downloads : Task.CompletedTask;
            }

            running.ContinueWith(_ => { }).Wait();
        }

        internal void Connect()
        {
            Send(Realm.OpenBySync(config), null);
            _ = DownloadAsync(CancellationToken.None).ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>Called at each commit, before the next write may start: sends the changed objects of the synced types.</summary>
        internal void Upload(Realm realm, List<ObjectRow> rows)
        {
            HashSet<string> synced;
            try
            {
                synced = (config.Schema ?? RealmSchema.Default).Types.Select(t => ModelType.Of(t)).Where(m => !m.IsEmbedded).Select(m => m.Name).ToHashSet();
            }
            catch (Exception e)
            {
                ReportError(new SessionException("The changes could not be sent to the server: " + e.Message, e));
                return;
            }

            lock (pending)
            {
                pending.UnionWith(rows.Where(r => synced.Contains(r.SchemaName)).Select(r => (r.SchemaName, r.Key)));
            }

            Send(realm, realm);
        }

        /// <summary>Sends what waits to be sent: each object as its document, or the removal of its document.</summary>
        private void Send(Realm realm, Realm owner)
        {
            try
            {
                List<(string Schema, RealmValue Key)> sending;
                lock (pending)
                {
                    if (State != SessionState.Active || Server.Folder == null || pending.Count == 0)
                    {
                        return;
                    }

                    sending = pending.ToList();
                    pending.Clear();
                }

                foreach (var collection in sending.GroupBy(p => p.Schema))
                {
                    var model = ModelType.Named(collection.Key);
                    var documents = Server.Read(collection.Key);
                    foreach (var (_, key) in collection)
                    {
                        var row = file.Find(model.Name, key);
                        var index = documents.FindIndex(d => Server.KeyOf(model, d).Equals(key));
                        var document = row == null ? null : realm.Materialize(row).ToBsonDocument(model.Type);
                        if (index >= 0 && document != null)
                        {
                            documents[index] = document;
                        }
                        else if (document != null)
                        {
                            documents.Add(document);
                        }
                        else if (index >= 0)
                        {
                            documents.RemoveAt(index);
                        }
                    }

                    Server.Write(collection.Key, documents);
                }
            }
            catch (Exception e) when (!(e is SessionException))
            {
                ReportError(new SessionException("The changes could not be sent to the server: " + e.Message, e));
            }
            finally
            {
                if (owner == null)
                {
                    realm.Dispose();
                }
            }
        }

        /// <summary>Downloads after the downloads before it; a failure is told to OnSessionError and ends the task.</summary>
        internal Task DownloadAsync(CancellationToken cancellationToken)
        {
            lock (Sessions)
            {
                var before = downloads;
                downloads = Task.Run(
                    async () =>
                    {
                        await before.ContinueWith(_ => { });
                        cancellationToken.ThrowIfCancellationRequested();
                        Download();
                    },
                    cancellationToken);
                return downloads;
            }
        }

        private void Download()
        {
            var server = Server.Folder;
            if (State != SessionState.Active || server == null)
            {
                return;
            }

            using var realm = Realm.OpenBySync(config);
            using (var write = realm.BeginWrite())
            {
                var known = file.SyncState.GetValue("server", BsonNull.Value);
                if (!known.IsBsonNull && known.AsString != server)
                {
                    write.Dispose();
                    ResetClient(new ClientResetException($"The server ({server}) does not know this realm's history, which was synced with {known.AsString}."));
                    return;
                }

                file.SyncState["server"] = server;
                try
                {
                    Apply(realm, SubscriptionSet.Read(file).GroupBy(s => s.ObjectType).SelectMany(s => Matching(s.Key, s)).ToList());
                }
                catch (Exception e)
                {
                    var error = new SessionException("The server's documents could not be synced: " + e.Message, e);
                    ReportError(error);
                    throw error;
                }

                write.Commit();
            }
        }

        private static IEnumerable<(ModelType Model, BsonDocument Document)> Matching(string schemaName, IEnumerable<Subscription> subscriptions)
        {
            var model = ModelType.Named(schemaName);
            return Server.Read(schemaName).Where(d => subscriptions.Any(s => s.Matches(d))).Select(d => (model, d));
        }

        /// <summary>
        /// Each document becomes its object through the generated serializer and is added with update. Links
        /// to other objects come in as objects holding only their key, so they are taken off first and set once
        /// every document is in: to the object with that key if the realm has it, else left empty.
        /// </summary>
        private void Apply(Realm realm, List<(ModelType Model, BsonDocument Document)> documents)
        {
            var links = new List<(ObjectRow Row, Property Property, List<RealmValue> Keys)>();
            foreach (var (model, document) in documents)
            {
                var incoming = (IRealmObjectBase)BsonSerializer.Deserialize(document, model.Type);
                model.Helper.TryGetPrimaryKeyValue(incoming, out var key);
                var row = file.Find(model.Name, key);
                lock (pending)
                {
                    if (pending.Contains((model.Name, key)))
                    {
                        continue;
                    }
                }

                if (row != null && realm.Materialize(row).ToBsonDocument(model.Type).Equals(incoming.ToBsonDocument(model.Type)))
                {
                    continue;
                }

                var accessor = (UnmanagedAccessor)incoming.Accessor;
                var taken = new List<(Property Property, List<RealmValue> Keys)>();
                foreach (var property in model.Schema.Where(p => p.Type == RealmValueType.Object && !ModelType.Named(p.ObjectType).IsEmbedded))
                {
                    var target = ModelType.Named(property.ObjectType);
                    if (property.Kind == PropertyKind.List)
                    {
                        var list = (System.Collections.IList)typeof(UnmanagedAccessor).GetMethod(nameof(UnmanagedAccessor.GetListValue)).MakeGenericMethod(target.Type).Invoke(accessor, new object[] { property.Name });
                        taken.Add((property, list.Cast<IRealmObjectBase>().Select(o => KeyOf(target, o)).ToList()));
                        list.Clear();
                    }
                    else
                    {
                        var linked = accessor.GetValue(property.Name);
                        taken.Add((property, linked.Type == RealmValueType.Null ? new List<RealmValue>() : new List<RealmValue> { KeyOf(target, linked.AsRealmObject<IRealmObjectBase>()) }));
                        accessor.SetValue(property.Name, RealmValue.Null);
                    }
                }

                realm.Add((IRealmObject)incoming, update: true);
                links.AddRange(taken.Select(t => (((ManagedAccessor)incoming.Accessor).Row, t.Property, t.Keys)));
            }

            foreach (var (row, property, keys) in links)
            {
                var targets = keys.Select(k => file.Find(property.ObjectType, k)).Where(r => r != null).ToList();
                if (property.Kind == PropertyKind.List)
                {
                    targets.ForEach(t => file.ListInsert(realm, row, property.Name, row.Lists.GetValueOrDefault(property.Name)?.Count ?? 0, RealmValue.Link(t), update: false));
                }
                else if (targets.Count > 0)
                {
                    file.SetValue(realm, row, property.Name, RealmValue.Link(targets[0]));
                }
            }
        }

        private static RealmValue KeyOf(ModelType model, IRealmObjectBase obj)
        {
            model.Helper.TryGetPrimaryKeyValue(obj, out var key);
            return key;
        }

        private void ResetClient(ClientResetException error)
        {
            Stop();
            if (config.ClientResetHandler is ManualRecoveryHandler manual)
            {
                dispatcher.Post(() => manual.OnClientReset(error));
            }
            else
            {
                ReportError(error);
            }
        }

        private void ReportError(SessionException error) => dispatcher.Post(() => config.OnSessionError?.Invoke(this, error));

        private void SetState(SessionState state, ConnectionState connection)
        {
            State = state;
            ConnectionState = connection;
            dispatcher.Post(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectionState)));
            });
        }
    }

    public class SubscriptionOptions
    {
        public string Name { get; set; }

        /// <summary>With false, adding a name that is kept for another query fails; the same query is left as it is.</summary>
        public bool UpdateExisting { get; set; } = true;
    }

    /// <summary>
    /// A subscription: the objects of one type that match a query. The query is kept as its clauses on stored
    /// names (name == value, name != value, joined by AND), which is what the stand-in server evaluates.
    /// </summary>
    public class Subscription
    {
        internal Subscription(BsonDocument state) => State = state;

        internal BsonDocument State { get; }

        public string Name => State["name"].IsBsonNull ? null : State["name"].AsString;

        public DateTimeOffset CreatedAt => State["createdAt"].ToUniversalTime();

        public DateTimeOffset UpdatedAt => State["updatedAt"].ToUniversalTime();

        /// <summary>The schema name of the objects.</summary>
        public string ObjectType => State["type"].AsString;

        public string Query => State["query"].AsString;

        internal bool Matches(BsonDocument document) => State["clauses"].AsBsonArray.Select(c => c.AsBsonDocument).All(clause =>
        {
            var value = document.GetValue(clause["field"].AsString, BsonNull.Value);
            var equal = value.IsBsonArray || value.IsBsonDocument || value.IsValidDateTime
                ? value.Equals(clause["value"])
                : RealmFile.ToValue(value).Equals(RealmFile.ToValue(clause["value"]));
            return clause["op"].AsString == "==" ? equal : !equal;
        });
    }

    /// <summary>The subscriptions kept in a synced realm's file. Add and Remove are made inside Update.</summary>
    public class SubscriptionSet
    {
        private readonly Realm realm;
        private bool updating;

        internal SubscriptionSet(Realm realm) => this.realm = realm;

        public int Count => Read(realm.File).Count;

        public void Update(Action action)
        {
            using (var write = realm.BeginWrite())
            {
                updating = true;
                try
                {
                    action();
                }
                finally
                {
                    updating = false;
                }

                write.Commit();
            }

            realm.SyncSession.Connect();
        }

        public Subscription Find(string name) => Read(realm.File).FirstOrDefault(s => s.Name == name);

        public Subscription Add<T>(IQueryable<T> query, SubscriptionOptions options = null) where T : IRealmObject
        {
            RequireUpdate();
            var (clauses, text) = QueryClauses.Of(query.Expression, ModelType.Of(typeof(T)));
            var now = new BsonDateTime(DateTime.UtcNow);
            var state = new BsonDocument
            {
                { "name", (BsonValue)options?.Name ?? BsonNull.Value },
                { "type", ModelType.Of(typeof(T)).Name },
                { "query", text },
                { "clauses", clauses },
                { "createdAt", now },
                { "updatedAt", now },
            };
            var kept = List().Select(s => s.AsBsonDocument).FirstOrDefault(s => options?.Name != null ? s["name"] == state["name"] : s["name"].IsBsonNull && s["type"] == state["type"] && s["query"] == state["query"]);
            if (kept != null && kept["type"] == state["type"] && kept["query"] == state["query"])
            {
                return new Subscription(kept);
            }

            if (kept != null && !(options?.UpdateExisting ?? true))
            {
                throw new ArgumentException($"A subscription named '{options.Name}' exists for another query; set UpdateExisting to replace it.");
            }

            if (kept != null)
            {
                state["createdAt"] = kept["createdAt"];
                List().Remove(kept);
            }

            List().Add(state);
            return new Subscription(state);
        }

        public bool Remove(Subscription subscription) => subscription != null && Remove(s => s["name"] == subscription.State["name"] && s["query"] == subscription.State["query"]);

        public bool Remove(string name) => Remove(s => s["name"] == name);

        /// <summary>Downloads the documents that match the subscriptions; fails when the server's documents can't be synced.</summary>
        public Task WaitForSynchronizationAsync(CancellationToken cancellationToken = default) => realm.SyncSession.DownloadAsync(cancellationToken);

        internal static List<Subscription> Read(RealmFile file)
        {
            lock (file)
            {
                return file.SyncState.GetValue("subscriptions", new BsonArray()).AsBsonArray.Select(s => new Subscription(s.AsBsonDocument)).ToList();
            }
        }

        private bool Remove(Func<BsonDocument, bool> test)
        {
            RequireUpdate();
            var found = List().Select(s => s.AsBsonDocument).Where(test).ToList();
            found.ForEach(s => List().Remove(s));
            return found.Count > 0;
        }

        private BsonArray List()
        {
            if (!realm.File.SyncState.Contains("subscriptions"))
            {
                realm.File.SyncState["subscriptions"] = new BsonArray();
            }

            return realm.File.SyncState["subscriptions"].AsBsonArray;
        }

        private void RequireUpdate()
        {
            if (!updating)
            {
                throw new InvalidOperationException("Subscriptions can only be changed inside SubscriptionSet.Update.");
            }
        }
    }

    /// <summary>Turns a subscription's LINQ query (All, then Where with ==, != and &&) into clauses on stored names (the schema's).</summary>
    internal static class QueryClauses
    {
        public static (BsonArray Clauses, string Text) Of(Expression expression, ModelType model)
        {
            var clauses = new BsonArray();
            while (expression is MethodCallExpression call && call.Method.Name == "Where")
            {
                var lambda = (LambdaExpression)StripQuotes(call.Arguments[1]);
                Add(lambda.Body, lambda.Parameters[0], model, clauses);
                expression = call.Arguments[0];
            }

            if (!(expression is ConstantExpression))
            {
                throw new NotSupportedException($"A subscription query is All<T>() with Where clauses only: {expression}");
            }

            var text = clauses.Count == 0 ? "TRUEPREDICATE" : string.Join(" AND ", clauses.Select(c => $"{c["field"]} {c["op"]} {(c["value"].IsString ? "\"" + c["value"] + "\"" : c["value"].ToString())}"));
            return (clauses, text);
        }

        private static void Add(Expression body, ParameterExpression parameter, ModelType model, BsonArray clauses)
        {
            body = StripConverts(body);
            if (body.NodeType == ExpressionType.AndAlso)
            {
                Add(((BinaryExpression)body).Left, parameter, model, clauses);
                Add(((BinaryExpression)body).Right, parameter, model, clauses);
                return;
            }

            if (body is BinaryExpression binary && (binary.NodeType == ExpressionType.Equal || binary.NodeType == ExpressionType.NotEqual))
            {
                var (member, other) = StripConverts(binary.Left) is MemberExpression left && left.Expression == parameter
                    ? (left, binary.Right)
                    : (StripConverts(binary.Right) as MemberExpression, binary.Left);
                if (member?.Expression == parameter)
                {
                    var value = Expression.Lambda<Func<object>>(Expression.Convert(other, typeof(object))).Compile()();
                    clauses.Add(new BsonDocument
                    {
                        { "field", model.Schema.Where(p => p.ManagedName == member.Member.Name).Select(p => p.Name).FirstOrDefault() ?? member.Member.Name },
                        { "op", binary.NodeType == ExpressionType.Equal ? "==" : "!=" },
                        { "value", RealmFile.ToBson(RealmValue.From(value)) },
                    });
                    return;
                }
            }

            throw new NotSupportedException($"A subscription query compares a property with a value (==, !=, &&) only: {body}");
        }

        private static Expression StripQuotes(Expression e) => e is UnaryExpression u && u.NodeType == ExpressionType.Quote ? StripQuotes(u.Operand) : e;

        private static Expression StripConverts(Expression e) => e is UnaryExpression u && u.NodeType == ExpressionType.Convert ? StripConverts(u.Operand) : e;
    }

    /// <summary>The stand-in server: the folder PRIRONIA_SYNC_SERVER names, one JSON file of documents per collection.</summary>
    internal static class Server
    {
        private static readonly object Gate = new object();

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PRIRONIA_SYNC_SERVER");
                return string.IsNullOrEmpty(folder) ? null : Path.GetFullPath(folder);
            }
        }

        public static List<BsonDocument> Read(string collection)
        {
            lock (Gate)
            {
                var path = Folder == null ? null : Path.Combine(Folder, collection + ".json");
                return path == null || !File.Exists(path)
                    ? new List<BsonDocument>()
                    : BsonSerializer.Deserialize<BsonArray>(File.ReadAllText(path)).Select(d => d.AsBsonDocument).ToList();
            }
        }

        public static void Write(string collection, List<BsonDocument> documents)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Folder);
                var path = Path.Combine(Folder, collection + ".json");
                File.WriteAllText(path + ".new", new BsonArray(documents).ToJson(new JsonWriterSettings { Indent = true }));
                File.Move(path + ".new", path, overwrite: true);
            }
        }

        public static RealmValue KeyOf(ModelType model, BsonDocument document) => RealmFile.ToValue(document.GetValue(model.Schema.PrimaryKey.Value.Name, BsonNull.Value));
    }
}

namespace Realms.Sync.ErrorHandling
{
    using Realms.Sync.Exceptions;

    public abstract class ClientResetHandlerBase
    {
    }

    /// <summary>The app resets the client itself: the callback is told, on the thread that opened the realm.</summary>
    public sealed class ManualRecoveryHandler : ClientResetHandlerBase
    {
        private readonly Action<ClientResetException> onClientReset;

        public ManualRecoveryHandler(Action<ClientResetException> onClientReset) => this.onClientReset = onClientReset;

        internal void OnClientReset(ClientResetException error) => onClientReset(error);
    }
}

namespace Realms.Sync.Exceptions
{
    /// <summary>A failed request to the app's server: sign-in, a function call.</summary>
    public class AppException : Exception
    {
        public AppException(string message, HttpStatusCode? statusCode)
            : base(message) => StatusCode = statusCode;

        public HttpStatusCode? StatusCode { get; }
    }

    public class SessionException : Exception
    {
        public SessionException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    public class ClientResetException : SessionException
    {
        public ClientResetException(string message)
            : base(message)
        {
        }
    }
}
