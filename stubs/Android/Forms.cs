// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: installs a headless Forms platform instead of
// Android's. Device.PlatformServices runs on HeadlessPlatform's main thread; Device.Info reports the activity's
// display metrics; the system styles (Device.Styles) come from SystemResources. Nothing is drawn: the screen
// stand-in (Screen) prints what would be shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            HeadlessPlatform.Start();
            Context = activity;
            var metrics = activity?.Resources?.DisplayMetrics ?? new Android.Util.DisplayMetrics();
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo(metrics);
            // Always Phone here; Xamarin.Forms on Android picks Phone or Tablet from the screen's
            // smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Headless
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !HeadlessPlatform.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas Android reports the device's current dark or light UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => HeadlessPlatform.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => HeadlessPlatform.StartTimer(interval, callback);

        public Ticker CreateTicker() => new LoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        // Material type scale, in density-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Always Color.Default in this stub, unlike Android, which resolves named system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

        /// <summary>
        /// Only prints the URI; on Android the URI is opened with an intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[device] OpenUri " + uri);

        public void QuitApplication()
        {
            Console.WriteLine("[app] quit");
            HeadlessPlatform.Quit();
        }

        // No renderer measures here: text is taken as 0.55 em wide per character on one line, other views as 40 x 40.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? (view as Entry)?.FontSize ?? 14;
            var size = text != null
                ? new Size(text.Length * fontSize * 0.55, fontSize * 1.3)
                : new Size(40, 40);
            size = new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint));
            return new SizeRequest(size);
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        readonly Android.Util.DisplayMetrics metrics;

        public HeadlessDeviceInfo(Android.Util.DisplayMetrics metrics)
        {
            this.metrics = metrics;
            // Fixed at Portrait; Android updates the orientation when the device rotates.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

        public override double ScalingFactor => metrics.Density;
    }

    /// <summary>The Device.Styles text styles the XAML can refer to by key.</summary>
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, double size) =>
                resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return resources;
        }
    }

    /// <summary>Drives Forms animations at about 60 frames a second on the main thread.</summary>
    sealed class LoopTicker : Ticker
    {
        Timer timer;
        int pending;

        protected override void EnableTimer()
        {
            timer ??= new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 0)
                    HeadlessPlatform.Post(() => { pending = 0; SendSignals(); });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>Forms' application store (image cache), kept as files under the app-data folder.</summary>
    sealed class FolderStore : IIsolatedStorageFile
    {
        static string Root => Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, "forms");

        static string Full(string path) => Path.Combine(Root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
