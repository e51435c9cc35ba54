using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Events;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using PriroNia.ViewModels;
using Sharpnado.Tabs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xamarin.Forms.Xaml;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>
    /// Each page opens as the app navigates to it: resolved through FreshPageModelResolver with its page model and the
    /// data the app passes, its XAML loaded, on the main loop; each XAML view is made as the app makes it.
    /// </summary>
    [Collection("App")]
    public class PagesTests : IDisposable
    {
        static readonly Lazy<App> app = new Lazy<App>(Start);

        public PagesTests() => Connectivity.HostReport(NetworkAccess.Internet);

        public void Dispose() => Connectivity.HostReport(null);

        /// <summary>
        /// What MainActivity.OnCreate does: Forms.Init, its platform services (fakes here: they are 004's), Startup's
        /// registrations, then the app (its App.xaml resources). The camera service is a fake, so no licence check.
        /// </summary>
        static App Start()
        {
            Forms.Init(new Android.App.Activity(), null);
            Register<IAuthServiceHelper>();
            // The device's album hands back the photo asked for.
            FreshIOC.Container.Register(Fake.Of<IPhotoAlbumService>((method, args) =>
                method.Name == nameof(IPhotoAlbumService.RetrieveDetailPhoto) ? Task.FromResult(new Photo((string)args[0], 0)) : null));
            Register<IMeridianHelper>();
            Register<IAppServices>();
            Register<IKeyboardHelper>();
            Register<IStatusBarHelper>();
            Register<IAppVersionService>();
            Register<IInternetOutageHelper>();
            Register<IStorageManager>();
            Register<ICameraService>();
            var started = HeadlessPlatform.Run(() =>
            {
                Startup.Initialize();
                return new App();
            });
            // The server holds market 7 and one brand shown in it, by exhibitor CORE-1.
            var server = System.IO.Directory.CreateTempSubdirectory("prironia-pages").FullName;
            Serve(server, "Market", $$"""{"_id": {"$oid": "665000000000000000000007"}, "marketId": 7, "name": "Atlanta", "channelName": "Gift", "fromDate": {{Date(-1)}}, "toDate": {{Date(1)}}, "cycleFromDate": {{Date(-1)}}, "cycleToDate": {{Date(1)}}}""");
            Serve(server, "Brand", """{"_id": {"$oid": "6650000000000000000000b1"}, "marketId": 7, "name": "Acme", "_exhibitor_id": {"$oid": "6650000000000000000000e1"}}""");
            Serve(server, "ExhibitorInfo", """{"_id": {"$oid": "6650000000000000000000e1"}, "marketId": 7, "exhibitorCoreBrandId": "CORE-1", "_brand_id": {"$oid": "6650000000000000000000b1"}, "showrooms": [{"floorMapId": "F1", "roomId": "1200"}]}""");
            Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", server);
            try
            {
                // Guest mode, as the landing page's guest sign-in does; then the market is chosen, as the markets page does.
                HeadlessPlatform.RunAsync(async () =>
                {
                    await FreshIOC.Container.Resolve<IAuthService>().SignInAnonymouslyAsync(CancellationToken.None);
                    var data = FreshIOC.Container.Resolve<IDataService>();
                    market = data.GetBuyerMarketService().GetActiveMarkets(null).Single(m => m.MarketId == 7);
                    await data.SynchronizeMarketDataOnMainThreadAsync(7, true, CancellationToken.None);
                    FreshIOC.Container.Resolve<IAppStateManager>().SetCurrentMarket(market);
                    brand = data.GetBrandService().GetBrands(7).Single();
                }).GetAwaiter().GetResult();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PRIRONIA_SYNC_SERVER", null);
            }
            return started;
        }

        static BuyerMarket market;
        static Brand brand;

        static void Register<T>() where T : class => FreshIOC.Container.Register(Fake.Of<T>());

        /// <summary>A date as MongoDB.Bson writes a DateTimeOffset: [ticks, offset minutes].</summary>
        static string Date(int days) => $"[{DateTime.UtcNow.AddDays(days).Ticks}, 0]";

        static void Serve(string server, string collection, string document) =>
            System.IO.File.WriteAllText(System.IO.Path.Combine(server, collection + ".json"), "[" + document + "]");

        static BuyerMarket Market() => market;

        static Brand Brand() => brand;

        static BaseMarketPageNavigationArgs MarketArgs() => new BaseMarketPageNavigationArgs { BuyerMarket = Market(), Brand = Brand() };

        /// <summary>The brand directory of a market home, as the filter pages get it.</summary>
        static BrandDirectoryViewModel Directory() =>
            ((MarketHomeTabbedPageModel)Open("MarketHomeTabbedPageModel", MarketArgs()).BindingContext).BrandDirectoryViewModel;

        /// <summary>Each page model with the data the app passes it (see the PushPageModel calls).</summary>
        static readonly Dictionary<string, Func<object>> navigations = new Dictionary<string, Func<object>>
        {
            ["StartupPageModel"] = () => new StartupPageArgs { SuccessHandler = (s, r) => Task.CompletedTask },
            ["LandingPageModel"] = () => null,
            ["AppFlyoutPageModel"] = () => null,
            ["MarketsPageModel"] = () => null,
            ["MarketHomeTabbedPageModel"] = MarketArgs,
            ["MarketPastActivityPageModel"] = MarketArgs,
            ["ShowroomDetailsPageModel"] = MarketArgs,
            ["ShowroomGalleryPageModel"] = MarketArgs,
            ["ShowroomNoteEditorPageModel"] = MarketArgs,
            ["ShowroomBrandsPageModel"] = MarketArgs,
            ["MapPageModel"] = () => new MapRequest(Market()),
            ["CameraPageModel"] = () => new object[] { CameraMode.Snap, Market(), null },
            ["SelectShowroomPageModel"] = Market,
            ["RegisterNowPageModel"] = Market,
            ["RegistrationSummaryPageModel"] = Market,
            ["RegistrationPageModel"] = () => null,
            ["DevelopmentToolsPageModel"] = () => true,
            ["FontIconsPageModel"] = () => null,
            ["FontIconPageModel"] = () => new FontIconDisplay { FontIconValue = "\ue900", FontIconNameString = "icon" },
            ["SellerWebViewPageModel"] = () => new SellerWebViewPageArgs { URL = "http://localhost/", Title = "BETA ACCESS" },
            ["TutorialPopupPageModel"] = () => TutorialType.Camera,
            ["ReviewPopupPageModel"] = () => null,
            ["MessagePopupPageModel"] = () => new PopupParams { initData = new MessageParams() },
            ["ContactInfoPopupPageModel"] = Brand,
            ["BrandDetailPopupPageModel"] = () => new BrandSelection(Brand(), Market()),
            ["PhotoPopupPageModel"] = () => new PhotoPopupPageArgs { Photos = new List<Photo> { new Photo("photo-1", 0) }, StartingPhotoIndex = 0, BuyerMarket = Market(), Exhibitor = Brand() },
            ["PlacemarkPopupPageModel"] = () => new PlacemarkSelectionData { Brand = Brand() },
            ["ScanCompletePopupPageModel"] = () => new ScanCompletePopupParams { initData = new MarketBrandShowroomInfo { BuyerMarket = Market() } },
            ["ScheduleDatesPopupPageModel"] = () => new SelectDateForBrandModel { DateTimes = new List<DateTime> { DateTime.Today } },
            ["VisitedFilterBrandPageModel"] = Directory,
            ["LocationFilterBrandPageModel"] = Directory,
            ["CategoryFilterBrandPageModel"] = Directory,
            ["StyleFilterBrandPageModel"] = Directory,
            ["ShowroomDetailsFilterBrandPageModel"] = Directory,
            ["PricePointFilterBrandPageModel"] = Directory,
            ["ProductAttributesFilterBrandPageModel"] = Directory,
            ["VelvizaFilterBrandPageModel"] = Directory,
        };

        /// <summary>All but the camera page, whose camera view needs the Leadtools licence (see below).</summary>
        public static TheoryData<string> PageModels() => new TheoryData<string>(navigations.Keys.Where(name => name != "CameraPageModel"));

        /// <summary>Every view with XAML that is not a page.</summary>
        public static TheoryData<string> Views() => new TheoryData<string>(typeof(App).Assembly.GetTypes()
            .Where(type => type.GetCustomAttribute<XamlFilePathAttribute>() != null && typeof(View).IsAssignableFrom(type))
            .Select(type => type.FullName));

        static Type PageModel(string name) => typeof(App).Assembly.GetType("PriroNia.PageModels." + name);

        static Page Resolve(string pageModel, object data) =>
            (Page)typeof(FreshPageModelResolver).GetMethod(nameof(FreshPageModelResolver.ResolvePageModel), new[] { typeof(object) })
                .MakeGenericMethod(PageModel(pageModel)).Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { data }, null);

        [Fact]
        public void EveryPageModelIsNavigatedTo() =>
            Assert.Empty(typeof(App).Assembly.GetTypes()
                .Where(type => !type.IsAbstract && typeof(FreshBasePageModel).IsAssignableFrom(type) && !navigations.ContainsKey(type.Name)));

        [Theory]
        [MemberData(nameof(PageModels))]
        public void PageOpensWithItsPageModel(string name)
        {
            _ = app.Value;
            var errors = HeadlessPlatform.Errors.Count;

            var page = HeadlessPlatform.Run(() => Open(name, navigations[name]()));
            HeadlessPlatform.WaitIdle();

            Assert.Equal(name.Replace("PageModel", "Page"), page.GetType().Name);
            Assert.IsType(PageModel(name), page.BindingContext);
            Assert.True(page is ContentPage content ? content.Content != null : page.LogicalChildren.Any());
            Assert.Empty(HeadlessPlatform.Errors.Skip(errors));
            // The tab views (MarketHomeView, BrandDirectoryView, MarketPlannerView, MapView) are bound to their view models.
            Assert.All(Descendants(page).Where(view => view.GetType().Namespace == "PriroNia.TabViews"),
                view => Assert.Equal(view.GetType().Name + "Model", view.BindingContext?.GetType().Name));
        }

        /// <summary>The camera view in CameraPage.xaml wants the Leadtools kernel, which stays locked without a licence.</summary>
        [Fact]
        public void CameraPageStopsAtTheLeadtoolsLicence()
        {
            _ = app.Value;
            var error = Assert.Throws<Leadtools.RasterException>(() =>
                HeadlessPlatform.Run(() => Resolve("CameraPageModel", navigations["CameraPageModel"]())));
            Assert.Contains(nameof(Leadtools.Camera.Xamarin.CameraView), error.StackTrace);
        }

        [Theory]
        [MemberData(nameof(Views))]
        public void ViewLoadsItsXaml(string name)
        {
            _ = app.Value;
            Assert.NotNull(HeadlessPlatform.Run(() => Activator.CreateInstance(typeof(App).Assembly.GetType(name))));
        }

        /// <summary>The page for the page model; each tab shown in turn, as the tab host shows it (its view model made, its view loaded).</summary>
        static Page Open(string pageModel, object data)
        {
            var page = Resolve(pageModel, data);
            foreach (var tabs in Descendants(page).OfType<ViewSwitcher>())
                for (var index = 0; index < tabs.Children.Count; index++)
                    tabs.SelectedIndex = index;
            return page;
        }

        static IEnumerable<Element> Descendants(Element element) =>
            element.LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
