/*
 * Tests the app's own services as its startup registers them. Each test starts the app on a new
 * temporary device through AppHarness, so the FreshIOC container and the stored preferences start
 * empty. Most tests resolve a service from the container. The filtering and compatibility tests
 * build their service by hand: Fake.Of supplies the data source, and the container supplies the
 * other services. The QR test reads the BMP the service returns into gray pixels itself and hands
 * them to ZXing, so the payload is checked as a scanner would read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Category;
using EvsaVia.OblaDor.Shared.Realm.Location;
using FreshMvvm;
using PriroNia.Collections;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using AppVersion = PriroNia.Models.AppVersion;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>
    /// 003's own services as Startup registers them: each test starts the app on a new device (AppHarness) and
    /// resolves the service from FreshIOC, or builds it with the container's other services where a test gives it
    /// its data (the visited brands, the store's version).
    /// </summary>
    [Collection("App")]
    public class AppServicesTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this starts a fresh app before every test;
        /// the shared "App" collection keeps these tests from running in parallel over the static
        /// container and environment variables.
        /// </summary>
        public AppServicesTests() => new AppHarness().Start();

        static T Resolve<T>() where T : class => FreshIOC.Container.Resolve<T>();

        // FilteringHelperService

        static VisitedBrand Brand(string name, string building = "B1", string floor = "1", string[] styles = null,
            string[] prices = null, string[] categories = null, bool visited = false, bool isNew = false) =>
            new VisitedBrand(null, null)
            {
                Name = name,
                Showrooms = new List<ShowroomLocation> { new ShowroomLocation { BuildingId = building, Floor = floor } },
                Styles = styles,
                PricePoints = prices,
                Categories = categories ?? new string[0],
                VisitedDate = visited ? DateTimeOffset.UtcNow : null,
                IsNewToMarket = isNew,
            };

        /// <summary>The filtering service as Startup registers it, over a market whose visited brands are the given ones.</summary>
        static FilteringHelperService Filtering(params VisitedBrand[] brands)
        {
            // The fake answers GetVisitedBrands with the given brands and returns null for any
            // other member.
            var visited = Fake.Of<IVisitedBrandService>((m, a) => m.Name == nameof(IVisitedBrandService.GetVisitedBrands) ? brands.ToList() : null);
            // The data service hands out that fake, so the filtering service sees exactly the
            // brands passed in.
            var data = Fake.Of<IDataService>((m, a) => m.Name == nameof(IDataService.GetVisitedBrandService) ? visited : null);
            return new FilteringHelperService(data, Resolve<IAnalyticsService>(), Resolve<IExternalLoggingService>());
        }

        /// <summary>
        /// Every name becomes a ticked item in Original, which is the list the filter reads the
        /// choices from.
        /// </summary>
        static FilterSelections Selected(params string[] names) =>
            new FilterSelections { Original = names.Select(n => new SelectableFilterItem { DisplayName = n, IsSelected = true }).ToList() };

        /// <summary>
        /// Sorted, so the assertions do not depend on the order FilterBrands returns.
        /// </summary>
        static string[] Names(IEnumerable<VisitedBrand> brands) => brands.Select(b => b.Name).OrderBy(n => n).ToArray();

        [Fact]
        public void Filtering_Search_MatchesNamesCaseInsensitively_FromTwoCharacters()
        {
            var filtering = Filtering(Brand("Fabric Co"), Brand("Abbey Lane"), Brand("Coastal"));

            filtering.SearchString = "AB";
            // "AB" matches "Abbey Lane" and the "ab" inside "Fabric Co" but not "Coastal": a
            // case-insensitive substring match.
            Assert.Equal(new[] { "Abbey Lane", "Fabric Co" }, Names(filtering.FilterBrands(7)));

            filtering.SearchString = "f";
            // With one character the search is not applied: "f" would match only "Fabric Co", yet
            // all three brands come back.
            Assert.Equal(3, filtering.FilterBrands(7).Count);
        }

        [Fact]
        public void Filtering_Selections_AnyChoiceWithinAFilter_AllFiltersTogether_UntilCleared()
        {
            var filtering = Filtering(
                Brand("Both styles", styles: new[] { "Boho", "Coastal" }, prices: new[] { "$$" }),
                Brand("Coastal cheap", styles: new[] { "Coastal" }, prices: new[] { "$" }),
                Brand("Modern", styles: new[] { "Modern" }, prices: new[] { "$$" }),
                Brand("No styles", prices: new[] { "$$" }),
                Brand("Boho unvisited", styles: new[] { "Boho" }, prices: new[] { "$$" }, visited: false),
                Brand("Boho visited new", styles: new[] { "Boho" }, prices: new[] { "$$" }, visited: true, isNew: true));

            filtering.SelectedStyles = Selected("Boho", "Coastal");
            // Either style is enough, so "Modern" and "No styles" drop out.
            Assert.Equal(new[] { "Boho unvisited", "Boho visited new", "Both styles", "Coastal cheap" }, Names(filtering.FilterBrands(7)));

            filtering.SelectedPricePoints = Selected("$$");
            // Price points combine with styles as AND, so "Coastal cheap", priced only "$", drops
            // out.
            Assert.Equal(new[] { "Boho unvisited", "Boho visited new", "Both styles" }, Names(filtering.FilterBrands(7)));

            filtering.FilteredBrandFilterState = FilteredState.False;
            // False keeps only brands with no VisitedDate; "Both styles" stays because Brand
            // defaults visited to false.
            Assert.Equal(new[] { "Boho unvisited", "Both styles" }, Names(filtering.FilterBrands(7)));

            filtering.FilteredBrandFilterState = FilteredState.True;
            filtering.FilteredBrandIsNewFilterState = FilteredState.True;
            // Visited and new together leave the one brand that has both.
            Assert.Equal(new[] { "Boho visited new" }, Names(filtering.FilterBrands(7)));

            filtering.ClearFilterPillData();
            // Clearing drops every selection and state at once, so all six brands return.
            Assert.Equal(6, filtering.FilterBrands(7).Count);
        }

        [Fact]
        public void Filtering_Locations_WholeBuildingOrTickedFloors()
        {
            var twoBuildings = Brand("B1 floor 1, B2 floor 3");
            // This brand has showrooms in two buildings, so it tests a match on either location.
            twoBuildings.Showrooms.Add(new ShowroomLocation { BuildingId = "B2", Floor = "3" });
            var filtering = Filtering(Brand("B1 floor 1"), Brand("B1 floor 3", floor: "3"), Brand("B2 floor 1", building: "B2"), twoBuildings);
            // Builds one building's group of floor items with the given selection state.
            ObservableGroupCollection<string, SelectableLocationItem> Building(string id, SelectionState state, params (string floor, bool ticked)[] floors) =>
                new ObservableGroupCollection<string, SelectableLocationItem>(floors
                    .Select(f => new SelectableLocationItem { Building = id, FloorInformation = new Floor { Number = f.floor }, IsSelected = f.ticked })
                    .GroupBy(_ => id).Single()) { SelectedState = state };

            filtering.SelectedLocations.Markets.Add(Building("B1", SelectionState.SomeSelected, ("1", false), ("3", true)));
            // With SomeSelected only ticked floors count: B1 floor 3 matches, while the
            // two-building brand's B1 floor 1 is unticked and its B2 floor is outside B1.
            Assert.Equal(new[] { "B1 floor 3" }, Names(filtering.FilterBrands(7)));

            filtering.SelectedLocations.Markets[0].SelectedState = SelectionState.AllSelected;
            // With AllSelected the floor ticks are ignored and any showroom in B1 matches; "B2
            // floor 1" still drops out.
            Assert.Equal(new[] { "B1 floor 1", "B1 floor 1, B2 floor 3", "B1 floor 3" }, Names(filtering.FilterBrands(7)));
        }

        [Fact]
        public void Filtering_Categories_MatchTheTickedSubcategoriesNames()
        {
            var filtering = Filtering(Brand("Lamps", categories: new[] { "Lighting" }), Brand("Rugs", categories: new[] { "Rugs", "Lighting" }), Brand("Tables", categories: new[] { "Furniture" }));
            var items = new[] { ("Lighting", true), ("Furniture", false) }
                .Select(c => new SelectableCategory { CategoryName = "Home", SubCategory = new CategoryLevel3 { CategoryName = "Home", DisplayName = c.Item1 }, IsSelected = c.Item2 });

            filtering.SelectedCategories.Markets.Add(new ObservableGroupCollection<string, SelectableCategory>(items.GroupBy(_ => "Home").Single()) { SelectedState = SelectionState.SomeSelected });

            // Brands match on the DisplayName of ticked subcategories: "Lighting" is ticked, so
            // "Tables" (Furniture, unticked) drops out.
            Assert.Equal(new[] { "Lamps", "Rugs" }, Names(filtering.FilterBrands(7)));
        }

        // AppCompatibilityChecker

        /// <summary>The checker as Startup registers it, with the platform's outage helper, against a store answering as given.</summary>
        static Task<StartupResult> Check(string installed, Func<AppVersion> store)
        {
            // The installed version comes from the property getter. The store version runs on
            // Task.Run, so an exception the func throws reaches the checker as a faulted task, not
            // at call time.
            var versions = Fake.Of<IAppVersionService>((m, a) => m.Name switch
            {
                "get_InstalledAppVersion" => new AppVersion("app", Version.Parse(installed), null),
                nameof(IAppVersionService.GetAppStoreVersion) => Task.Run(store),
                _ => null,
            });
            // The outage helper comes from the container, so the checker decides what counts as
            // offline as the app does.
            return new AppCompatibilityChecker(versions, Resolve<IInternetOutageHelper>()).Check();
        }

        static AppVersion Store(string version) => new AppVersion("app", Version.Parse(version), null);

        [Fact]
        public async Task Compatibility_StoreVersionNewerThanInstalled_IsIncompatible_ComparedNumerically()
        {
            var newer = await Check("2.9", () => Store("2.10"));
            Assert.False(newer.IsAppCompatible);
            // Versions compare numerically: 2.10 is newer than 2.9 (minor 10 > 9), although as
            // text "2.10" sorts before "2.9". The store's version is reported as the minimum
            // required.
            Assert.Equal(new Version(2, 10), newer.MinimumRequiredVersion);

            Assert.True((await Check("2.10", () => Store("2.10"))).IsAppCompatible);
            // A store version equal to or older than the installed one is compatible.
            Assert.True((await Check("2.10", () => Store("2.9"))).IsAppCompatible);
        }

        [Fact]
        public async Task Compatibility_NoStoreVersionOrOffline_IsCompatible_OtherFailures_AreNot()
        {
            // A null store version is compatible.
            Assert.True((await Check("1.0", () => null)).IsAppCompatible);

            var offline = await Check("1.0", () => throw new HttpRequestException(HttpRequestError.NameResolutionError));
            Assert.True(offline.IsAppCompatible);
            // A name-resolution failure counts as no internet, and the app is still let through.
            Assert.False(offline.IsInternetAccessAvailable);

            var failed = await Check("1.0", () => throw new FormatException("No version found in the store listing."));
            Assert.False(failed.IsAppCompatible);
            Assert.True(failed.IsInternetAccessAvailable);
            // Any other failure blocks the app, counts as online, and keeps the exception for the
            // caller.
            Assert.IsType<FormatException>(failed.Exception);
        }

        // DeepLinkService

        [Fact]
        public void DeepLink_MarketAndBrandLinks_GiveTheirTargets()
        {
            var links = Resolve<IDeepLinkService>();

            var brand = links.ParseDeepLink("oblador://mobileapp.example/markets/7/brands/CORE-1");
            // A brand link gives the market id, the brand id and the market home tab.
            Assert.Equal((7, "CORE-1", TabbedViewIndices.MarketHomeViewIndex), (brand.MarketId, brand.ExhibitorCoreBrandId, brand.LandingPageTabIndex));

            var market = links.ParseDeepLink("oblador://mobileapp.example/markets/12/");
            // A market link with a trailing slash and no brand gives a null brand id.
            Assert.Equal((12, null), (market.MarketId, market.ExhibitorCoreBrandId));
        }

        /// <summary>
        /// These cover text that is not a link, the wrong scheme, the wrong host, a non-numeric
        /// market id, a segment other than brands, and brands with no id.
        /// </summary>
        [Theory]
        [InlineData("not a link")]
        [InlineData("https://mobileapp.example/markets/7")]
        [InlineData("oblador://elsewhere.example/markets/7")]
        [InlineData("oblador://mobileapp.example/markets/seven")]
        [InlineData("oblador://mobileapp.example/markets/7/shows/CORE-1")]
        [InlineData("oblador://mobileapp.example/markets/7/brands")]
        public void DeepLink_BadLink_IsRejected(string link) =>
            Assert.Throws<InvalidDeepLinkException>(() => Resolve<IDeepLinkService>().ParseDeepLink(link));

        // JwtManager

        [Fact]
        public async Task Jwt_StoresBothTokens_UntilCleared()
        {
            var jwts = Resolve<IJwtManager>();
            await jwts.SetStoredMsalJWT("msal-token");
            await jwts.SetStoredVelvizaJWT("velviza-token");

            Assert.Equal("msal-token", await jwts.GetStoredMsalJWT());
            Assert.Equal("velviza-token", await jwts.GetStoredVelvizaJWT());

            // ClearAllJwts is synchronous; both stored tokens read back null right after it.
            jwts.ClearAllJwts();
            Assert.Null(await jwts.GetStoredMsalJWT());
            Assert.Null(await jwts.GetStoredVelvizaJWT());
        }

        [Fact]
        public void Jwt_Metadata_ReadsTheTokensClaims_WithItsExpiry()
        {
            // Expiry one hour ahead, in Unix seconds; the harness token carries only sub and exp.
            var expires = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            var token = AppHarness.Jwt("buyer-1", expires);

            var velviza = Resolve<IJwtManager>().GetVelvizaJwtMetadata(token);
            // Exp is read back as the string of those seconds.
            Assert.Equal((expires.ToString(), "buyer-1"), (velviza.Exp, velviza.Sub));
            // With no aud claim, Aud is empty rather than null.
            Assert.Empty(velviza.Aud);

            var msal = Resolve<IJwtManager>().GetMsalJwtMetadata(token);
            // The MSAL metadata has a null Email when the token has no email claim.
            Assert.Equal((expires.ToString(), "buyer-1", null), (msal.Exp, msal.Sub, msal.Email));
        }

        // InAppReviewService

        static bool[] Uses(ReviewPromptType type, int count) =>
            Enumerable.Range(0, count).Select(_ => Resolve<IInAppReviewService>().ShouldPromptForReview(type)).ToArray();

        [Fact]
        public void Review_SearchPromptsOnEveryFifthUse_AtMostOnceADay()
        {
            // The service is resolved anew on each call, yet the count carries over, so the fifth
            // use prompts.
            Assert.Equal(new[] { false, false, false, false, true }, Uses(ReviewPromptType.SearchUsage, 5));
            // Uses six to ten fall on the same day as the prompt, so the tenth does not prompt.
            Assert.DoesNotContain(true, Uses(ReviewPromptType.SearchUsage, 5));

            Resolve<IUserPreferences>().EnjoyingAppPromptDateTimeUtc = DateTime.UtcNow.AddHours(-24);
            // With the last prompt moved back 24 hours, the fifth use of this batch (use fifteen)
            // prompts again.
            Assert.Equal(new[] { false, false, false, false, true }, Uses(ReviewPromptType.SearchUsage, 5));
        }

        [Fact]
        public void Review_PhotoPromptsOnTheTenthUse_UnlessPromptedMoreThanThreeTimesThisYear()
        {
            // Each result becomes its 1-based use number, or 0, and the zeros are dropped, so only
            // use ten prompts.
            Assert.Equal(new[] { 10 }, Uses(ReviewPromptType.PhotoUsage, 10).Select((prompt, i) => prompt ? i + 1 : 0).Where(n => n > 0));

            var preferences = Resolve<IUserPreferences>();
            preferences.EnjoyingAppPromptDateTimeUtc = DateTime.UtcNow.AddDays(-1);
            preferences.ReviewPromptCountPerYear = 4;
            // A prompt a day ago would allow another, but four prompts this year block all ten
            // uses.
            Assert.DoesNotContain(true, Uses(ReviewPromptType.PhotoUsage, 10));
        }

        // QrCodeService

        static BuyerMarket Registered(int badge, string account) =>
            new BuyerMarket(new Market { MarketId = 7, EventCode = "ATL24" }) { UserRegistration = new UserRegistration { BadgeId = badge, AccountName = account } };

        /// <summary>Reads the QR code in a bitmap (BMP bytes) with ZXing.</summary>
        static string Decode(byte[] bmp)
        {
            // These are the standard BMP header positions: pixel data offset at byte 10, width at
            // 18, height at 22 and bits per pixel at 28.
            int offset = BitConverter.ToInt32(bmp, 10), width = BitConverter.ToInt32(bmp, 18), height = BitConverter.ToInt32(bmp, 22), bits = BitConverter.ToInt16(bmp, 28);
            // Each row is padded to whole 4-byte words. For example, a width of 21 at 1 bit gives
            // (21 + 31) / 32 * 4 = 4 bytes.
            int stride = (width * bits + 31) / 32 * 4, rows = Math.Abs(height);
            var gray = new byte[width * rows];
            for (var y = 0; y < rows; y++)
                for (var x = 0; x < width; x++)
                {
                    // A positive height means rows are stored bottom-up, so screen row y is read
                    // from stored row rows - 1 - y.
                    var row = offset + (height > 0 ? rows - 1 - y : y) * stride;
                    // At 1 bit, pixel x is bit 7 - x % 8 of byte x / 8, scaled to 0 or 255.
                    // Otherwise the pixel's first byte, x * bits / 8, is used as its gray.
                    gray[y * width + x] = bits == 1 ? (byte)((bmp[row + x / 8] >> (7 - x % 8) & 1) * 255) : bmp[row + x * bits / 8];
                }
            // Returns null when ZXing finds no code.
            return new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(gray, width, rows, ZXing.RGBLuminanceSource.BitmapFormat.Gray8))?.Text;
        }

        [Fact]
        public void QrCode_OfARegistration_DecodesToBadgeEventAndNames()
        {
            var qr = Resolve<IQrCodeService>();
            var user = new User { FirstName = "Ada", LastName = "Byron" };

            // The payload joins badge, event code, first name, last name and account name with
            // '$'.
            Assert.Equal("12345$ATL24$Ada$Byron$Acme Stores", Decode(qr.GetMarketRegistrationQrCode(Registered(12345, "Acme Stores"), user)));
            // Only the account name differs, and the payload follows it.
            Assert.Equal("12345$ATL24$Ada$Byron$Acme Home", Decode(qr.GetMarketRegistrationQrCode(Registered(12345, "Acme Home"), user)));
            // A market with no registration yields an empty byte array, not an image.
            Assert.Empty(qr.GetMarketRegistrationQrCode(new BuyerMarket(new Market()), user));
        }

        // AppSettings

        [Fact]
        public void Settings_ReadTheEmbeddedFile_EveryKeyPresent()
        {
            var settings = Resolve<IAppSettings>();

            // Only string properties are checked; each one is read from the resolved settings.
            var missing = typeof(IAppSettings).GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(settings) == null).Select(p => p.Name);
            Assert.Empty(missing);
            Assert.True(new Uri(settings.OblaDorBaseUrl).IsLoopback);
            Assert.Equal("refreshMarkets", settings.RefreshFunctionName);
            Assert.Equal("LOCAL", settings.GetMeridianSettings("LOCAL").SiteCode);
            // Meridian settings are looked up by site code, and an unknown code gives null.
            Assert.Null(settings.GetMeridianSettings("ELSEWHERE"));
        }
    }
}
