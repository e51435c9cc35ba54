// Stand-in for Xamarin.Essentials: the served package is a reference assembly whose device APIs throw on this
// platform. Preferences and SecureStorage are kept in files under FileSystem.AppDataDirectory, MainThread is the
// Forms platform's main thread, Connectivity reports what the host reports, and device calls (browser, SMS,
// e-mail, share, dialer, clipboard, haptics) are printed as "[device] ..." lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message) { }
    }

    public static class FileSystem
    {
        /// <summary>The app's data folder: $XDG_DATA_HOME (or ~/.local/share)/PriroNia on the host.</summary>
        public static string AppDataDirectory => Folder(Environment.SpecialFolder.LocalApplicationData);

        public static string CacheDirectory => Folder(Environment.SpecialFolder.InternetCache, "cache");

        /// <summary>
        /// When the host has no such special folder, the root becomes LocalApplicationData joined
        /// with sub, for example the cache subfolder for CacheDirectory. The PriroNia folder is
        /// created on each read, where Essentials returns the app's own platform folders.
        /// </summary>
        static string Folder(Environment.SpecialFolder folder, string sub = null)
        {
            var root = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), sub ?? "");
            var path = Path.Combine(root, "PriroNia");
            Directory.CreateDirectory(path);
            return path;
        }
    }

    internal class KeyValueFile
    {
        readonly string name;
        public KeyValueFile(string name) => this.name = name;
        string PathName => Path.Combine(FileSystem.AppDataDirectory, name);

        public Dictionary<string, string> Load()
        {
            lock (this)
                return File.Exists(PathName)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PathName))
                    : new Dictionary<string, string>();
        }

        public void Change(Action<Dictionary<string, string>> change)
        {
            lock (this)
            {
                var values = Load();
                change(values);
                File.WriteAllText(PathName, JsonSerializer.Serialize(values));
            }
        }
    }

    public static class Preferences
    {
        static readonly KeyValueFile store = new KeyValueFile("preferences.json");

        static T Get<T>(string key, T defaultValue, Func<string, T> parse) =>
            store.Load().TryGetValue(key, out var value) && value != null ? parse(value) : defaultValue;

        public static string Get(string key, string defaultValue) => Get(key, defaultValue, v => v);
        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Get(key, defaultValue, int.Parse);
        public static DateTime Get(string key, DateTime defaultValue) =>
            Get(key, defaultValue, v => DateTime.FromBinary(long.Parse(v)));

        public static void Set(string key, string value) => store.Change(d => d[key] = value);
        public static void Set(string key, bool value) => Set(key, value.ToString());
        public static void Set(string key, int value) => Set(key, value.ToString());
        public static void Set(string key, DateTime value) => Set(key, value.ToBinary().ToString());
        public static void Remove(string key) => store.Change(d => d.Remove(key));
    }

    public static class SecureStorage
    {
        static readonly KeyValueFile store = new KeyValueFile("securestorage.json");

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(store.Load().TryGetValue(key, out var value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            store.Change(d => d[key] = value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var removed = false;
            store.Change(d => removed = d.Remove(key));
            return removed;
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() => { action(); return Task.CompletedTask; });

        public static Task InvokeOnMainThreadAsync(Func<Task> action)
        {
            if (IsMainThread)
                return action();
            var done = new TaskCompletionSource<bool>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Only HostReport sets this. While it is null, access is read from the interfaces: no
        /// running interface other than loopback gives Local rather than None, so None comes only
        /// from a host report.
        /// </summary>
        static NetworkAccess? reported;

        static Connectivity()
        {
            NetworkChange.NetworkAddressChanged += (_, __) => Raise();
        }

        /// <summary>Internet when the host has a running interface other than loopback, unless the host reported otherwise.</summary>
        public static NetworkAccess NetworkAccess => reported ?? (Interfaces().Any() ? NetworkAccess.Internet : NetworkAccess.Local);

        /// <summary>
        /// Profiles are given only while access is Internet. Each running non-loopback interface
        /// counts as WiFi when it is wireless and as Ethernet otherwise, so Cellular and Bluetooth
        /// never appear, unlike Essentials, which reports the device's real connection types.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.Internet
                ? Interfaces().Select(i => i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                          ? ConnectionProfile.WiFi
                                          : ConnectionProfile.Ethernet).Distinct().ToList()
                : new List<ConnectionProfile>();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The host reports a change of network access (null: read the interfaces again).</summary>
        public static void HostReport(NetworkAccess? access)
        {
            reported = access;
            Raise();
        }

        static void Raise() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));

        static IEnumerable<NetworkInterface> Interfaces() =>
            NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up &&
                                                                  i.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }

        /// <summary>The host grants every permission asked for.</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }

    internal static class Device
    {
        public static Task Print(string call)
        {
            Console.WriteLine("[device] " + call);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) =>
            Device.Print($"Browser.Open {launchMode} {uri}");
    }

    public enum HapticFeedbackType { Click, LongPress }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click) => Device.Print("HapticFeedback " + type);
    }

    public static class Vibration
    {
        public static void Vibrate() => Device.Print("Vibrate");
    }

    public static class VersionTracking
    {
        static readonly Version version = (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version) ?? new Version(1, 0);

        /// <summary>
        /// The body is empty, so no version or build history is recorded, unlike Essentials, whose
        /// Track stores it.
        /// </summary>
        public static void Track() { }
        /// <summary>
        /// The version comes from the entry assembly, where Essentials reads the installed
        /// package's version name. An unset Build counts as 0, so the fallback version 1.0 gives
        /// "1.0.0".
        /// </summary>
        public static string CurrentVersion => $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}";
        /// <summary>
        /// The assembly's Revision is used, or 0 when it is unset, where Essentials gives the
        /// package's build number.
        /// </summary>
        public static string CurrentBuild => Math.Max(version.Revision, 0).ToString();
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    /// <summary>The host plays an Android device.</summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        /// <summary>
        /// The host's machine name is given as the model and its OS version as the version string,
        /// where Essentials reports the phone's model and Android version.
        /// </summary>
        public static string Model => Environment.MachineName;
        public static string VersionString => Environment.OSVersion.Version.ToString();
    }

    public class SmsMessage
    {
        public SmsMessage(string body, string[] recipients)
        {
            Body = body;
            Recipients = recipients.ToList();
        }

        public string Body { get; set; }
        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message) =>
            Device.Print($"Sms.Compose to {string.Join(",", message.Recipients)}: {message.Body}");
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) =>
            Device.Print($"Email.Compose to {string.Join(",", message.To ?? new List<string>())}: {message.Subject}");
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// The number is not checked here, whereas Essentials throws ArgumentNullException for a
        /// null or blank number.
        /// </summary>
        public static void Open(string number) => Device.Print("PhoneDialer.Open " + number);
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text) => Device.Print("Clipboard.SetText " + text);
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request) =>
            Device.Print($"Share.Request {request.Title}: {request.File?.FullPath}");
    }
}
