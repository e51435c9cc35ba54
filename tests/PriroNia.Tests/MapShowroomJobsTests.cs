using System;
using System.IO;
using System.Linq;
using System.Text;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.Controls.MapView;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Models.MarketsPageItems;
using PriroNia.PageModels;
using PriroNia.Pages;
using Sharpnado.Tabs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>J28-J37: the map tab and map page, placemarks, showroom details, contact, notes, gallery and photo viewer.</summary>
    [Collection("App")]
    public class MapShowroomJobsTests
    {
        /// <summary>A JWT with the given claims (JSON members), as the token server and B2C hand them out.</summary>
        static string Jwt(string claims)
        {
            static string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("""{"alg":"HS256","typ":"JWT"}""") + "." + Part("{" + claims + "}") + ".c2lnbmF0dXJl";
        }

        /// <summary>
        /// Starts the app on a device with the shared market on the server and opens that market: as a guest (Landing → continue as
        /// guest), or as the buyer whose earlier sign-in the app restores (J3, offline path: the tokens its JwtManager stored and the
        /// first sign-in done; the device then comes online).
        /// </summary>
        static MarketHomeTabbedPageModel OpenMarket(bool buyer = false, Action<AppHarness> serve = null)
        {
            var device = new AppHarness();
            device.ServeMarket();
            serve?.Invoke(device);
            device.Start();
            var landing = AppHarness.Shows<LandingPageModel>();
            if (buyer)
            {
                HeadlessPlatform.Run(() =>
                {
                    var jwts = FreshIOC.Container.Resolve<IJwtManager>();
                    jwts.SetStoredMsalJWT(Jwt($"\"sub\":\"{MarketData.Buyer}\",\"given_name\":\"Jo\",\"family_name\":\"Buyer\"")).Wait();
                    jwts.SetStoredVelvizaJWT(Jwt($"\"sub\":\"{MarketData.Buyer}\",\"buyer_id\":\"{MarketData.Buyer}\"")).Wait();
                    FreshIOC.Container.Resolve<IUserPreferences>().SetFirstSignIn(false);
                });
                device.Start(NetworkAccess.None);
                AppHarness.Shows<MarketsPageModel>();
                Connectivity.HostReport(NetworkAccess.Internet);
            }
            else
            {
                AppHarness.Tap(landing.AnonymousSignInCommand);
            }

            var markets = AppHarness.Shows<MarketsPageModel>();
            HeadlessPlatform.WaitUntil(() => markets.BuyerMarketItems.OfType<BuyerMarketItem>().Any(), TimeSpan.FromSeconds(10));
            AppHarness.Tap(markets.SelectMarketCommand, HeadlessPlatform.Run(() => markets.BuyerMarketItems.OfType<BuyerMarketItem>().Single()));
            return AppHarness.Shows<MarketHomeTabbedPageModel>();
        }

        /// <summary>Changes what the server holds in a collection of the shared market.</summary>
        static void Edit(AppHarness device, string collection, string text, string replacement)
        {
            var file = Path.Combine(device.Server, collection + ".json");
            File.WriteAllText(file, File.ReadAllText(file).Replace(text, replacement));
        }

        /// <summary>Taps a tab of the market home's tab bar.</summary>
        static void Tab(int index)
        {
            HeadlessPlatform.Run(() => Screen.CurrentPage.FindByName<TabHostView>("TabHost").SelectedIndex = index);
            HeadlessPlatform.WaitIdle(300);
        }

        /// <summary>Brand directory tab → the brand → its popup's showroom details.</summary>
        static ShowroomDetailsPageModel OpenShowroom(string brand = MarketData.AlderKids)
        {
            Tab(1);
            var directory = HeadlessPlatform.Run(() => ((MarketHomeTabbedPageModel)Screen.CurrentPage.BindingContext).BrandDirectoryViewModel);
            AppHarness.Tap(directory.BrandSelectedCommand, HeadlessPlatform.Run(() => directory.Brands.Single(b => b.Name == brand)));
            AppHarness.Tap(AppHarness.Shows<BrandDetailPopupPageModel>().ShowroomDetailsCommand);
            return AppHarness.Shows<ShowroomDetailsPageModel>();
        }

        /// <summary>The back button.</summary>
        static void Back()
        {
            HeadlessPlatform.Run(() => Screen.CurrentPage.Navigation.PopAsync());
            HeadlessPlatform.WaitIdle(300);
        }

        /// <summary>What the app printed (device calls, toasts) while the action ran.</summary>
        static string Printed(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        [Fact]
        public void J28_MapTab_ShowsTheMarketsSiteOnItsDefaultFloor()
        {
            var home = OpenMarket();

            Tab(3);

            var map = HeadlessPlatform.Run(() => home.MapViewModel);
            Assert.Equal(("Showroom Map", "LOCAL-VENUE", "B1-F1", null), (home.PageTitle, map.MeridianLocationID, map.MeridianFloorID, map.MeridianShowRoom));
            Assert.True(map.IsMapViewEnabled);
            Assert.Empty(AppHarness.Alerts());
        }

        [Fact]
        public void J28_MapTab_OfAMarketWithoutAMeridianSite_ShowsTheMapError()
        {
            OpenMarket(serve: d => Edit(d, "Market", $"\"channelShortName\": \"{MarketData.Site}\"", "\"channelShortName\": \"ELSEWHERE\""));

            Tab(3);

            Assert.Contains("Map Error: It looks like we ran into an issue! Please try again!", AppHarness.Alerts());
        }

        [Fact]
        public void J29_TappedPlacemark_OpensItsShowroomPopup_ThenDirectionsOrShowroomDetails()
        {
            OpenMarket();
            Tab(3);
            var mapControl = HeadlessPlatform.Run(() => FreshIOC.Container.Resolve<IAppStateManager>().MapControl);

            HeadlessPlatform.Run(() => mapControl.OnPlacemarkClicked(new PlacemarkClickEventArgs { Uid = MarketData.FloorMapB, Title = MarketData.RoomB }));
            var popup = AppHarness.Shows<PlacemarkPopupPageModel>();
            Assert.Equal((MarketData.BirchStudio, MarketData.RoomB), (popup.Brand.Name, popup.Showroom.RoomId));
            AppHarness.Tap(popup.DirectionsCommand);
            Assert.True(mapControl.IsNavigating);
            AppHarness.Shows<MarketHomeTabbedPageModel>();

            HeadlessPlatform.Run(() => mapControl.OnPlacemarkClicked(new PlacemarkClickEventArgs { Uid = MarketData.FloorMapB, Title = MarketData.RoomB }));
            AppHarness.Tap(AppHarness.Shows<PlacemarkPopupPageModel>().ShowroomDetailsCommand);
            Assert.Equal(MarketData.BirchStudio, AppHarness.Shows<ShowroomDetailsPageModel>().Brand.Name);
        }

        [Fact]
        public void J29_PlacemarkOfNoShowroom_ShowsTheIncorrectDataAlert()
        {
            OpenMarket();
            Tab(3);

            HeadlessPlatform.Run(() => FreshIOC.Container.Resolve<IAppStateManager>().MapControl.OnPlacemarkClicked(new PlacemarkClickEventArgs { Uid = "FM-9999", Title = "9999" }));
            HeadlessPlatform.WaitIdle(300);

            Assert.Contains(AppHarness.Alerts(), a => a.StartsWith("Oh no!: This Location for 9999 appears to have incorrect data."));
            Assert.IsType<MarketHomeTabbedPage>(Screen.CurrentPage);
        }

        [Fact]
        public void J30_ShowroomLocationAndDirections_OpenTheMapOnTheShowroomsFloor()
        {
            OpenMarket();
            var showroom = OpenShowroom(MarketData.BirchGarden);

            AppHarness.Tap(showroom.LocationTappedCommand);
            var map = AppHarness.Shows<MapPageModel>();
            Assert.Equal((MapRequestAction.ShowLocation, "LOCAL-VENUE", "B2-F3", MarketData.RoomB, MarketData.FloorMapB),
                (map.MapAction, map.MeridianLocationID, map.MeridianFloorID, map.MeridianShowRoom, map.MeridianFloorMapID));

            Back();
            AppHarness.Tap(AppHarness.Shows<ShowroomDetailsPageModel>().DirectionsTappedCommand);
            Assert.Equal(MapRequestAction.ShowDirections, AppHarness.Shows<MapPageModel>().MapAction);
        }
    
        [Fact]
        public void J30_ExhibitorWithoutShowrooms_OpensNoMap()
        {
            OpenMarket(serve: d => Edit(d, "ExhibitorInfo",
                $"[{{\"buildingId\": \"Building 2\", \"floor\": \"3\", \"roomId\": \"{MarketData.RoomB}\", \"floorMapId\": \"{MarketData.FloorMapB}\"}}]", "[]"));
            var showroom = OpenShowroom(MarketData.BirchGarden);

            AppHarness.Tap(showroom.LocationTappedCommand);
            AppHarness.Tap(showroom.DirectionsTappedCommand);

            Assert.IsType<ShowroomDetailsPage>(Screen.CurrentPage);
        }
    }
}
