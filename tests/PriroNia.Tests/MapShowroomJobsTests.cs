/*
 * Drives the whole app in a headless Xamarin.Forms host to check the map tab, placemark popups,
 * showroom details, contact actions, showroom notes and the photo gallery. Each test starts a
 * device through AppHarness with the shared market served, as a guest or as a buyer whose session
 * is restored, then taps page-model commands and reads whichever page AppHarness.Shows finds on
 * screen. UI work runs inside HeadlessPlatform.Run, and each navigation is followed by a wait so
 * the next Shows sees the new page. Device calls and toasts are checked by capturing console
 * output with Printed, and dialogs through AppHarness.Alerts. The xUnit "App" collection keeps
 * these tests from running in parallel with the other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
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
    /// <summary>The map tab and map page, placemarks, showroom details, contact, notes, gallery and photo viewer.</summary>
    [Collection("App")]
    public class MapShowroomJobsTests
    {
        /// <summary>
        /// Starts the app on a device with the shared market on the server and opens that market: as a guest (Landing → continue as
        /// guest), or as the buyer whose earlier sign-in the app restores (offline path: the tokens its JwtManager stored and the
        /// first sign-in done, the tutorials dismissed; the device then comes online).
        /// </summary>
        static MarketHomeTabbedPageModel OpenMarket(bool buyer = false, Action<AppHarness> serve = null, AppHarness device = null)
        {
            // A caller can pass its own device so it can later restart the same device, with its
            // stored tokens and notes, as the note-after-restart test does.
            device ??= new AppHarness();
            // ServeMarket writes the market files first, so any serve callback, such as Edit,
            // changes those files before the app starts and fetches them.
            device.ServeMarket();
            serve?.Invoke(device);
            if (!buyer)
            {
                return AppHarness.OpenMarket(device.GuestAtMarkets());
            }

            // The buyer path skips the landing page: stored tokens and a finished first sign-in
            // make the new process come up signed in, with no tutorials in the way.
            device.SignedInBefore(AppHarness.MsalJwt(MarketData.Buyer), AppHarness.VelvizaJwt(MarketData.Buyer), tutorialsSeen: true);
            return Restart(device);
        }

        /// <summary>A new process of the app on the device, which restores the buyer's session offline, then comes online and opens the market.</summary>
        static MarketHomeTabbedPageModel Restart(AppHarness device)
        {
            // Starting with no network makes the app restore the session from what is stored on
            // the device. Waiting for the markets page before connectivity returns ensures the
            // restore finished offline.
            device.Start(NetworkAccess.None);
            AppHarness.Shows<MarketsPageModel>();
            // Only after this report can the market data be fetched, so the market is opened after
            // it.
            Connectivity.HostReport(NetworkAccess.Internet);
            return OpenTheMarket();
        }

        /// <summary>
        /// Shows throws or waits unless the markets page is current, so this only works once the
        /// markets list is on screen.
        /// </summary>
        static MarketHomeTabbedPageModel OpenTheMarket() => AppHarness.OpenMarket(AppHarness.Shows<MarketsPageModel>());

        /// <summary>Changes what the server holds in a collection of the shared market.</summary>
        static void Edit(AppHarness device, string collection, string text, string replacement)
        {
            // A collection name maps to a JSON file in the server folder, for example "Market" to
            // Market.json.
            var file = Path.Combine(device.Server, collection + ".json");
            // This is a plain text replacement. String.Replace leaves the file unchanged when the
            // text is not found, so a stale search string only shows up later, when the test's
            // assertions fail.
            File.WriteAllText(file, File.ReadAllText(file).Replace(text, replacement));
        }

        /// <summary>Taps a tab of the market home's tab bar.</summary>
        static void Tab(int index)
        {
            // The tests use index 1 for the brand directory, 2 for the planner and 3 for the map.
            // The index is set on the UI thread, as a tap would set it, and the 300 ms wait lets
            // the tab's content load.
            HeadlessPlatform.Run(() => Screen.CurrentPage.FindByName<TabHostView>("TabHost").SelectedIndex = index);
            HeadlessPlatform.WaitIdle(300);
        }

        /// <summary>Brand directory tab → the brand → its popup's showroom details.</summary>
        static ShowroomDetailsPageModel OpenShowroom(string brand)
        {
            Tab(1);
            // The cast throws unless the market home is the current page, so OpenShowroom has to
            // be called from the home and not from a pushed page.
            var directory = HeadlessPlatform.Run(() => ((MarketHomeTabbedPageModel)Screen.CurrentPage.BindingContext).BrandDirectoryViewModel);
            // Single fails the test if the directory holds no brand with that name, or more than
            // one.
            AppHarness.Tap(directory.BrandSelectedCommand, HeadlessPlatform.Run(() => directory.Brands.Single(b => b.Name == brand)));
            AppHarness.Tap(AppHarness.Shows<BrandDetailPopupPageModel>().ShowroomDetailsCommand);
            return AppHarness.Shows<ShowroomDetailsPageModel>();
        }

        /// <summary>The back button.</summary>
        static void Back()
        {
            // PopAsync is not awaited here; the idle wait that follows lets the pop animation and
            // the page-model teardown finish.
            HeadlessPlatform.Run(() => Screen.CurrentPage.Navigation.PopAsync());
            HeadlessPlatform.WaitIdle(300);
        }

        /// <summary>What the app printed (device calls, toasts) while the action ran.</summary>
        static string Printed(Action action)
        {
            // Synchronized wraps the writer because the app may print from other threads while the
            // action runs.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally puts the real console back even when the action throws, so
                // later tests are not captured into this writer.
                Console.SetOut(console);
            }

            return output.ToString();
        }

        [Fact]
        public void MapTab_ShowsTheMarketsSiteOnItsDefaultFloor_WithTheSimulatedLocationChosen()
        {
            // The menu-options flag makes the map tab ask about a simulated location. The queued
            // "SIMULATE" answers that prompt, which the alert check below confirms was shown.
            var home = OpenMarket(serve: d => d.Flags("""{"menu-options": true}"""));
            Screen.QueueAnswer("SIMULATE");

            Tab(3);

            var map = HeadlessPlatform.Run(() => home.MapViewModel);
            // The tuple compares the page title and the map's venue, default floor and showroom in
            // one assertion; the null showroom means no particular room is selected.
            Assert.Equal(("Showroom Map", "LOCAL-VENUE", "B1-F1", null), (home.PageTitle, map.MeridianLocationID, map.MeridianFloorID, map.MeridianShowRoom));
            Assert.True(map.IsMapViewEnabled);
            Assert.Equal(new[] { "Use Simulated Location if Meridan Maps has one?: You must restart application to undo this." }, AppHarness.Alerts());
            // IsOnsite on the shared site being true is the visible effect of choosing the
            // simulated location.
            Assert.True(HeadlessPlatform.Run(() => FreshIOC.Container.Resolve<IMeridianHelper>().IsOnsite(MarketData.Site)));
        }

        [Fact]
        public void MapTab_OfAMarketWithoutAMeridianSite_ShowsTheMapError()
        {
            // Renaming the market's channelShortName to ELSEWHERE leaves it pointing at a site the
            // map does not know, which leads to the map error.
            OpenMarket(serve: d => Edit(d, "Market", $"\"channelShortName\": \"{MarketData.Site}\"", "\"channelShortName\": \"ELSEWHERE\""));

            Tab(3);

            Assert.Contains("Map Error: It looks like we ran into an issue! Please try again!", AppHarness.Alerts());
        }

        [Fact]
        public void TappedPlacemark_OpensItsShowroomPopup_ThenDirectionsOrShowroomDetails()
        {
            OpenMarket();
            Tab(3);
            // The map control is taken from the app state manager so the test can raise placemark
            // clicks directly, as a tap on the map would.
            var mapControl = HeadlessPlatform.Run(() => FreshIOC.Container.Resolve<IAppStateManager>().MapControl);

            // The Uid carries the floor-map id and the Title the room id. From these two the popup
            // finds the BirchStudio showroom in room B.
            HeadlessPlatform.Run(() => mapControl.OnPlacemarkClicked(new PlacemarkClickEventArgs { Uid = MarketData.FloorMapB, Title = MarketData.RoomB }));
            var popup = AppHarness.Shows<PlacemarkPopupPageModel>();
            Assert.Equal((MarketData.BirchStudio, MarketData.RoomB), (popup.Brand.Name, popup.Showroom.RoomId));
            // Directions closes the popup and starts navigation on the map control, leaving the
            // market home on screen.
            AppHarness.Tap(popup.DirectionsCommand);
            Assert.True(mapControl.IsNavigating);
            AppHarness.Shows<MarketHomeTabbedPageModel>();

            // A second click on the same placemark opens a new popup, this time to go on to
            // showroom details.
            HeadlessPlatform.Run(() => mapControl.OnPlacemarkClicked(new PlacemarkClickEventArgs { Uid = MarketData.FloorMapB, Title = MarketData.RoomB }));
            AppHarness.Tap(AppHarness.Shows<PlacemarkPopupPageModel>().ShowroomDetailsCommand);
            Assert.Equal(MarketData.BirchStudio, AppHarness.Shows<ShowroomDetailsPageModel>().Brand.Name);
        }

        [Fact]
        public void PlacemarkOfNoShowroom_ShowsTheIncorrectDataAlert()
        {
            OpenMarket();
            Tab(3);

            // This placemark id and room match no showroom in the served data.
            HeadlessPlatform.Run(() => FreshIOC.Container.Resolve<IAppStateManager>().MapControl.OnPlacemarkClicked(new PlacemarkClickEventArgs { Uid = "FM-9999", Title = "9999" }));
            // Nothing new is pushed for Shows to wait on, so an idle wait gives the alert time to
            // appear.
            HeadlessPlatform.WaitIdle(300);

            Assert.Contains(AppHarness.Alerts(), a => a.StartsWith("Oh no!: This Location for 9999 appears to have incorrect data."));
            Assert.IsType<MarketHomeTabbedPage>(Screen.CurrentPage);
        }

        [Fact]
        public void ShowroomLocationAndDirections_OpenTheMapOnTheShowroomsFloor()
        {
            OpenMarket();
            var showroom = OpenShowroom(MarketData.BirchGarden);

            AppHarness.Tap(showroom.LocationTappedCommand);
            var map = AppHarness.Shows<MapPageModel>();
            // In the served data, the showroom for BirchGarden is in Building 2 on floor 3, and
            // the map opens on floor B2-F3 with room B and its floor map selected.
            Assert.Equal((MapRequestAction.ShowLocation, "LOCAL-VENUE", "B2-F3", MarketData.RoomB, MarketData.FloorMapB),
                (map.MapAction, map.MeridianLocationID, map.MeridianFloorID, map.MeridianShowRoom, map.MeridianFloorMapID));

            // Going back from the map returns to the same details page, whose Directions button
            // then opens the map in directions mode.
            Back();
            AppHarness.Tap(AppHarness.Shows<ShowroomDetailsPageModel>().DirectionsTappedCommand);
            Assert.Equal(MapRequestAction.ShowDirections, AppHarness.Shows<MapPageModel>().MapAction);
        }
    
        [Fact]
        public void ExhibitorWithoutShowrooms_OpensNoMap()
        {
            // The exhibitor's showroom list becomes an empty array, so neither Location nor
            // Directions has a showroom to show, and the details page must stay current.
            OpenMarket(serve: d => Edit(d, "ExhibitorInfo",
                $"[{{\"buildingId\": \"Building 2\", \"floor\": \"3\", \"roomId\": \"{MarketData.RoomB}\", \"floorMapId\": \"{MarketData.FloorMapB}\"}}]", "[]"));
            var showroom = OpenShowroom(MarketData.BirchGarden);

            AppHarness.Tap(showroom.LocationTappedCommand);
            AppHarness.Tap(showroom.DirectionsTappedCommand);

            Assert.IsType<ShowroomDetailsPage>(Screen.CurrentPage);
        }
    
        [Fact]
        public void MapOpenedWithoutInternet_ShowsNoInternet()
        {
            OpenMarket();
            var showroom = OpenShowroom(MarketData.BirchGarden);
            // The device goes offline only after the details have loaded, so only opening the map
            // meets the missing connection.
            Connectivity.HostReport(NetworkAccess.None);

            AppHarness.Tap(showroom.LocationTappedCommand);

            Assert.False(AppHarness.Shows<MapPageModel>().IsMapViewEnabled);
            // The alert comes asynchronously, so the test polls for it for up to 5 seconds.
            HeadlessPlatform.WaitUntil(() => AppHarness.Alerts().Contains("No Internet Access: Make sure you're connected to wifi or cellular data and try again."), TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void ShowroomDetailsFromTheDirectory_ShowTheShowroom()
        {
            OpenMarket();

            // Opening the brand AlderKids shows its exhibitor's showroom: the title is AlderHome
            // and the location is floor map A. As a guest, the notes line asks the user to log in.
            var showroom = OpenShowroom(MarketData.AlderKids);

            Assert.Equal((MarketData.AlderHome, MarketData.FloorMapA, "login to add notes to this showroom"), (showroom.Title, showroom.Location, showroom.FormattedShowroomNotes));
            Assert.True(showroom.ShouldShowDirections && showroom.ShouldShowAllBrands && showroom.ShouldShowNotify);
        }

        [Fact]
        public void ShowroomDetailsFromThePlan_ShowThePlannedShowroom()
        {
            OpenMarket(buyer: true);
            Tab(1);
            var directory = HeadlessPlatform.Run(() => ((MarketHomeTabbedPageModel)Screen.CurrentPage.BindingContext).BrandDirectoryViewModel);
            // Adding BirchGarden to the plan from the directory makes it the one item the planner
            // lists.
            AppHarness.Tap(directory.TogglePlanForBrandCommand, HeadlessPlatform.Run(() => directory.Brands.Single(b => b.Name == MarketData.BirchGarden)));

            Tab(2);
            var planner = HeadlessPlatform.Run(() => ((MarketHomeTabbedPageModel)Screen.CurrentPage.BindingContext).MarketPlannerViewModel);
            // Planner items are grouped; SelectMany flattens the groups, and Single checks that
            // exactly one item is planned before it is tapped.
            AppHarness.Tap(planner.PlanItemTappedCommand, HeadlessPlatform.Run(() => planner.FilteredMarketPlanItems.SelectMany(g => g).Single()));

            var showroom = AppHarness.Shows<ShowroomDetailsPageModel>();
            // The details title is the exhibitor, BirchStudio, not the planned brand, and the plan
            // status reads "on plan".
            Assert.Equal((MarketData.BirchStudio, "on plan"), (showroom.Title, showroom.FormattedPlanStatus));
        }

        [Fact]
        public void ShowroomDetailsFromADeepLink_ShowTheLinkedShowroom()
        {
            OpenMarket();
            // Back from the market home returns to the markets list, where the link is opened.
            Back();
            AppHarness.Shows<MarketsPageModel>();

            // A notification for exhibitor B opens that exhibitor's showroom, titled BirchStudio.
            Assert.Equal(MarketData.BirchStudio, AppHarness.OpenShowroomNotification(MarketData.ExhibitorB).Title);
        }

        /// <summary>A link opened on the landing page while offline: continuing as guest fails once with the no-internet alert, and the link is not retried.</summary>
        [Fact]
        public void DeepLinkOnTheLandingPageOffline_AlertsOnce()
        {
            var device = new AppHarness();
            device.ServeMarket();
            // Started without a stored session, so the landing page comes first. The device goes
            // offline before the link arrives.
            device.Start();
            AppHarness.Shows<LandingPageModel>();
            Connectivity.HostReport(NetworkAccess.None);

            AppHarness.OpenNotification(MarketData.ExhibitorB);
            HeadlessPlatform.WaitIdle(300);

            // Exactly one alert shows that the failed guest continue was not retried. The landing
            // page stays current.
            Assert.Single(AppHarness.Alerts());
            Assert.IsType<LandingPageModel>(Screen.CurrentPage.BindingContext);
        }

        [Fact]
        public void ContactInfo_CallsMailsCopiesAndOpensTheSocialLink()
        {
            OpenMarket();
            AppHarness.Tap(OpenShowroom(MarketData.BirchGarden).ContactInformationTappedCommand);
            var contact = AppHarness.Shows<ContactInfoPopupPageModel>();

            var printed = Printed(() =>
            {
                // Each command is given the value the popup shows, in the same way the bound
                // labels pass it when tapped.
                AppHarness.Tap(contact.CallTappedCommand, contact.ContactPhone);
                AppHarness.Tap(contact.EmailTappedCommand, contact.ContactEmail);
                AppHarness.Tap(contact.LabelTappedCommand, contact.ContactName);
                AppHarness.Tap(contact.ShareSelectedCommand, contact.ShareOptions.Single());
            });

            // Each device call prints one line. These four check the number dialled, the mail
            // recipient and subject, the copied name, and the social link opened in the system
            // browser.
            Assert.Contains("[device] PhoneDialer.Open 555-0100", printed);
            Assert.Contains($"[device] Email.Compose to {MarketData.ExhibitorB}@showroom.example: {MarketData.BirchStudio}", printed);
            Assert.Contains("[device] Clipboard.SetText Sam Lee", printed);
            Assert.Contains($"[device] Browser.Open SystemPreferred https://instagram.example/{MarketData.ExhibitorB}", printed);
        }

        [Fact]
        public void Notify_ComposesTheBuyersTextToTheShowroom()
        {
            OpenMarket(buyer: true);
            var showroom = OpenShowroom(MarketData.AlderHome);

            var printed = Printed(() => AppHarness.Tap(showroom.NotifyTappedCommand));

            // The SMS goes to the digits of the smsNumber, so "555-0101" becomes 5550101. The body
            // carries the buyer's name, badge number, company and location.
            Assert.Contains($"[device] Sms.Compose to 5550101: Hi, {MarketData.AlderHome}, I am Jo Buyer (Buyer Badge#: 4711) from Jo's Gifts (from 31201 in GA), I am in the showroom", printed);
        }

        [Fact]
        public void ShowroomBrands_ListTheOtherBrandsItShows_AndShopOpensTheShops()
        {
            OpenMarket();
            var showroom = OpenShowroom(MarketData.AlderHome);

            // The shop button on the details opens brand 5001, AlderHome's shop link. Tapping Shop
            // on the single other brand, AlderKids, opens 5002.
            var printed = Printed(() => AppHarness.Tap(showroom.ShopOnVelvizaMarketTappedCommand));
            AppHarness.Tap(showroom.AllShowroomBrandsTappedCommand);
            var brands = AppHarness.Shows<ShowroomBrandsPageModel>();
            // Single checks that the showroom shows exactly one brand besides the one it was
            // opened from.
            var shown = HeadlessPlatform.Run(() => brands.BrandsShownByExhibitor.Single());
            Assert.Equal(MarketData.AlderKids, shown.Name);
            printed += Printed(() => AppHarness.Tap(brands.ShopTappedCommand, shown));

            Assert.Contains("[device] Browser.Open External https://shop.example/brands/5001", printed);
            Assert.Contains("[device] Browser.Open External https://shop.example/brands/5002", printed);
        }

        [Fact]
        public void ContactWithoutPhoneOrEmail_CallsAndMailsNothing()
        {
            // The phone becomes a single space and the email becomes empty, while the SMS number
            // is kept. Neither call nor mail may reach the device or raise an alert.
            OpenMarket(serve: d => Edit(d, "ExhibitorInfo", $"\"telephone\": \"555-0100\", \"smsNumber\": \"555-0101\", \"email\": \"{MarketData.ExhibitorB}@showroom.example\"",
                "\"telephone\": \" \", \"smsNumber\": \"555-0101\", \"email\": \"\""));
            AppHarness.Tap(OpenShowroom(MarketData.BirchGarden).ContactInformationTappedCommand);
            var contact = AppHarness.Shows<ContactInfoPopupPageModel>();

            var printed = Printed(() =>
            {
                AppHarness.Tap(contact.CallTappedCommand, contact.ContactPhone);
                AppHarness.Tap(contact.EmailTappedCommand, contact.ContactEmail);
            });

            Assert.DoesNotContain("[device]", printed);
            Assert.Empty(AppHarness.Alerts());
        }

        [Fact]
        public void SmsNumberWithoutDigits_ComposesNoText()
        {
            // "ask at desk" has no digits. The notify button is still shown, but no SMS is
            // composed.
            OpenMarket(serve: d => Edit(d, "ExhibitorInfo", "\"smsNumber\": \"555-0101\"", "\"smsNumber\": \"ask at desk\""));
            var showroom = OpenShowroom(MarketData.AlderHome);
            Assert.True(showroom.ShouldShowNotify);

            Assert.DoesNotContain("Sms.Compose", Printed(() => AppHarness.Tap(showroom.NotifyTappedCommand)));
        }

        [Fact]
        public void BrandWithoutShopLink_ShowsNoUriAvailable()
        {
            // With the shop link emptied for AlderHome's brand, the shop button opens no browser
            // and alerts instead.
            OpenMarket(serve: d => Edit(d, "Brand", "\"velvizaUri\": \"https://shop.example/brands/5001\"", "\"velvizaUri\": \"\""));
            var showroom = OpenShowroom(MarketData.AlderHome);

            var printed = Printed(() => AppHarness.Tap(showroom.ShopOnVelvizaMarketTappedCommand));

            Assert.DoesNotContain("Browser.Open", printed);
            Assert.Contains("error: no URI available", AppHarness.Alerts());
        }

        /// <summary>Opens the note editor from the showroom details, types the text and taps Done.</summary>
        static void WriteNote(ShowroomDetailsPageModel showroom, string text)
        {
            AppHarness.Tap(showroom.ShowroomNotesTappedCommand);
            var editor = AppHarness.Shows<ShowroomNoteEditorPageModel>();
            // Waits up to 5 seconds for the editor to hold the showroom's current note before
            // typing over it.
            HeadlessPlatform.WaitUntil(() => editor.OriginalShowroomNotes == showroom.ShowroomNotes, TimeSpan.FromSeconds(5));
            // Setting the Text of the NotesEditor control stands in for typing; the editor's bound
            // notes follow from it.
            HeadlessPlatform.Run(() => Screen.CurrentPage.FindByName<Editor>("NotesEditor").Text = text);
            AppHarness.Tap(editor.EditNotesDoneCommand);
        }

        [Fact]
        public void ShowroomNote_IsSavedAndReadBackAfterARestart()
        {
            var device = new AppHarness();
            // The same device is kept so the restart below reads the note this process saved.
            OpenMarket(buyer: true, device: device);
            var showroom = OpenShowroom(MarketData.BirchStudio);
            Assert.Equal("enter a note about this showroom", showroom.FormattedShowroomNotes);

            // The note is written on BirchStudio's showroom.
            WriteNote(showroom, "Bring the spring samples");
            Assert.Equal("Bring the spring samples", AppHarness.Shows<ShowroomDetailsPageModel>().FormattedShowroomNotes);

            Restart(device);
            // After a new process, the note comes back through BirchGarden, whose details show the
            // same BirchStudio showroom, so the note belongs to the showroom and not to a brand.
            Assert.Equal("Bring the spring samples", OpenShowroom(MarketData.BirchGarden).FormattedShowroomNotes);
        }

        [Fact]
        public void NoteClearedAndDone_IsSavedEmpty_ButDoneWithoutAChangeSavesNothing()
        {
            OpenMarket(buyer: true);
            var showroom = OpenShowroom(MarketData.BirchStudio);
            WriteNote(showroom, "Call back Tuesday");

            AppHarness.Tap(showroom.ShowroomNotesTappedCommand);
            var editor = AppHarness.Shows<ShowroomNoteEditorPageModel>();
            // Waits until the editor has loaded the saved note.
            HeadlessPlatform.WaitUntil(() => editor.EditedShowroomNotes == "Call back Tuesday", TimeSpan.FromSeconds(5));
            AppHarness.Tap(editor.EditNotesDoneCommand);
            // Done with an unchanged note leaves the editor on screen, so nothing is saved.
            Assert.Same(editor, AppHarness.Shows<ShowroomNoteEditorPageModel>());
            // Clearing and then tapping Done saves an empty note, and the details fall back to
            // their empty-note prompt.
            AppHarness.Tap(editor.DeleteNotesCommand);
            AppHarness.Tap(editor.EditNotesDoneCommand);

            Assert.Equal("enter a note about this showroom", AppHarness.Shows<ShowroomDetailsPageModel>().FormattedShowroomNotes);
        }

        [Fact]
        public void GuestTappingNotesInARegistrationMarket_IsSignedOutToLogIn()
        {
            OpenMarket();
            var showroom = OpenShowroom(MarketData.BirchStudio);

            // A guest has no account to keep notes under, so this tap signs the app out to the
            // landing page to log in.
            AppHarness.Tap(showroom.ShowroomNotesTappedCommand);

            AppHarness.Shows<LandingPageModel>();
        }

        /// <summary>A tiny PNG, as the camera hands over its picture.</summary>
        static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>
        /// Snaps a photo in a showroom as the camera saves it: the showroom's scan and snap button opens the camera on it (a plain page in
        /// the camera page's place, behind the licence check), the shutter's PhotoCapturedCommand runs with the picture, and back
        /// closes the camera.
        /// </summary>
        static void Snap(ShowroomDetailsPageModel showroom)
        {
            // Swaps the camera page for a plain page, so the camera's licence check and real
            // camera are bypassed.
            AppHarness.PlainPageForCameraPage();
            AppHarness.Tap(showroom.ScanAndSnapTappedCommand);
            var camera = AppHarness.Shows<CameraPageModel>();
            // The capture command receives Picture as the photo's image data, as the shutter would
            // pass it.
            AppHarness.Tap(camera.PhotoCapturedCommand, new PriroNia.Events.PhotoCapturedEventArgs { ImageData = Picture });
            Screen.PressBack();
            AppHarness.Shows<ShowroomDetailsPageModel>();
            // Saving the photo is asynchronous, so the test waits up to 10 seconds for the first
            // photo slot to fill.
            HeadlessPlatform.WaitUntil(() => showroom.PhotoOne != null, TimeSpan.FromSeconds(10));
        }

        /// <summary>Details → photo strip → gallery.</summary>
        static ShowroomGalleryPageModel OpenGallery(ShowroomDetailsPageModel showroom)
        {
            // The first photo is passed as the command's parameter, as the photo strip passes the
            // tapped photo.
            AppHarness.Tap(showroom.PhotoControlTappedCommand, showroom.PhotoOne);
            var gallery = AppHarness.Shows<ShowroomGalleryPageModel>();
            // The wait gives the gallery time to load its thumbnails.
            HeadlessPlatform.WaitIdle(500);
            return gallery;
        }

        /// <summary>
        /// Only Normal photos are counted, so thumbnails of any other type do not affect the counts
        /// the tests check.
        /// </summary>
        static Photo[] Photos(ShowroomGalleryPageModel gallery) => HeadlessPlatform.Run(() => gallery.ThumbnailPhotos.Where(p => p.Type == PhotoType.Normal).ToArray());

        [Fact]
        public void Gallery_ShowsThePhotoSnappedInTheShowroom()
        {
            OpenMarket(buyer: true);
            var showroom = OpenShowroom(MarketData.AlderHome);

            Snap(showroom);
            Assert.Equal(1, showroom.PhotoCount);
            var gallery = OpenGallery(showroom);

            var photo = Assert.Single(Photos(gallery));
            // The gallery's photo has the same identifier as the one the details show, and carries
            // its image bytes.
            Assert.Equal(showroom.PhotoOne.Identifier, photo.Identifier);
            Assert.NotEmpty(photo.ImageBytes);
        }

        [Fact]
        public void GalleryOfAShowroomNotVisited_IsEmpty()
        {
            OpenMarket(buyer: true);

            // No photo was snapped, so the gallery has no Normal photos.
            var gallery = OpenGallery(OpenShowroom(MarketData.AlderHome));

            Assert.Empty(Photos(gallery));
        }

        [Fact]
        public void PhotoViewer_SavesTheNote_SharesThePhoto_AndDeletesItWhenConfirmed()
        {
            var (gallery, viewer) = PhotoWithNote("Blue candle set, 12 units");
            // Sharing prints one device line. The queued "Yes" then confirms the delete dialog.
            var printed = Printed(() => AppHarness.Tap(viewer.SharePhotoCommand));
            Screen.QueueAnswer("Yes");
            AppHarness.Tap(viewer.DeletePhotoCommand);

            Assert.Matches(@"\[device\] Share.Request Sharing a Photo: .+", printed);
            // After the delete, the viewer closes back to the same gallery instance, which no
            // longer lists the photo.
            Assert.Same(gallery, AppHarness.Shows<ShowroomGalleryPageModel>());
            Assert.Empty(Photos(gallery));
        }

        [Fact]
        public void DeleteCancelled_KeepsThePhotoAndItsNote()
        {
            var (_, viewer) = PhotoWithNote("Blue candle set");

            // With no answer queued, the confirmation is not accepted.
            AppHarness.Tap(viewer.DeletePhotoCommand);

            Assert.Contains(": Are you sure you want to permanently remove this photo from @Market app? This cannot be undone.", AppHarness.Alerts());
            // The viewer stays open after the cancelled delete. Closing it shows the gallery,
            // where the photo still carries its note.
            Assert.Same(viewer, AppHarness.Shows<PhotoPopupPageModel>());
            AppHarness.Tap(viewer.CloseButtonTappedCommand);
            Assert.Equal("Blue candle set", Assert.Single(Photos(AppHarness.Shows<ShowroomGalleryPageModel>())).Notes);
        }

        /// <summary>The buyer snaps a photo of Alder Home's showroom, opens it from the gallery and writes its note.</summary>
        static (ShowroomGalleryPageModel, PhotoPopupPageModel) PhotoWithNote(string note)
        {
            OpenMarket(buyer: true);
            var showroom = OpenShowroom(MarketData.AlderHome);
            Snap(showroom);
            var gallery = OpenGallery(showroom);
            // Single checks that the snap produced exactly one photo before it is opened in the
            // viewer.
            AppHarness.Tap(gallery.PhotoTappedCommand, Photos(gallery).Single());
            var viewer = AppHarness.Shows<PhotoPopupPageModel>();
            AppHarness.Tap(viewer.BeginEditingNotesCommand);
            // The note is set on the UI thread between BeginEditing and Done, as the notes field's
            // binding would set it.
            HeadlessPlatform.Run(() => viewer.EditedPhotoNotes = note);
            AppHarness.Tap(viewer.EditNotesDoneCommand);
            return (gallery, viewer);
        }
    }
}
