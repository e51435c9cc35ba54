using System;
using System.Linq;
using FreshMvvm;
using Leadtools;
using OneSignalSDK.Xamarin;
using Plugin.StoreReview;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Events;
using PriroNia.Interfaces;
using PriroNia.Models.MarketsPageItems;
using PriroNia.PageModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    [Collection("App")]
    public class CameraJobsTests
    {
        /// <summary>A 1×1 PNG, as the camera hands over a picture.</summary>
        static readonly byte[] Picture = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        static IShowroomService Showrooms() => FreshIOC.Container.Resolve<IDataService>().GetShowroomService();

        /// <summary>Taps the market in the markets list; the market home shows.</summary>
        static MarketHomeTabbedPageModel OpenMarket() => AppHarness.OpenMarket(AppHarness.Shows<MarketsPageModel>());

        /// <summary>A guest (landing: continue as guest) at the market's home.</summary>
        static MarketHomeTabbedPageModel GuestAtMarket()
        {
            var device = new AppHarness();
            device.ServeMarket();
            return AppHarness.OpenMarket(device.GuestAtMarkets());
        }

        static void BuyerAtMarkets()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.BuyerAtMarkets(tutorialsSeen: false);
        }

        /// <summary>The scan button of the market home, behind the licence check: the camera shows, scanning.</summary>
        static CameraPageModel Scan(MarketHomeTabbedPageModel home)
        {
            AppHarness.PlainPageForCameraPage();
            AppHarness.Tap(home.MarketHomeViewModel.ScanTappedCommand);
            return AppHarness.Shows<CameraPageModel>();
        }

        /// <summary>The modal pages shown (the camera's container, popups), oldest first.</summary>
        static Page[] ModalPages() => HeadlessPlatform.Run(() => Application.Current.MainPage.Navigation.ModalStack.ToArray());

        /// <summary>The camera push the app makes ends in the Leadtools licence error (a crash on a device); the page stays.</summary>
        static void AssertCameraStoppedAtLicence(int errorsBefore)
        {
            var error = Assert.IsType<RasterException>(HeadlessPlatform.Errors.Skip(errorsBefore).Single());
            Assert.Equal(RasterExceptionCode.NotInitialized, error.Code);
            Assert.Contains("CameraPage..ctor", error.StackTrace);
            Assert.IsType<MarketHomeTabbedPageModel>(Screen.CurrentPage.BindingContext);
        }

        /// <summary>The scan button can't open the camera without a licence.</summary>
        [Fact]
        public void ScanButton_StopsAtLicence()
        {
            var home = GuestAtMarket();
            var errors = HeadlessPlatform.Errors.Count;
            AppHarness.Tap(home.MarketHomeViewModel.ScanTappedCommand);
            AssertCameraStoppedAtLicence(errors);
        }

        /// <summary>
        /// Code A checks the buyer in to showroom A, and the scan-complete popup's "Showroom details"
        /// closes the camera and shows A's details.
        /// </summary>
        [Fact]
        public void ScanShowroomCode_ChecksIn_AndOpensTheShowroomDetails()
        {
            var camera = Scan(GuestAtMarket());
            AppHarness.Tap(camera.DetectedBarcodeCommand, new DetectedBarcodeEventArgs { Text = MarketData.ScanCodeA });

            var popup = AppHarness.Shows<ScanCompletePopupPageModel>();
            Assert.Equal((MarketData.ExhibitorA, MarketData.AlderHome, MarketData.FloorMapA), (popup.CoreBrandId, popup.ScannedLocationName, popup.ScannedLocation));
            Assert.Equal(MarketData.ExhibitorA, HeadlessPlatform.Run(() => Showrooms().GetCheckedInShowroom(MarketData.MarketId).ExhibitorCoreBrandId));

            AppHarness.Tap(popup.ShowroomDetailsCommand);
            Assert.Equal(MarketData.AlderHome, AppHarness.Shows<ShowroomDetailsPageModel>().Brand.Name);
            Assert.Empty(ModalPages());
        }

        /// <summary>A code of another site, and one of an exhibitor not in the market, say "Something went wrong".</summary>
        [Fact]
        public void ForeignOrUnknownCode_SaysSomethingWentWrong_AndChecksNothingIn()
        {
            var home = GuestAtMarket();
            var camera = Scan(home);

            foreach (var code in new[] { "https://elsewhere.example/" + MarketData.ExhibitorA, "https://mobileapp.example/CORE-Z" })
            {
                AppHarness.Tap(camera.DetectedBarcodeCommand, new DetectedBarcodeEventArgs { Text = code });
                var message = AppHarness.Shows<MessagePopupPageModel>();
                Assert.Equal("Something went wrong", message.Title);
                AppHarness.Tap(message.OptionStartButtonCommand); // Try Again
                Assert.True(camera.IsScanning);
            }
            Assert.False(HeadlessPlatform.Run(() => Showrooms().GetCheckedInShowroom(MarketData.MarketId).IsValidShowroom));
        }

        /// <summary>After a scan of showroom A, "add snaps" and a picture: the photo is in the album and in A's visit.</summary>
        [Fact]
        public void SnapAfterScan_SavesPhotoToAlbumAndShowroomVisit()
        {
            var home = GuestAtMarket();
            var camera = Scan(home);
            AppHarness.Tap(camera.DetectedBarcodeCommand, new DetectedBarcodeEventArgs { Text = MarketData.ScanCodeA });
            AppHarness.Tap(AppHarness.Shows<ScanCompletePopupPageModel>().AddSnapsCommand);
            AppHarness.Tap(camera.CameraModeChangedCommand, new CameraModeChangedEventArgs { OldValue = CameraMode.Scan, NewValue = camera.CameraMode });

            AppHarness.Tap(camera.PhotoCapturedCommand, new PhotoCapturedEventArgs { ImageData = Picture });
            HeadlessPlatform.WaitIdle(500);

            Assert.Equal(CaptureMode.Photo, camera.CaptureMode);
            var identifier = camera.ThumbnailPhoto.Identifier;
            Assert.StartsWith("Gift Spring " + DateTime.UtcNow.Year + "/" + MarketData.AlderHome + " - " + MarketData.MarketName + "/", identifier);
            Assert.True(FreshIOC.Container.Resolve<Common.Interfaces.IPhotoAlbumService>().ImageExists(identifier));
            var saved = HeadlessPlatform.Run(() => Showrooms().GetShowroomPhotos(camera.Brand).Select(p => (p.PhotoUri, p.ShowroomVisit.ExhibitorCoreBrandId)).ToArray());
            Assert.Equal(new[] { (identifier, MarketData.ExhibitorA) }, saved);
            Assert.Empty(AppHarness.Alerts());
        }

        /// <summary>
        /// Snap with no showroom checked in: the picker's search finds the Birch showrooms; choosing one opens the camera on
        /// it; the camera's change showroom goes back to the picker, and another choice opens the camera on that one.
        /// </summary>
        [Fact]
        public void SnapWithoutShowroom_SearchAndSelectShowroom_GoesOnToCamera_AndChangeShowroomPicksAnother()
        {
            var home = GuestAtMarket();
            AppHarness.PlainPageForCameraPage();
            AppHarness.Tap(home.MarketHomeViewModel.ScanAndSnapTappedCommand);
            var picker = AppHarness.Shows<SelectShowroomPageModel>();

            AppHarness.Tap(picker.SearchTextDidChange, new TextChangedEventArgs("", "birch"));
            HeadlessPlatform.WaitUntil(() => picker.Brands.Count == 2);
            Assert.Equal(new[] { MarketData.BirchGarden, MarketData.BirchStudio }, HeadlessPlatform.Run(() => picker.Brands.Select(b => b.Name).OrderBy(n => n).ToArray()));

            AppHarness.Tap(picker.ShowroomSelectedCommand, HeadlessPlatform.Run(() => picker.Brands.First(b => b.Name == MarketData.BirchStudio)));
            var camera = AppHarness.Shows<CameraPageModel>();
            Assert.Equal((CameraMode.Snap, MarketData.BirchStudio), (camera.CameraMode, camera.Brand.Name));

            AppHarness.Tap(camera.ChangeShowroomTappedCommand);
            picker = AppHarness.Shows<SelectShowroomPageModel>();
            AppHarness.Tap(picker.SearchTextDidChange, new TextChangedEventArgs("", "alder"));
            HeadlessPlatform.WaitUntil(() => picker.Brands.Count == 2);
            AppHarness.Tap(picker.ShowroomSelectedCommand, HeadlessPlatform.Run(() => picker.Brands.First(b => b.Name == MarketData.AlderHome)));

            Assert.Equal(MarketData.AlderHome, AppHarness.Shows<CameraPageModel>().Brand.Name);
            Assert.Single(ModalPages());
        }

        /// <summary>The camera switched from scan to snap with no showroom closes and opens the picker.</summary>
        [Fact]
        public void ScanSwitchedToSnapWithoutShowroom_OpensThePicker()
        {
            var camera = Scan(GuestAtMarket());

            AppHarness.Tap(camera.CameraModeChangedCommand, new CameraModeChangedEventArgs { OldValue = CameraMode.Scan, NewValue = CameraMode.Snap });

            AppHarness.Shows<SelectShowroomPageModel>();
            Assert.IsType<PriroNia.Pages.SelectShowroomPage>(Assert.Single(ModalPages()));
        }

        /// <summary>A search shorter than two letters lists every showroom.</summary>
        [Fact]
        public void OneLetterSearch_ListsAllShowrooms()
        {
            var home = GuestAtMarket();
            AppHarness.Tap(home.MarketHomeViewModel.ScanAndSnapTappedCommand);
            var picker = AppHarness.Shows<SelectShowroomPageModel>();

            AppHarness.Tap(picker.SearchTextDidChange, new TextChangedEventArgs("", "b"));
            HeadlessPlatform.WaitIdle(600);

            Assert.Equal(4, HeadlessPlatform.Run(() => picker.Brands.Count));
        }

        /// <summary>A registered buyer sees the home tutorial once; after "reset tutorials" in the flyout, again.</summary>
        [Fact]
        public void HomeTutorial_ShownOnce_AndAgainAfterReset()
        {
            BuyerAtMarkets();
            OpenMarket();
            AppHarness.Tap(AppHarness.Shows<TutorialPopupPageModel>().GotItTappedCommand);
            AppHarness.Shows<MarketHomeTabbedPageModel>();

            Screen.PressBack();
            OpenMarket();
            HeadlessPlatform.WaitIdle(1500);
            Assert.IsType<MarketHomeTabbedPageModel>(Screen.CurrentPage.BindingContext);

            var flyout = HeadlessPlatform.Run(() => Screen.ShownChain.OfType<FlyoutPage>().Select(f => f.Flyout.BindingContext).OfType<AppFlyoutPageModel>().Single());
            AppHarness.Tap(flyout.ResetTutorialsCommand);
            Screen.PressBack();
            OpenMarket();
            AppHarness.Shows<TutorialPopupPageModel>();
        }

        /// <summary>Types searches in the brand directory, each left to settle past the 0.4 s throttle.</summary>
        static void Search(MarketHomeTabbedPageModel home, params string[] texts)
        {
            foreach (var text in texts)
            {
                AppHarness.Tap(home.BrandDirectoryViewModel.SearchTextDidChangeCommand, new TextChangedEventArgs("", text));
                HeadlessPlatform.WaitIdle(600);
            }
        }

        static MarketHomeTabbedPageModel GuestAtBrandDirectory()
        {
            var home = GuestAtMarket();
            HeadlessPlatform.Run(() => home.SelectedTabHostIndex = 1);
            HeadlessPlatform.WaitIdle();
            return home;
        }

        /// <summary>The fifth search asks for a review; "yes" asks the store for one.</summary>
        [Fact]
        public void FifthSearch_PromptsForReview_YesRequestsStoreReview()
        {
            var home = GuestAtBrandDirectory();
            var store = (StoreReviewStandIn)CrossStoreReview.Current;
            var requests = store.RequestCount;

            Search(home, "al", "alder", "bi", "birch");
            Assert.IsType<MarketHomeTabbedPageModel>(Screen.CurrentPage.BindingContext);
            Search(home, "home");

            AppHarness.Tap(AppHarness.Shows<ReviewPopupPageModel>().ReviewCommand);
            Assert.Equal(requests + 1, store.RequestCount);
            Assert.IsType<MarketHomeTabbedPageModel>(Screen.CurrentPage.BindingContext);
        }

        /// <summary>"No" requests nothing, and no second prompt comes within 24 hours (the tenth search).</summary>
        [Fact]
        public void ReviewPromptAnsweredNo_RequestsNothing_AndNoSecondPromptThatDay()
        {
            var home = GuestAtBrandDirectory();
            var store = (StoreReviewStandIn)CrossStoreReview.Current;
            var requests = store.RequestCount;

            Search(home, "al", "alder", "bi", "birch", "home");
            AppHarness.Tap(AppHarness.Shows<ReviewPopupPageModel>().CloseButtonTappedCommand);
            Search(home, "ki", "kids", "ga", "garden", "studio");

            Assert.IsType<MarketHomeTabbedPageModel>(Screen.CurrentPage.BindingContext);
            Assert.Equal(requests, store.RequestCount);
        }

        /// <summary>
        /// A notification opened on the landing page with a link to showroom A reaches A's showroom details; back at
        /// the market home, a second one reaches B's.
        /// </summary>
        [Fact]
        public void NotificationsWithShowroomLinks_OpenShowroomDetails_OneAfterTheOther()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Start();
            AppHarness.Shows<LandingPageModel>();

            Assert.Equal(MarketData.AlderHome, AppHarness.OpenShowroomNotification(MarketData.ExhibitorA).Brand.Name);
            Screen.PressBack();
            AppHarness.Shows<MarketHomeTabbedPageModel>();

            Assert.Equal(MarketData.BirchStudio, AppHarness.OpenShowroomNotification(MarketData.ExhibitorB).Brand.Name);
        }

        /// <summary>Malformed links (a market id that isn't a number, a wrong host) say "Invalid Deep Link" and go nowhere.</summary>
        [Fact]
        public void InvalidLink_SaysInvalidDeepLink()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Start();
            AppHarness.Shows<LandingPageModel>();

            foreach (var link in new[] { "oblador://mobileapp.example/markets/spring", $"oblador://elsewhere.example/markets/{MarketData.MarketId}" })
                HeadlessPlatform.Run(() => OneSignal.Default.SimulateNotificationOpened(link));
            HeadlessPlatform.WaitIdle(500);

            Assert.Equal(2, AppHarness.Alerts().Count(a => a.StartsWith("Invalid Deep Link: ")));
            Assert.IsType<LandingPageModel>(Screen.CurrentPage.BindingContext);
        }
    }
}
