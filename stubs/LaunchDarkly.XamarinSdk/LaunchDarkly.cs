// Stand-in for the LaunchDarkly Xamarin client SDK 1.x (LaunchDarkly.XamarinSdk, with the LaunchDarkly.Client
// types of its common SDK): the flag service can't be had here, so flag values come from a JSON file whose path
// is the environment variable PRIRONIA_FLAGS_FILE (a JSON object of flag name -> value). No variable or no file:
// no flags, so every setting takes the code's default. Calls are printed as "[launchdarkly] ..." lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace LaunchDarkly.Client
{
    /// <summary>A JSON value; default(LdValue) is Null.</summary>
    public readonly struct LdValue : IEquatable<LdValue>
    {
        enum Kind { Null, Bool, Number, String, Json }

        readonly Kind kind;
        readonly bool boolValue;
        readonly double numberValue;
        readonly string text; // the string, or the compact JSON of an array/object

        LdValue(Kind kind, bool b = false, double n = 0, string s = null)
        {
            this.kind = kind; boolValue = b; numberValue = n; text = s;
        }

        public static LdValue Null => default;

        internal static LdValue FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.True: return new LdValue(Kind.Bool, b: true);
                case JsonValueKind.False: return new LdValue(Kind.Bool, b: false);
                case JsonValueKind.Number: return new LdValue(Kind.Number, n: e.GetDouble());
                case JsonValueKind.String: return new LdValue(Kind.String, s: e.GetString());
                case JsonValueKind.Array:
                case JsonValueKind.Object: return new LdValue(Kind.Json, s: JsonSerializer.Serialize(e));
                default: return Null;
            }
        }

        public bool AsBool => kind == Kind.Bool && boolValue;
        public long AsLong => kind == Kind.Number ? (long)numberValue : 0;
        public int AsInt => kind == Kind.Number ? (int)numberValue : 0;
        public float AsFloat => kind == Kind.Number ? (float)numberValue : 0;
        public double AsDouble => kind == Kind.Number ? numberValue : 0;
        public string AsString => kind == Kind.String ? text : null;

        public bool Equals(LdValue other) =>
            kind == other.kind && boolValue == other.boolValue && numberValue.Equals(other.numberValue) && text == other.text;

        public override bool Equals(object obj) => obj is LdValue v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(kind, boolValue, numberValue, text);

        public override string ToString()
        {
            switch (kind)
            {
                case Kind.Bool: return boolValue ? "true" : "false";
                case Kind.Number: return numberValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case Kind.String: return JsonSerializer.Serialize(text);
                case Kind.Json: return text;
                default: return "null";
            }
        }
    }

    public class User
    {
        public string Key { get; internal set; }
        public bool Anonymous { get; internal set; }
        public string FirstName { get; internal set; }
        public string LastName { get; internal set; }
        public string Email { get; internal set; }

        public static IUserBuilder Builder(string key) => new UserBuilder(key);

        public override string ToString() => (Anonymous ? "anonymous " : "") + "user '" + Key + "'";
    }

    public interface IUserBuilder
    {
        IUserBuilder Anonymous(bool anonymous);
        IUserBuilder FirstName(string firstName);
        IUserBuilder LastName(string lastName);
        IUserBuilder Email(string email);
        User Build();
    }

    class UserBuilder : IUserBuilder
    {
        readonly User user;
        public UserBuilder(string key) { user = new User { Key = key }; }
        public IUserBuilder Anonymous(bool anonymous) { user.Anonymous = anonymous; return this; }
        public IUserBuilder FirstName(string firstName) { user.FirstName = firstName; return this; }
        public IUserBuilder LastName(string lastName) { user.LastName = lastName; return this; }
        public IUserBuilder Email(string email) { user.Email = email; return this; }
        public User Build() => new User
        {
            Key = user.Key, Anonymous = user.Anonymous, FirstName = user.FirstName, LastName = user.LastName, Email = user.Email
        };
    }
}

namespace LaunchDarkly.Xamarin
{
    using LaunchDarkly.Client;

    public class Configuration
    {
        public string MobileKey { get; private set; }

        public static Configuration Default(string mobileKey) => new Configuration { MobileKey = mobileKey };
    }

    public class FlagChangedEventArgs : EventArgs
    {
        internal FlagChangedEventArgs(string key, LdValue newValue, LdValue oldValue)
        {
            Key = key; NewValue = newValue; OldValue = oldValue;
        }

        public string Key { get; }
        public LdValue NewValue { get; }
        public LdValue OldValue { get; }
    }

    public sealed class LdClient : IDisposable
    {
        /// <summary>The environment variable naming the flags file.</summary>
        public const string FlagsFileVariable = "PRIRONIA_FLAGS_FILE";

        static readonly object gate = new object();
        IDictionary<string, LdValue> flags = new Dictionary<string, LdValue>();

        LdClient(Configuration configuration, User user)
        {
            Configuration = configuration;
            User = user;
        }

        /// <summary>The shared client; null until InitAsync, and again after Dispose.</summary>
        public static LdClient Instance { get; private set; }

        public Configuration Configuration { get; }
        public User User { get; private set; }
        public bool Initialized { get; private set; }

        public event EventHandler<FlagChangedEventArgs> FlagChanged;

        public static async Task<LdClient> InitAsync(Configuration configuration, User user)
        {
            // Finishes later, as the network round trip does, not inside the caller's call.
            await Task.Yield();
            lock (gate)
            {
                if (Instance != null)
                    throw new InvalidOperationException("LdClient instance already exists");
                var client = new LdClient(configuration, user);
                // Flags come only from the file named by PRIRONIA_FLAGS_FILE, read here at start;
                // the mobile key is only printed and no service is contacted, and later edits to
                // the file reach the client only through RefreshFlags or IdentifyAsync, never on
                // their own as the SDK's streamed updates do.
                client.flags = ReadFlags();
                client.Initialized = true;
                Instance = client;
                Print("init with mobile key '" + configuration?.MobileKey + "' for " + user + ": " + client.flags.Count + " flag(s)");
                return client;
            }
        }

        /// <summary>A copy of all flag values for the current user.</summary>
        public IDictionary<string, LdValue> AllFlags()
        {
            lock (gate) return new Dictionary<string, LdValue>(flags);
        }

        /// <summary>Switches the user and reloads the flags; true when flags were obtained.</summary>
        public Task<bool> IdentifyAsync(User user)
        {
            // The user is kept but takes no part in the flag values: every user gets the same
            // file's values, while the service evaluates flags for each user.
            lock (gate) User = user;
            Print("identify " + user);
            RefreshFlags();
            // Always true here, whether or not a flags file was found and read.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Reads the flags file again and raises FlagChanged for each flag whose value changed, as the
        /// streaming connection does when a flag is changed on the server.
        /// </summary>
        public void RefreshFlags()
        {
            var changes = new List<FlagChangedEventArgs>();
            lock (gate)
            {
                var newFlags = ReadFlags();
                foreach (var key in flags.Keys.Union(newFlags.Keys))
                {
                    flags.TryGetValue(key, out var oldValue);
                    newFlags.TryGetValue(key, out var newValue);
                    if (!oldValue.Equals(newValue))
                        changes.Add(new FlagChangedEventArgs(key, newValue, oldValue));
                }
                flags = newFlags;
            }
            foreach (var change in changes)
            {
                Print("flag '" + change.Key + "' changed: " + change.OldValue + " -> " + change.NewValue);
                FlagChanged?.Invoke(this, change);
            }
        }

        public void Dispose()
        {
            // Dispose only clears the shared instance; there is no connection to close, and a
            // disposed client still answers AllFlags with its last values.
            lock (gate)
                if (Instance == this)
                    Instance = null;
        }

        static IDictionary<string, LdValue> ReadFlags()
        {
            var result = new Dictionary<string, LdValue>();
            var path = Environment.GetEnvironmentVariable(FlagsFileVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return result;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                        throw new FormatException("not a JSON object");
                    foreach (var p in doc.RootElement.EnumerateObject())
                        result[p.Name] = LdValue.FromJson(p.Value);
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is IOException)
            {
                Print("flags file '" + path + "' not read (" + ex.Message + "): no flags");
                result.Clear();
            }
            return result;
        }

        static void Print(string line) => Console.WriteLine("[launchdarkly] " + line);
    }
}
