/*
 * Exercises the app's realm-backed data service end to end against a sync server that is just a
 * temporary folder holding one JSON array file per collection. Each test fills that folder, starts
 * a RealmDataService whose collaborators are fakes, signs in anonymously or with a token, and then
 * checks either what the local realm now answers or what the service wrote back into a server
 * file. Most tests run inside HeadlessPlatform.RunAsync so the service's data calls happen on the
 * main loop; one test steps off it on purpose. The fields are per instance, and xUnit builds a new
 * instance for each fact, so every test gets its own server folder, app id and buyer. Fake answers
 * every interface the service needs through DispatchProxy, and its Stored helper keeps secure
 * storage in a dictionary that later starts in the same test can read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using PriroNia.Common.Constants;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Services;
using PriroNia.DataStorage.Exceptions;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.RealmData.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>RealmDataService as the app calls it, on the main loop, over a server folder each test writes.</summary>
    [Collection("App")]
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// Both are 24-hex ObjectId strings that tie the served documents together: the brand's
        /// _exhibitor_id points at Exhibitor, and ExhibitorInfo's _brand_id points back at Brand.
        /// </summary>
        const string Exhibitor = "6650000000000000000000e1", Brand = "6650000000000000000000b1";
        /// <summary>
        /// Serve writes into this folder and Served reads from it, so a test sees exactly what it
        /// served plus whatever the service uploaded.
        /// </summary>
        readonly string server = Directory.CreateTempSubdirectory("prironia-server").FullName;
        /// <summary>
        /// A unique app id keeps each test's local realm files and current app user apart from
        /// every other test's.
        /// </summary>
        readonly string appId = "test-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Passed to LoginAsync as the user id when a token is used, and expected back as the
        /// _partition of uploaded plan documents.
        /// </summary>
        readonly string buyer = "buyer-" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Stands for the device's secure storage; Start falls back to it, so a second start in the
        /// same test finds the token saved by the first.
        /// </summary>
        readonly Dictionary<string, object> secureStorage = new Dictionary<string, object>();
        /// <summary>
        /// alerts gets the first argument of every dialog call; interactions gets each name passed
        /// to StartInteraction, which the reset tests poll.
        /// </summary>
        readonly List<string> alerts = new List<string>(), interactions = new List<string>();

        public SyncTests()
        {
            // Forms must be initialised before the service is built, and internet is reported so
            // the service attempts to sync.
            Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
            Connectivity.HostReport(NetworkAccess.Internet);
            Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", server);
        }

        public void Dispose()
        {
            // Undoes the constructor's connectivity report and server variable so they don't leak
            // into the next test in the collection.
            Connectivity.HostReport(null);
            Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", null);
        }

        /// <summary>A date as MongoDB.Bson writes a DateTimeOffset: [ticks, offset minutes].</summary>
        static string Date(int days) => $"[{DateTime.UtcNow.AddDays(days).Ticks}, 0]";

        /// <summary>
        /// The id is appended to a fixed hex prefix for _id and also written as marketId. Example:
        /// fromDays -1 and toDays 2 give a cycle running from yesterday to two days ahead, which
        /// counts as active.
        /// </summary>
        static string Market(int id, string name, int fromDays, int toDays) =>
            $$"""{"_id": {"$oid": "66500000000000000000000{{id}}"}, "marketId": {{id}}, "name": "{{name}}", "cycleFromDate": {{Date(fromDays)}}, "cycleToDate": {{Date(toDays)}}}""";

        /// <summary>Market 7: one brand shown by one exhibitor with a showroom on floor map F1, its filters, location and channel; and a brand of market 8.</summary>
        void ServeMarket7()
        {
            // The cycle runs from yesterday to tomorrow, so market 7 is active at sign-in.
            Serve("Market", Market(7, "Atlanta", -1, 1));
            // The second brand belongs to market 8; the sync test's last assertion uses it to show
            // that only market 7's brands arrive.
            Serve("Brand", $$$"""{"_id": {"$oid": "{{{Brand}}}"}, "marketId": 7, "name": "Acme", "_exhibitor_id": {"$oid": "{{{Exhibitor}}}"}}""",
                """{"_id": {"$oid": "6650000000000000000000b2"}, "marketId": 8, "name": "Elsewhere"}""");
            // The single showroom on floor map F1, room 1200, is what
            // GetExhibitorInfoByFloorMapId("F1", 7) must return.
            Serve("ExhibitorInfo", $$"""{"_id": {"$oid": "{{Exhibitor}}"}, "marketId": 7, "exhibitorCoreBrandId": "CORE-1", "_brand_id": {"$oid": "{{Brand}}"}, "showrooms": [{"floorMapId": "F1", "roomId": "1200"}]}""");
            Serve("ExhibitorFilters", """{"_id": {"$oid": "6650000000000000000000f1"}, "marketId": 7, "styles": {"displayName": "Styles", "items": ["Boho", "Coastal"]}}""");
            Serve("Location", """{"_id": {"$oid": "6650000000000000000000a1"}, "marketId": 7}""");
            Serve("Channel", """{"_id": {"$oid": "6650000000000000000000c1"}, "marketId": 7, "channelName": "Gift"}""");
        }

        /// <summary>
        /// The collection's file is overwritten, not appended to, so serving a collection again
        /// replaces its documents; the refresh test relies on this.
        /// </summary>
        void Serve(string collection, params string[] documents) => File.WriteAllText(Path.Combine(server, collection + ".json"), "[" + string.Join(",\n", documents) + "]");

        /// <summary>
        /// Parsing the file as a BsonArray turns extended-JSON such as $oid into ObjectId values,
        /// so uploaded ids can be compared with ObjectId.Parse.
        /// </summary>
        BsonArray Served(string collection) => BsonSerializer.Deserialize<BsonArray>(File.ReadAllText(Path.Combine(server, collection + ".json")));

        /// <summary>A start of the app's data layer, as Startup builds it; the secure storage is the device's, kept across starts.</summary>
        RealmDataService Start(string app = null, Dictionary<string, object> storage = null)
        {
            storage ??= secureStorage;
            // The handler returns null, so Fake supplies the return type's default after the
            // interaction name has been recorded.
            var logging = Fake.Of<IExternalLoggingService>((m, a) => { if (m.Name == "StartInteraction") interactions.Add((string)a[0]); return null; });
            var profiler = Fake.Of<ITimeProfilerService>();
            // Settings answer only the app id and the refresh function name, and every other
            // setting is null. The same logging and profiler instances are shared with the
            // subscription provider and the connectivity service.
            return new RealmDataService(
                Fake.Of<IAppSettings>((m, a) => m.Name == "get_DataServiceAppId" ? app ?? appId : m.Name == "get_RefreshFunctionName" ? "refreshMarkets" : null),
                logging, Fake.Of<IDialogService>((m, a) => { alerts.Add((string)a[0]); return null; }), Fake.Of<IAppServices>(), Fake.Of<IServiceResolver>(),
                Fake.Of<IPhotoAlbumService>(), Fake.Of<ISecureStorage>((m, a) => Fake.Stored(storage, m, a)), new RealmDataSubscriptionProvider(logging, profiler),
                profiler, new UserPreferences(), Fake.Of<IInternetOutageHelper>(), new ConnectivityService(profiler, logging));
        }

        /// <summary>
        /// Initialize has to run before LoginAsync. A null jwt also passes a null user id, which is
        /// the guest path the first test asserts.
        /// </summary>
        async Task<RealmDataService> SignInAsync(string jwt = null, string app = null, Dictionary<string, object> storage = null)
        {
            var data = Start(app, storage);
            await data.Initialize();
            (storage ?? secureStorage)["IdentityServerLoginToken"] = jwt;
            // Besides the token and user id, LoginAsync takes two flags; the second-start test
            // passes them the other way round.
            await data.LoginAsync(jwt, jwt == null ? null : buyer, true, false, CancellationToken.None);
            return data;
        }

        /// <summary>
        /// Polls up to 200 times at 25 ms, about five seconds, then asserts once more, so a
        /// condition that never holds fails instead of hanging.
        /// </summary>
        static async Task WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                await Task.Delay(25);
            }

            Assert.True(condition());
        }

        [Fact]
        public Task AnonymousLogin_BringsTheActiveMarketsFromTheServer_AndRefreshBringsTheirChanges() => HeadlessPlatform.RunAsync(async () =>
        {
            // Market 2 ended 390 days ago, so only Spring Market is expected among the active
            // markets.
            Serve("Market", Market(1, "Spring Market", -1, 2), Market(2, "Last Year", -400, -390));

            var data = await SignInAsync();

            Assert.True(data.IsLoggedIn() && data.IsUserSignedInAsGuest());
            Assert.Equal(new[] { "Spring Market" }, data.GetBuyerMarketService().GetActiveMarkets(null).Select(m => m.Market.Name));
            // The renamed market replaces the served file; only RefreshMarketsAsync can bring the
            // new name into the realm.
            Serve("Market", Market(1, "Spring Market 2025", -1, 2));
            await data.RefreshMarketsAsync();
            Assert.Equal("Spring Market 2025", data.GetBuyerMarketService().GetActiveMarkets(null).Single().Market.Name);
        });

        [Fact]
        public Task MarketDataSync_BringsThatMarketsBrandsShowroomsAndFilters() => HeadlessPlatform.RunAsync(async () =>
        {
            ServeMarket7();
            var data = await SignInAsync();
            // Login brings markets only; a market's brands stay empty until that market is
            // synchronised.
            Assert.Empty(data.GetBrandService().GetBrands(7));

            await data.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);

            var brand = Assert.Single(data.GetBrandService().GetBrands(7));
            Assert.Equal(("Acme", "CORE-1"), (brand.Name, brand.ShownBy.ExhibitorCoreBrandId));
            Assert.Equal("1200", data.GetBrandService().GetExhibitorInfoByFloorMapId("F1", 7).Showrooms.Single().RoomId);
            Assert.Equal(new[] { "Boho", "Coastal" }, data.GetFilteringService().GetStyles(7).Items);
            Assert.Equal(7, data.GetLocationService().GetMarketLocation(7).MarketId);
            Assert.Equal("Gift", data.GetChannelService().GetMarketChannel(7).ChannelName);
            Assert.Empty(data.GetBrandService().GetBrands(8));
        });

        [Fact]
        public Task BrandAddedToTheMarketPlan_ReachesTheServer() => HeadlessPlatform.RunAsync(async () =>
        {
            ServeMarket7();
            var data = await SignInAsync(AppHarness.Jwt(buyer));
            Assert.False(data.IsUserSignedInAsGuest());
            await data.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);

            // The served brand has an exhibitor, so planning it returns a record.
            Assert.NotNull(data.GetMarketPlanService().AddBrandToMarketPlan(buyer, 7, data.GetBrandService().GetBrands(7).Single()));
            // A brand no exhibitor shows has no exhibitor record to plan: nothing is added.
            Assert.Null(data.GetMarketPlanService().AddBrandToMarketPlan(buyer, 7, new EvsaVia.OblaDor.Shared.Realm.Brand.Brand { MarketId = 7 }));

            // Single also proves that the refused brand uploaded nothing.
            var plan = Served("MarketPlan").Single();
            Assert.Equal((buyer, 7), (plan["_partition"].AsString, plan["marketId"].AsInt32));
            Assert.Equal(ObjectId.Parse(Exhibitor), plan["_exhibitor_id"]);

            await data.LogoutAsync();
            Assert.False(data.IsLoggedIn());
            // A fresh App for the same id having no current user shows logout removed the user,
            // not just local state.
            Assert.Null(Realms.Sync.App.Create(new Realms.Sync.AppConfiguration(appId)).CurrentUser);
        });

        [Fact]
        public async Task DataCallsOffTheMainThread_AreRefused_ButABackgroundRealmIsHandedOut()
        {
            ServeMarket7();
            // Sign-in and sync run on the main loop; once it returns, the rest of the test runs
            // off it.
            var data = await HeadlessPlatform.RunAsync(async () =>
            {
                var data = await SignInAsync();
                await data.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);
                return data;
            });

            // Off the main loop, service getters throw and sync is cancelled rather than run.
            Assert.Throws<DataStorageThreadException>(() => data.GetBrandService());
            await Assert.ThrowsAsync<OperationCanceledException>(() => data.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None));
            // The background source is disposable and is released when the test ends.
            using var background = data.GetBackgroundDataSource();
            Assert.True(background.IsForBackgroundThread);
            Assert.Equal("Acme", background.All<EvsaVia.OblaDor.Shared.Realm.Brand.Brand>().Single(b => b.MarketId == 7).Name);
        }

        [Fact]
        public Task ShowroomNote_SavedOnOneDevice_IsReadBackThereAndOnAnother() => HeadlessPlatform.RunAsync(async () =>
        {
            ServeMarket7();
            var data = await SignInAsync(AppHarness.Jwt(buyer));
            await data.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);
            var showrooms = data.GetShowroomService();

            Assert.True(showrooms.SaveShowroomNote(buyer, data.GetBrandService().GetBrands(7).Single(), "Bring the spring samples"));
            Assert.Equal("Bring the spring samples", showrooms.GetShowroomNote(data.GetBrandService().GetBrands(7).Single()));

            // The second device has its own app id and an empty storage, so its realm and user are
            // separate, and the note can only reach it through the shared server folder.
            var other = await SignInAsync(AppHarness.Jwt(buyer), "other-" + appId, new Dictionary<string, object>());
            await other.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);
            Assert.Equal("Bring the spring samples", other.GetShowroomService().GetShowroomNote(other.GetBrandService().GetBrands(7).Single()));
        });

        [Fact]
        public Task SecondStartWithoutInternet_ReopensTheLocalRealmAndTheSignedInUser() => HeadlessPlatform.RunAsync(async () =>
        {
            ServeMarket7();
            var first = await SignInAsync(AppHarness.Jwt(buyer));
            await first.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);
            // The process ends: its realm closes. The server can't be reached at the next start.
            ((IDisposable)typeof(RealmDataService).GetField("dataSourceForMainThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(first)).Dispose();
            Connectivity.HostReport(NetworkAccess.None);
            // With no network and no server variable, anything the next start finds must come from
            // local files.
            Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", null);

            // Start and Initialize alone, without sign-in, must already restore the user saved by
            // the first start.
            var data = Start();
            await data.Initialize();
            Assert.Equal(buyer, data.GetUserId());
            Assert.Equal(buyer, Realms.Sync.App.Create(new Realms.Sync.AppConfiguration(appId)).CurrentUser.Id);
            // The stored token is reused, as the app would do at launch.
            await data.LoginAsync((string)secureStorage["IdentityServerLoginToken"], buyer, false, true, null);

            Assert.True(data.IsLoggedIn() && !data.IsUserSignedInAsGuest());
            Assert.True(data.IsMarketDataSynchronizedOnMainThread(7));
            Assert.Equal("CORE-1", data.GetBrandService().GetBrands(7).Single().ShownBy.ExhibitorCoreBrandId);
        });

        [Fact]
        public Task SimulatedClientReset_ReachesClientResetInitiated_WhichSignsOut_AndTheRealmIsDeleted() => HeadlessPlatform.RunAsync(async () =>
        {
            var data = await SignInAsync();
            var resets = 0;
            // The handler counts calls and signs out; the test then expects one call and no local
            // flex realm files left.
            data.ClientResetInitiatedAsync += async (sender, e) => { resets++; await data.LogoutAsync(); };

            data.SimulateClientReset();

            await WaitFor(() => interactions.Contains(ExternalLoggingConstants.ManualClientResetCompleted));
            Assert.Equal(1, resets);
            // A dialog showing this text is expected during the reset.
            Assert.Contains("This Will Be Quick!", alerts);
            Assert.DoesNotContain(ExternalLoggingConstants.ManualClientResetFailed, interactions);
            Assert.Empty(Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriroNia", "mongodb-realm", appId), "flex-*", SearchOption.AllDirectories));
        });

        [Fact]
        public Task ServerWithoutTheRealmsHistory_ResetsTheClientThroughTheManualRecoveryHandler() => HeadlessPlatform.RunAsync(async () =>
        {
            var data = await SignInAsync();
            var resets = 0;
            data.ClientResetInitiatedAsync += async (sender, e) => { resets++; await data.LogoutAsync(); };
            // An empty new server folder has none of this realm's history, so the next sync has to
            // fall back to a client reset.
            Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", Directory.CreateTempSubdirectory("prironia-other-server").FullName);

            await data.RefreshMarketsAsync();

            await WaitFor(() => interactions.Contains(ExternalLoggingConstants.ManualClientResetCompleted));
            Assert.Equal(1, resets);
            Assert.False(data.IsLoggedIn());
        });
    }

    /// <summary>An interface answered by a handler; what it leaves (null) gets the return type's default, a fake for an interface.</summary>
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// May be null, in which case every call gets its return type's default.
        /// </summary>
        Func<MethodInfo, object[], object> handler;

        public static T Of<T>(Func<MethodInfo, object[], object> handler = null)
        {
            // DispatchProxy builds the instance itself, so the handler is attached afterwards
            // through a cast.
            var fake = Create<T, Fake>();
            ((Fake)(object)fake).handler = handler;
            return fake;
        }

        /// <summary>SetX/GetX/RemoveX over a dictionary, as a secure storage keeps values.</summary>
        public static object Stored(Dictionary<string, object> values, MethodInfo method, object[] args) => method.Name[..3] switch
        {
            "Set" => Task.FromResult(values[method.Name[3..]] = args[0]),
            "Get" => Task.FromResult((string)values.GetValueOrDefault(method.Name[3..])),
            "Rem" => values.Remove(method.Name[6..]),
            _ => null,
        };

        /// <summary>
        /// The handler wins when it returns non-null or the method is void; otherwise a plain Task
        /// completes at once and a Task&lt;T&gt; completes with T's default. Example: a dialog call
        /// returning Task&lt;bool&gt; gets null from its handler, so it returns a finished Task
        /// whose result is false.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            var type = method.ReturnType;
            var result = handler?.Invoke(method, args);
            if (result != null || type == typeof(void))
            {
                return result;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GetGenericArguments()[0];
                // T is only known at run time, so Task.FromResult is closed over it by reflection.
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner).Invoke(null, new[] { Default(inner) });
            }

            return Default(type);
        }

        /// <summary>
        /// Interface results become handlerless fakes, so calls chained on them also get defaults.
        /// Value types come back zeroed, and other classes come back null.
        /// </summary>
        static object Default(Type type) => type.IsInterface ? typeof(Fake).GetMethod(nameof(Of)).MakeGenericMethod(type).Invoke(null, new object[] { null })
            : type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}
