using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using FreshMvvm;
using PriroNia.Droid;
using PriroNia.Exceptions;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Interfaces;
using PriroNia.PageModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>
    /// Starts the app as Android does when its icon is tapped (MainActivity.OnCreate on the main thread), which stops
    /// at the Leadtools licence check; then does what OnCreate does after it (the notification service, the screen
    /// size, LoadApplication(new App())), so a test goes on from the page the app shows. A device is an app-data
    /// folder; the server is the sync stand-in's folder of documents; flags come from the flags file.
    /// </summary>
    public class AppHarness
    {
        public string Device { get; private set; }
        public string Server { get; private set; }
        public string FlagsFile => Path.Combine(Device, "flags.json");
        public App App { get; private set; }

        /// <summary>A new device (nothing stored) and an empty server.</summary>
        public AppHarness()
        {
            Device = Directory.CreateTempSubdirectory("prironia-device").FullName;
            Server = Directory.CreateTempSubdirectory("prironia-server").FullName;
        }

        public void Serve(string collection, params string[] documents) =>
            File.WriteAllText(Path.Combine(Server, collection + ".json"), "[" + string.Join(",\n", documents) + "]");

        public void Flags(string json) => File.WriteAllText(FlagsFile, json);

        /// <summary>A signed JWT's shape with the given claims (JSON members); the signature is not checked here.</summary>
        public static string Token(string claims)
        {
            static string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("""{"alg":"HS256","typ":"JWT"}""") + "." + Part("{" + claims + "}") + ".c2lnbmF0dXJl";
        }

        /// <summary>A JWT with the subject as its user id.</summary>
        public static string Jwt(string subject, long expires = 4102444800) => Token($"\"sub\":\"{subject}\",\"exp\":{expires}");

        /// <summary>The token the app's token service hands out: its buyer_id claim is the buyer.</summary>
        public static string VelvizaJwt(string buyer) => Token($"\"sub\":\"{buyer}\",\"buyer_id\":\"{buyer}\",\"exp\":4102444800");

        /// <summary>The identity provider's token of Jo Buyer.</summary>
        public static string MsalJwt(string subject = "msal-1") =>
            Token($"\"sub\":\"{subject}\",\"given_name\":\"Jo\",\"family_name\":\"Buyer\",\"email\":\"jo@gifts.example\",\"exp\":4102444800");

        /// <summary>
        /// What a previous sign-in left on this device, after a first start: its tokens, stored with the app's
        /// JwtManager, its first sign-in done, and, when asked, its tutorials seen.
        /// </summary>
        public void SignedInBefore(string msalJwt, string velvizaJwt, bool tutorialsSeen = false)
        {
            Start();
            Shows<LandingPageModel>();
            HeadlessPlatform.RunAsync(async () =>
            {
                var jwtManager = FreshIOC.Container.Resolve<IJwtManager>();
                await jwtManager.SetStoredMsalJWT(msalJwt);
                if (velvizaJwt != null)
                    await jwtManager.SetStoredVelvizaJWT(velvizaJwt);
                var preferences = FreshIOC.Container.Resolve<IUserPreferences>();
                preferences.SetFirstSignIn(false);
                foreach (TutorialType tutorial in Enum.GetValues(typeof(TutorialType)))
                    if (tutorialsSeen)
                        preferences.DismissTutorial(tutorial);
            }).GetAwaiter().GetResult();
        }

        /// <summary>A guest: the app starts, the landing page's continue as guest, the markets list.</summary>
        public MarketsPageModel GuestAtMarkets()
        {
            Start();
            Tap(Shows<LandingPageModel>().AnonymousSignInCommand);
            return Shows<MarketsPageModel>();
        }

        /// <summary>Taps the shared market (MarketData) in the markets list; the market's home shows.</summary>
        public static MarketHomeTabbedPageModel OpenMarket(MarketsPageModel markets)
        {
            HeadlessPlatform.WaitUntil(() => markets.BuyerMarketItems.OfType<Models.MarketsPageItems.BuyerMarketItem>().Any());
            Tap(markets.SelectMarketCommand, HeadlessPlatform.Run(() =>
                markets.BuyerMarketItems.OfType<Models.MarketsPageItems.BuyerMarketItem>().First(i => i.BuyerMarket.MarketId == MarketData.MarketId)));
            return Shows<MarketHomeTabbedPageModel>();
        }

        /// <summary>
        /// Behind the licence check: the camera page can't be made (its CameraView needs Leadtools), so a plain page takes
        /// CameraPage's place in the app's container, where FreshPageModelResolver builds the page of CameraPageModel.
        /// </summary>
        public static void PlainPageForCameraPage()
        {
            var container = FreshIOC.Container;
            var registration = Activator.CreateInstance(container.GetType().GetNestedType("Registration", BindingFlags.NonPublic));
            registration.GetType().GetField("Implementation").SetValue(registration, typeof(ContentPage));
            var registrations = (IDictionary)container.GetType().GetField("registrations", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container);
            registrations[typeof(PriroNia.Pages.CameraPage)] = registration;
        }

        /// <summary>A notification opened with a link to the showroom of the exhibitor.</summary>
        public static void OpenNotification(string exhibitor) =>
            HeadlessPlatform.Run(() => OneSignalSDK.Xamarin.OneSignal.Default.SimulateNotificationOpened($"oblador://mobileapp.example/markets/{MarketData.MarketId}/brands/{exhibitor}"));

        /// <summary>A notification opened with a link to the showroom of the exhibitor; its details show.</summary>
        public static ShowroomDetailsPageModel OpenShowroomNotification(string exhibitor)
        {
            OpenNotification(exhibitor);
            return Shows<ShowroomDetailsPageModel>(60);
        }

        /// <summary>
        /// A buyer who signed in before: the app restores the session at its start (offline path, as the online one
        /// asks the token service), then the device is online again.
        /// </summary>
        public MarketsPageModel BuyerAtMarkets(string buyer = MarketData.Buyer, bool tutorialsSeen = true)
        {
            SignedInBefore(MsalJwt(), VelvizaJwt(buyer), tutorialsSeen);
            Start(NetworkAccess.None);
            var markets = Shows<MarketsPageModel>();
            Connectivity.HostReport(NetworkAccess.Internet);
            HeadlessPlatform.WaitIdle(300);
            return markets;
        }

        /// <summary>
        /// Taps the app icon: a new process of the app on this device (the IoC container, Startup and the screen
        /// start anew). Returns the licence exception the start ends in.
        /// </summary>
        public InvalidLicenseException Start(NetworkAccess network = NetworkAccess.Internet)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Device);
            Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", Server);
            Environment.SetEnvironmentVariable("PRIRONIA_FLAGS_FILE", FlagsFile);
            Connectivity.HostReport(network);
            NewProcess();

            var activity = HeadlessPlatform.Run(() => new MainActivity());
            var licence = Assert.Throws<InvalidLicenseException>(() => HeadlessPlatform.Run(() => activity.PerformCreate(null)));

            HeadlessPlatform.Run(() =>
            {
                FreshIOC.Container.Resolve<INotificationConfigService>().Initialize(FreshIOC.Container.Resolve<Common.Interfaces.IAppSettings>().OneSignalAppId);
                typeof(MainActivity).GetMethod("SetScreenHeightWidth", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(activity, null);
                App = new App();
            });
            HeadlessPlatform.LoadApplication(App);
            return licence;
        }

        /// <summary>What ends with the process: its sync sessions, registrations, Startup's flag, the map's set-up venue, open popups, the flag client, the push SDK's handlers.</summary>
        static void NewProcess()
        {
            Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
            HeadlessPlatform.Run(() =>
            {
                if (Application.Current is App)
                    FreshIOC.Container.Resolve<DataStorage.Interfaces.IDataService>().Pause();
                if (Application.Current != null)
                    Application.Current.MainPage = new ContentPage();
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync(false);
            });
            HeadlessPlatform.WaitIdle();
            foreach (var field in FreshIOC.Container.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                (field.GetValue(FreshIOC.Container) as IDictionary)?.Clear();
            typeof(Startup).GetField("IsInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            foreach (var name in new[] { "configuredLocation", "isMeridianConfigured" })
                typeof(Models.BaseMapPresentationModel).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, name == "configuredLocation" ? null : false);
            LaunchDarkly.Xamarin.LdClient.Instance?.Dispose();
            typeof(OneSignalSDK.Xamarin.OneSignal).GetField("notificationOpened", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(OneSignalSDK.Xamarin.OneSignal.Default, null);
            var sessions = typeof(Realms.Sync.Session).GetField("Sessions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            sessions.GetType().GetMethod("Clear").Invoke(sessions, null);
            Screen.Clear();
        }

        /// <summary>Waits until the screen shows a page of the given page model, and returns that page model.</summary>
        public static T Shows<T>(int seconds = 30) where T : class
        {
            HeadlessPlatform.WaitUntil(() => Screen.CurrentPage?.BindingContext is T, TimeSpan.FromSeconds(seconds));
            HeadlessPlatform.WaitIdle();
            return HeadlessPlatform.Run(() => (T)Screen.CurrentPage.BindingContext);
        }

        /// <summary>A tap: runs the command as the bound control does, then lets the app settle.</summary>
        public static void Tap(ICommand command, object parameter = null)
        {
            HeadlessPlatform.Run(() =>
            {
                if (command.CanExecute(parameter))
                    command.Execute(parameter);
            });
            HeadlessPlatform.WaitIdle(300);
        }

        /// <summary>The alerts shown so far, as "title: message".</summary>
        public static string[] Alerts() => Screen.Dialogs.Select(d => d.Title + ": " + d.Message).ToArray();
    }
}
