using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Models.MarketsPageItems;
using PriroNia.PageModels;
using PriroNia.TokenService;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>The launch and account jobs, each run from the app icon on a device of its own.</summary>
    [Collection("App")]
    public class AccountJobsTests : IDisposable
    {
        const string StorageFull = "Storage Full: Operation could not be completed. Please free up storage space.";
        const string NoInternet = "No Internet Access: Make sure you're connected to wifi or cellular data and try again.";

        readonly AppHarness device = new AppHarness();

        public void Dispose() => Connectivity.HostReport(null);

        /// <summary>A market whose buying cycle runs now, as the server keeps it.</summary>
        static string Market(int id, string name) =>
            $$"""{"_id": {"$oid": "66500000000000000000000{{id}}"}, "marketId": {{id}}, "name": "{{name}}", "cycleFromDate": [{{DateTime.UtcNow.AddDays(-1).Ticks}}, 0], "cycleToDate": [{{DateTime.UtcNow.AddDays(1).Ticks}}, 0]}""";

        /// <summary>The lines the stand-ins print ("[device] ...", "[onesignal] ...") while the action runs.</summary>
        static string Printed(Action action)
        {
            var screen = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(screen);
                screen.Write(printed);
            }
            return printed.ToString();
        }

        /// <summary>The flag server changes flags: the file is rewritten and the client's stream brings the change.</summary>
        void ChangeFlags(string json)
        {
            device.Flags(json);
            LaunchDarkly.Xamarin.LdClient.Instance.RefreshFlags();
        }

        /// <summary>Free space on the device's drive, as the app's storage manager reads it.</summary>
        long FreeBytes() => new DriveInfo(device.Device).AvailableFreeSpace;

        /// <summary>A guest on the markets page: the landing page's continue-as-guest tapped.</summary>
        MarketsPageModel Guest()
        {
            device.Start();
            AppHarness.Tap(AppHarness.Shows<LandingPageModel>().AnonymousSignInCommand);
            return AppHarness.Shows<MarketsPageModel>();
        }

        /// <summary>The menu, opened with the markets page's hamburger button.</summary>
        static AppFlyoutPageModel Menu(MarketsPageModel markets)
        {
            AppHarness.Tap(markets.HamburgerTappedCommand);
            return HeadlessPlatform.Run(() =>
            {
                var flyout = Screen.ShownChain.OfType<FlyoutPage>().Last();
                Assert.True(flyout.IsPresented);
                return (AppFlyoutPageModel)flyout.Flyout.BindingContext;
            });
        }

        static string[] MarketNames(MarketsPageModel markets) =>
            HeadlessPlatform.Run(() => markets.BuyerMarketItems.OfType<BuyerMarketItem>().Select(m => m.BuyerMarket.Market.Name).OrderBy(n => n).ToArray());

        /// <summary>The store's listing page at the address the app's settings name (AppStoreListingUrl): it answers one request, then stops (after 60 s at most).</summary>
        static Task StoreListing(HttpStatusCode status, string page)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:5081/store/apps/");
            listener.Start();
            return Task.Run(async () =>
            {
                using (listener)
                {
                    var context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(60));
                    context.Response.StatusCode = (int)status;
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(page));
                    context.Response.Close();
                }
            });
        }

        // Start on a new device: flags, the disk-space check, the wait for internet access, no stored token: Landing.
        [Fact]
        public void NewDevice_StartupChecksPass_ThenLanding()
        {
            device.Flags($$"""{"minimum-storage-bytes": 1000, "low-storage-bytes": 2000}""");

            device.Start();

            AppHarness.Shows<LandingPageModel>();
            var startup = (StartupPageModel)Screen.History.First().BindingContext;
            Assert.Equal(CompatibilityCheckState.Complete, startup.CompatibilityCheckState);
            Assert.True(startup.StartupResult.IsInternetAccessAvailable && startup.StartupResult.IsAppCompatible);
            Assert.Empty(AppHarness.Alerts());
        }

        [Fact]
        public void SecondLauncherInstance_Finishes_TheAppRunsOn()
        {
            device.Start();
            AppHarness.Shows<LandingPageModel>();

            var second = HeadlessPlatform.Run(() => new Droid.MainActivity { IsTaskRoot = false });
            HeadlessPlatform.Run(() => second.PerformCreate(null));

            Assert.True(second.IsFinishing);
            Assert.IsType<LandingPageModel>(Screen.CurrentPage.BindingContext);
        }

        [Fact]
        public void LowStorage_AlertsOnce_AndGoesOn()
        {
            device.Flags($$"""{"low-storage-bytes": {{FreeBytes() * 2}}}""");

            device.Start();

            AppHarness.Shows<LandingPageModel>();
            Assert.Equal(new[] { "Storage Alert: Your device is running low on storage. Please make sure to free up space in the near future to assure this app functions properly." }, AppHarness.Alerts());
        }

        [Fact]
        public void FullStorage_AlertRepeats_UntilThereIsSpace()
        {
            device.Flags($$"""{"minimum-storage-bytes": {{FreeBytes() * 2}}}""");

            device.Start();
            HeadlessPlatform.WaitUntil(() => AppHarness.Alerts().Length >= 2, TimeSpan.FromSeconds(20));
            Assert.IsType<StartupPageModel>(Screen.CurrentPage.BindingContext);
            ChangeFlags("{}");

            AppHarness.Shows<LandingPageModel>();
            Assert.All(AppHarness.Alerts(), alert => Assert.Equal(StorageFull, alert));
        }

        // The update flag set, the store listing names a newer version than the installed one.
        [Fact]
        public void NewerStoreVersion_RequiredUpdatePrompt_OpensTheStore()
        {
            var installed = Version.Parse(VersionTracking.CurrentVersion);
            var newer = new Version(installed.Major, installed.Minor + 1, 0);
            device.Flags("""{"force-app-update": true}""");
            var store = StoreListing(HttpStatusCode.OK, $$"""<html><script>AF_initDataCallback({data: [[["{{newer}}"]], "x"]});</script></html>""");

            var printed = Printed(() =>
            {
                device.Start();
                HeadlessPlatform.WaitUntil(() => AppHarness.Alerts().Length > 0, TimeSpan.FromSeconds(30));
                HeadlessPlatform.WaitIdle(500);
            });

            store.Wait();
            Assert.Equal(new[] { $"Required Update for @Market: Version {newer} is required for continued use of the app." }, AppHarness.Alerts());
            Assert.Contains("[device] Browser.Open External http://127.0.0.1:5081/store/apps/details?id=com.prironia.app&hl=en&gl=us", printed);
            Assert.IsType<StartupPageModel>(Screen.CurrentPage.BindingContext);
        }

        /// <summary>No listing (404), a listing without a version, one not newer, or no store reachable: no prompt, the start goes on.</summary>
        [Theory]
        [InlineData(HttpStatusCode.NotFound, "<html>Not found</html>")]
        [InlineData(HttpStatusCode.OK, "<html>no version here</html>")]
        [InlineData(HttpStatusCode.OK, "[[[\"{installed}\"]]")]
        [InlineData((HttpStatusCode)0, null)]
        public void NoNewerStoreVersion_StartGoesOn(HttpStatusCode status, string page)
        {
            device.Flags("""{"force-app-update": true}""");
            var store = status == 0 ? Task.CompletedTask : StoreListing(status, page.Replace("{installed}", VersionTracking.CurrentVersion));

            device.Start();

            AppHarness.Shows<LandingPageModel>();
            store.Wait();
            Assert.Empty(AppHarness.Alerts());
        }

        // Auto sign-in without internet access: the stored Velviza token signs in its buyer.
        [Fact]
        public void StoredTokens_NoInternet_SignsInOffline_ToMarkets()
        {
            device.SignedInBefore(AppHarness.Jwt("msal-user"), AppHarness.VelvizaJwt("buyer-7"));

            device.Start(NetworkAccess.None);

            AppHarness.Shows<MarketsPageModel>(40);
            var startup = (StartupPageModel)Screen.History.First().BindingContext;
            Assert.False(startup.StartupResult.IsInternetAccessAvailable);
            Assert.Equal("buyer-7", FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser.AppUserId);
        }

        /// <summary>
        /// Online, MSAL's silent acquisition finds no account (no identity provider here) and the token endpoint
        /// (OblaDorBaseUrl, this machine) can't be reached: an outage, so the app falls back to the offline path.
        /// </summary>
        [Fact]
        public void StoredTokens_Online_TokenEndpointUnreachable_FallsBackOffline_ToMarkets()
        {
            device.SignedInBefore(AppHarness.Jwt("msal-user"), AppHarness.VelvizaJwt("buyer-8"));

            device.Start();

            AppHarness.Shows<MarketsPageModel>();
            Assert.Equal("buyer-8", FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser.AppUserId);
        }

        /// <summary>
        /// Online, the token service (its stand-in, at OblaDorBaseUrl) exchanges the stored identity token for a new
        /// token of the identity token's subject, which is stored and signs that buyer in.
        /// </summary>
        [Fact]
        public void StoredTokens_Online_TokenServiceExchangesToken_ToMarkets()
        {
            var oldToken = AppHarness.VelvizaJwt("buyer-8");
            device.SignedInBefore(AppHarness.Jwt("msal-user"), oldToken);

            var printed = Printed(() =>
            {
                using var tokenService = TokenServer.Start(FreshIOC.Container.Resolve<Common.Interfaces.IAppSettings>().OblaDorBaseUrl);
                device.Start();
                AppHarness.Shows<MarketsPageModel>();
            });

            Assert.Contains("[token service] POST /token: 200 for msal-user", printed);
            var jwtManager = FreshIOC.Container.Resolve<IJwtManager>();
            var token = HeadlessPlatform.RunAsync(() => jwtManager.GetStoredVelvizaJWT()).GetAwaiter().GetResult();
            Assert.NotEqual(oldToken, token);
            Assert.Equal("msal-user", jwtManager.GetVelvizaJwtMetadata(token).BuyerId);
            Assert.Equal("msal-user", FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser.AppUserId);
        }

        [Fact]
        public void OfflineSignInFails_TokensCleared_Landing()
        {
            device.SignedInBefore(AppHarness.Jwt("msal-user"), null);

            device.Start(NetworkAccess.None);

            AppHarness.Shows<LandingPageModel>(40);
            Assert.Null(HeadlessPlatform.RunAsync(() => FreshIOC.Container.Resolve<IJwtManager>().GetStoredMsalJWT()).GetAwaiter().GetResult());
        }

        // The carousel advances every 3.5 s to its last screen; the push opt-in is asked at the first Landing only.
        [Fact]
        public void Carousel_Advances_AndPushOptInAskedOnce()
        {
            var first = Printed(() =>
            {
                device.Start();
                var landing = AppHarness.Shows<LandingPageModel>();
                HeadlessPlatform.WaitUntil(() => landing.Position == 3, TimeSpan.FromSeconds(20));
                HeadlessPlatform.WaitIdle(4000);
                Assert.Equal(3, landing.Position);
            });
            var second = Printed(() =>
            {
                device.Start();
                AppHarness.Shows<LandingPageModel>();
            });

            Assert.Single(first.Split('\n'), line => line.StartsWith("[onesignal] push permission"));
            Assert.DoesNotContain("[onesignal] push permission", second);
        }

        // Sign in and activate account run up to MSAL's interactive call, which needs a device web view.
        [Fact]
        public void SignInAndActivate_StopAtMsalsInteractiveSignIn()
        {
            device.Start();
            var landing = AppHarness.Shows<LandingPageModel>();

            AppHarness.Tap(landing.SignInCommand);
            AppHarness.Tap(landing.SignUpCommand);

            var alerts = AppHarness.Alerts();
            Assert.Equal(2, alerts.Length);
            Assert.All(alerts, alert => Assert.StartsWith("Error: To enable the embedded webview", alert));
            Assert.IsType<LandingPageModel>(Screen.CurrentPage.BindingContext);
        }

        [Fact]
        public void SignInAndActivate_NoInternet_Alerts()
        {
            device.Start();
            var landing = AppHarness.Shows<LandingPageModel>();
            Connectivity.HostReport(NetworkAccess.None);

            AppHarness.Tap(landing.SignInCommand);
            AppHarness.Tap(landing.SignUpCommand);
            AppHarness.Tap(landing.AnonymousSignInCommand);

            Assert.Equal(new[] { NoInternet, NoInternet, NoInternet }, AppHarness.Alerts());
            Assert.IsType<LandingPageModel>(Screen.CurrentPage.BindingContext);
        }

        [Fact]
        public void SignInAndActivate_StorageFull_Alerts()
        {
            device.Start();
            var landing = AppHarness.Shows<LandingPageModel>();
            ChangeFlags($$"""{"minimum-storage-bytes": {{FreeBytes() * 2}}}""");

            AppHarness.Tap(landing.SignInCommand);
            AppHarness.Tap(landing.SignUpCommand);
            AppHarness.Tap(landing.AnonymousSignInCommand);

            Assert.Equal(new[] { StorageFull, StorageFull, StorageFull }, AppHarness.Alerts());
            Assert.IsType<LandingPageModel>(Screen.CurrentPage.BindingContext);
        }

        // Continue as guest: anonymous sign-in, then the markets page with the server's markets.
        [Fact]
        public void ContinueAsGuest_ShowsTheMarkets()
        {
            device.Serve("Market", Market(1, "Atlanta Spring"));

            var markets = Guest();

            Assert.True(FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser.IsAnonymous);
            HeadlessPlatform.WaitUntil(() => MarketNames(markets).Length > 0, TimeSpan.FromSeconds(10));
            Assert.Equal(new[] { "Atlanta Spring" }, MarketNames(markets));
        }

        // Sign out from the menu; a guest going to sign in is signed out to Landing.
        [Fact]
        public void SignOutFromTheMenu_Landing()
        {
            var markets = Guest();

            AppHarness.Tap(Menu(markets).SignOutCommand);

            AppHarness.Shows<LandingPageModel>();
            Assert.Null(FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser);
        }

        [Fact]
        public void GuestTapsLogIn_Landing_ThenSignIn()
        {
            var markets = Guest();

            AppHarness.Tap(markets.LoginTappedCommand);

            var landing = AppHarness.Shows<LandingPageModel>();
            Assert.Null(FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser);
            AppHarness.Tap(landing.SignInCommand);
            Assert.StartsWith("Error: To enable the embedded webview", AppHarness.Alerts().Single());
        }

        // Sleep pauses sync (nothing comes in, even when the network comes back), resume brings the server's changes;
        // the network regained reconnects; a client reset (development tools) signs out.
        [Fact]
        public void SleepResume_Reconnect_ClientReset()
        {
            device.Flags("""{"menu-options": true}""");
            device.Serve("Market", Market(1, "Atlanta Spring"));
            var markets = Guest();
            HeadlessPlatform.WaitUntil(() => MarketNames(markets).Length == 1, TimeSpan.FromSeconds(10));

            HeadlessPlatform.Run(() => device.App.SendSleep());
            device.Serve("Market", Market(1, "Atlanta Spring"), Market(2, "Dallas Summer"));
            Connectivity.HostReport(NetworkAccess.Internet);
            HeadlessPlatform.WaitIdle(1000);
            Assert.Equal(new[] { "Atlanta Spring" }, MarketNames(markets));
            HeadlessPlatform.Run(() => device.App.SendResume());
            HeadlessPlatform.WaitUntil(() => MarketNames(markets).Length == 2, TimeSpan.FromSeconds(10));

            device.Serve("Market", Market(1, "Atlanta Spring"), Market(2, "Dallas Summer"), Market(3, "Las Vegas Winter"));
            Connectivity.HostReport(NetworkAccess.None);
            Connectivity.HostReport(NetworkAccess.Internet);
            HeadlessPlatform.WaitUntil(() => MarketNames(markets).Length == 3, TimeSpan.FromSeconds(10));
            Assert.Equal(new[] { "Atlanta Spring", "Dallas Summer", "Las Vegas Winter" }, MarketNames(markets));

            AppHarness.Tap(Menu(markets).ShowDevelopmentToolsCommand);
            AppHarness.Tap(AppHarness.Shows<DevelopmentToolsPageModel>().SimulateClientResetCommand);

            AppHarness.Shows<LandingPageModel>();
            Assert.Contains(AppHarness.Alerts(), alert => alert.StartsWith("This Will Be Quick!"));
            Assert.Null(FreshIOC.Container.Resolve<IAppStateManager>().CurrentSignedInUser);
        }
    }
}
