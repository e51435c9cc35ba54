using System;
using System.IO;
using System.Linq;
using FreshMvvm;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models.MarketsPageItems;
using PriroNia.PageModels;
using QRCoder;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    [Collection("App")]
    public class MarketsJobsTests
    {
        static BuyerMarketItem Market(MarketsPageModel markets) => HeadlessPlatform.Run(() => markets.BuyerMarketItems.OfType<BuyerMarketItem>().First());

        /// <summary>A tap on a market's row: the list selects it and raises ItemTapped.</summary>
        static void TapRow(MarketsPageModel markets, BuyerMarketItem item)
        {
            HeadlessPlatform.Run(() => markets.SelectedItem = item);
            AppHarness.Tap(markets.MarketSelectedCommand);
        }

        static AppFlyoutPageModel OpenFlyout(MarketsPageModel markets)
        {
            AppHarness.Tap(markets.HamburgerTappedCommand);
            var flyout = (FlyoutPage)Screen.ShownChain.First(p => p is FlyoutPage f && f.Flyout.BindingContext is AppFlyoutPageModel);
            Assert.True(flyout.IsPresented);
            return (AppFlyoutPageModel)flyout.Flyout.BindingContext;
        }

        /// <summary>The [device] lines printed while the taps run.</summary>
        static string[] DeviceCalls(Action taps)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try { taps(); }
            finally { Console.SetOut(console); }
            return output.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[device]")).ToArray();
        }

        static void ServeReplaced(AppHarness device, string collection, string text, string by)
        {
            var file = Path.Combine(device.Server, collection + ".json");
            File.WriteAllText(file, File.ReadAllText(file).Replace(text, by));
        }

        /// <summary>A guest continues from the landing page to the markets list, which shows the active market only.</summary>
        [Fact]
        public void Guest_SeesTheActiveMarketInTheMarketsList()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Start();

            AppHarness.Tap(AppHarness.Shows<LandingPageModel>().AnonymousSignInCommand);
            var markets = AppHarness.Shows<MarketsPageModel>();

            var names = HeadlessPlatform.Run(() => markets.BuyerMarketItems.OfType<BuyerMarketItem>().Select(i => i.BuyerMarket.Name).ToArray());
            Assert.Equal(new[] { MarketData.MarketName }, names);
        }

        /// <summary>A buyer's list puts the markets the buyer is registered for first, then the others, each by start date.</summary>
        [Fact]
        public void Buyer_SeesRegisteredMarketsFirst()
        {
            var device = new AppHarness();
            device.ServeMarket();
            static string Date(int days) => $"[{DateTime.UtcNow.Date.AddDays(days).Ticks}, 0]";
            var file = Path.Combine(device.Server, "Market.json");
            File.WriteAllText(file, File.ReadAllText(file).TrimEnd(']') + $$"""
                , {"_id": {"$oid": "6650000000000000000a0302"}, "marketId": 302, "name": "Early Home Market", "eventCode": "EHM25",
                 "cycleFromDate": {{Date(-3)}}, "cycleToDate": {{Date(5)}}, "fromDate": {{Date(-2)}}, "toDate": {{Date(4)}}}]
                """);

            var markets = device.BuyerAtMarkets();

            var names = HeadlessPlatform.Run(() => markets.BuyerMarketItems.OfType<BuyerMarketItem>().Select(i => i.BuyerMarket.Name).ToArray());
            Assert.Equal(new[] { MarketData.MarketName, "Early Home Market" }, names);
        }

        /// <summary>Pulling the list down brings in what changed on the server.</summary>
        [Fact]
        public void PullToRefresh_ShowsTheMarketAsTheServerNowHasIt()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.GuestAtMarkets();
            ServeReplaced(device, "Market", MarketData.MarketName, "Spring Home Market");

            AppHarness.Tap(markets.RefreshUserMarketGroupsCommand);

            Assert.Equal("Spring Home Market", Market(markets).BuyerMarket.Name);
            Assert.False(markets.IsRefreshing);
        }

        /// <summary>Tapping a market syncs its data and opens its home; the tabs show its brand directory, plan and map.</summary>
        [Fact]
        public void TappingAMarket_OpensItsHome_WithItsBrandsInTheDirectoryTab()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.GuestAtMarkets();

            TapRow(markets, Market(markets));
            var home = AppHarness.Shows<MarketHomeTabbedPageModel>();
            var tabs = ((ContentPage)Screen.CurrentPage).FindByName<Sharpnado.Tabs.TabHostView>("TabHost");
            HeadlessPlatform.Run(() => tabs.SelectedIndex = 1);
            HeadlessPlatform.WaitIdle(300);

            Assert.Equal(MarketData.MarketId, home.BuyerMarket.MarketId);
            Assert.Equal(1, home.SelectedViewModelIndex);
            var brands = HeadlessPlatform.Run(() => home.BrandDirectoryViewModel.Brands.Select(b => b.Name).OrderBy(n => n).ToArray());
            Assert.Equal(new[] { MarketData.AlderHome, MarketData.AlderKids, MarketData.BirchGarden, MarketData.BirchStudio }, brands);
        }

        /// <summary>Offline, a market not yet synced alerts "No internet"; one opened before opens from the device.</summary>
        [Fact]
        public void Offline_AMarketNotYetSyncedAlerts_OneSyncedBeforeOpens()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.GuestAtMarkets();
            Connectivity.HostReport(NetworkAccess.None);

            TapRow(markets, Market(markets));
            Assert.Contains(AppHarness.Alerts(), a => a.StartsWith("No Internet Access"));
            Assert.IsType<MarketsPageModel>(Screen.CurrentPage.BindingContext);

            Connectivity.HostReport(NetworkAccess.Internet);
            TapRow(markets, Market(markets));
            AppHarness.Shows<MarketHomeTabbedPageModel>();
            Screen.PressBack();
            AppHarness.Shows<MarketsPageModel>();
            Connectivity.HostReport(NetworkAccess.None);
            TapRow(markets, Market(markets));
            Assert.Equal(MarketData.MarketId, AppHarness.Shows<MarketHomeTabbedPageModel>().BuyerMarket.MarketId);
        }

        /// <summary>A market tapped while the flyout menu is open is not opened.</summary>
        [Fact]
        public void MarketTappedWithTheFlyoutOpen_IsNotOpened()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.GuestAtMarkets();
            OpenFlyout(markets);

            TapRow(markets, Market(markets));

            Assert.IsType<MarketsPageModel>(Screen.CurrentPage.BindingContext);
        }

        /// <summary>A buyer not registered for the market opens its registration link in the browser.</summary>
        [Fact]
        public void UnregisteredBuyer_RegisterOpensTheMarketsRegistrationLink()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.BuyerAtMarkets("buyer-0002");
            var market = Market(markets);
            Assert.False(market.BuyerMarket.IsUserRegistered);

            var calls = DeviceCalls(() => AppHarness.Tap(markets.RegisterCommand, market));

            Assert.Equal(new[] { "[device] Browser.Open External https://register.example/" + MarketData.EventCode }, calls);
        }

        /// <summary>A market with no registration link alerts instead of opening the browser.</summary>
        [Fact]
        public void Register_WithoutARegistrationLink_Alerts()
        {
            var device = new AppHarness();
            device.ServeMarket();
            ServeReplaced(device, "Market", "https://register.example/" + MarketData.EventCode, "");
            var markets = device.BuyerAtMarkets("buyer-0002");

            var calls = DeviceCalls(() => AppHarness.Tap(markets.RegisterCommand, Market(markets)));

            Assert.Empty(calls);
            Assert.Contains("Error: Registration information is not available right now.", AppHarness.Alerts());
        }

        /// <summary>A registered buyer's registration summary shows the QR code of badge, event, name and account.</summary>
        [Fact]
        public void RegisteredBuyer_RegistrationSummaryShowsTheBadgeQrCode()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.BuyerAtMarkets();

            AppHarness.Tap(markets.ShowRegistrationSummaryCommand, Market(markets));
            var summary = AppHarness.Shows<RegistrationSummaryPageModel>();

            var expected = new BitmapByteQRCode(new QRCodeGenerator().CreateQrCode("4711$" + MarketData.EventCode + "$Jo$Buyer$Jo's Gifts", QRCodeGenerator.ECCLevel.Q)).GetGraphic(20);
            Assert.Equal(expected, summary.QRCodeData);
        }

        /// <summary>The flyout menu shows the buyer and opens help, feedback and the partner site in the browser, closing after each.</summary>
        [Fact]
        public void FlyoutMenu_ShowsTheBuyer_AndOpensHelpFeedbackAndPartnerLinks()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.BuyerAtMarkets();
            var flyout = OpenFlyout(markets);
            Assert.Equal(("jb", "Jo Buyer", "jo@gifts.example"), (flyout.UserInitials, flyout.UserFullName, flyout.UserEmail));

            var calls = DeviceCalls(() =>
            {
                AppHarness.Tap(flyout.HelpAndSupportTappedCommand);
                OpenFlyout(markets);
                AppHarness.Tap(flyout.GiveFeedbackTappedCommand);
                OpenFlyout(markets);
                AppHarness.Tap(flyout.OblaDorAndMoreTappedCommand);
            });

            Assert.Equal(new[] { "[device] Browser.Open External https://support.example/hc/en-us/categories/market-app",
                "[device] Browser.Open External https://mobileapp.example/app-feedback", "[device] Browser.Open External https://www.WHOLESALEPLUS.EXAMPLE" }, calls);
            Assert.False(FreshIOC.Container.Resolve<IAppStateManager>().FlyoutContainer.IsFlyoutOpen);
        }

        /// <summary>After a modal page (a deep-linked showroom) was shown and closed, the hamburger on the markets page opens the menu.</summary>
        [Fact]
        public void FlyoutMenu_OpensOnMarkets_AfterAModalPageWasShownAndClosed()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var markets = device.GuestAtMarkets();
            AppHarness.OpenShowroomNotification(MarketData.ExhibitorA);
            Screen.PressBack();
            AppHarness.Shows<MarketHomeTabbedPageModel>();
            Screen.PressBack();
            Assert.Same(markets, AppHarness.Shows<MarketsPageModel>());

            OpenFlyout(markets);
            Assert.True(FreshIOC.Container.Resolve<IAppStateManager>().FlyoutContainer.IsFlyoutOpen);
        }

        /// <summary>The flyout lists the buyer's past market; tapping it opens its activity: the showroom in the buyer's plan.</summary>
        [Fact]
        public void PastMarket_OpensItsActivity_WithTheShowroomsOfThePlan()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var flyout = OpenFlyout(device.BuyerAtMarkets());
            Assert.Equal(new[] { MarketData.PastMarketName }, flyout.MarketActivities.Select(m => m.BuyerMarket.Name));

            AppHarness.Tap(flyout.MarketSelectedCommand, flyout.MarketActivities[0]);
            var activity = AppHarness.Shows<MarketPastActivityPageModel>();

            Assert.Equal(("1 showroom", "0 photos"), (activity.FormattedVisitedShowrooms, activity.FormattedPhotosInfo));
            Assert.Equal(new[] { (MarketData.ExhibitorA, MarketData.RoomA) }, activity.VisitedShowrooms.Select(s => (s.ExhibitorCoreBrandId, s.Room)));

            // Once the page is closed, a change to the plan no longer rebuilds its summary.
            var shown = activity.VisitedShowrooms;
            Screen.PressBack();
            HeadlessPlatform.Run(() =>
            {
                var plans = FreshIOC.Container.Resolve<DataStorage.Interfaces.IDataService>().GetMarketPlanService();
                plans.SaveScheduleForPlan(plans.GetMarketPlans(MarketData.PastMarketId)[0].MarketPlan, DateTime.Today);
            });
            HeadlessPlatform.WaitIdle(300);
            Assert.Same(shown, activity.VisitedShowrooms);
        }

        /// <summary>Offline, a past market not yet synced alerts "No Internet Access" and opens nothing.</summary>
        [Fact]
        public void PastMarket_OfflineAndNotSynced_Alerts()
        {
            var device = new AppHarness();
            device.ServeMarket();
            var flyout = OpenFlyout(device.BuyerAtMarkets());
            Connectivity.HostReport(NetworkAccess.None);

            AppHarness.Tap(flyout.MarketSelectedCommand, flyout.MarketActivities[0]);

            Assert.Contains(AppHarness.Alerts(), a => a.StartsWith("No Internet Access"));
            Assert.IsType<MarketsPageModel>(Screen.CurrentPage.BindingContext);
        }

        /// <summary>With the beta flag on, a guest's flyout offers seller access, which opens the configured seller link.</summary>
        [Fact]
        public void SellerAccess_WithTheBetaFlag_OpensTheSellerLinkForAGuest()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Flags("""{"beta-seller-functionality": true}""");
            var flyout = OpenFlyout(device.GuestAtMarkets());
            Assert.True(flyout.ShouldShowSellerAccess);

            AppHarness.Tap(flyout.SellerAccessTappedCommand);
            var seller = AppHarness.Shows<SellerWebViewPageModel>();

            Assert.Equal((MarketData.SellerLink, "BETA ACCESS"), (seller.URLlink, seller.Title));
        }

        /// <summary>Without the flag seller access is not offered; with no seller link configured the tap opens nothing.</summary>
        [Fact]
        public void SellerAccess_HiddenWithoutTheFlag_AndNothingOpensWithoutALink()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Serve("AppConfiguration");
            Assert.False(OpenFlyout(device.GuestAtMarkets()).ShouldShowSellerAccess);

            device.Flags("""{"beta-seller-functionality": true}""");
            var flyout = OpenFlyout(device.GuestAtMarkets());
            AppHarness.Tap(flyout.SellerAccessTappedCommand);

            Assert.IsType<MarketsPageModel>(Screen.CurrentPage.BindingContext);
        }

        /// <summary>With the menu flag on, the development tools reset review tracking, simulate a client reset (signed out) and crash the app.</summary>
        [Fact]
        public void DevelopmentTools_ResetReviewTracking_SimulateClientReset_AndCrash()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Flags("""{"menu-options": true}""");
            var flyout = OpenFlyout(device.GuestAtMarkets());
            Assert.True(flyout.ShouldShowDeveloperTools);
            AppHarness.Tap(flyout.ShowDevelopmentToolsCommand);
            var tools = AppHarness.Shows<DevelopmentToolsPageModel>();
            var preferences = FreshIOC.Container.Resolve<IUserPreferences>();
            preferences.EnjoyingAppCountPerDay = 2;
            preferences.ReviewPromptCountPerYear = 3;

            AppHarness.Tap(tools.ResetRequestReviewTrackingCommand);
            Assert.Equal((0, 0), (preferences.EnjoyingAppCountPerDay, preferences.ReviewPromptCountPerYear));

            AppHarness.Tap(tools.SimulateClientResetCommand);
            AppHarness.Shows<LandingPageModel>();
            Assert.Contains(AppHarness.Alerts(), a => a.StartsWith("This Will Be Quick!"));

            AppHarness.Tap(tools.CrashApplicationCommand);
            Assert.True(Platform.CurrentActivity.IsFinishing);
        }

        /// <summary>The font icons page lists the app font's single-character icons; tapping one opens its page.</summary>
        [Fact]
        public void FontIcons_ListsTheFontsIcons_AndOpensOne()
        {
            var device = new AppHarness();
            device.ServeMarket();
            device.Flags("""{"menu-options": true}""");
            var flyout = OpenFlyout(device.GuestAtMarkets());
            AppHarness.Tap(flyout.ShowDevelopmentToolsCommand);
            AppHarness.Tap(AppHarness.Shows<DevelopmentToolsPageModel>().ShowAvailableFontIconsCommand);
            var icons = AppHarness.Shows<FontIconsPageModel>();

            Assert.Equal(VelvizaFontHelper.GetAllValues().Where(v => v.value.Length == 1).Select(v => v.name), icons.AllFontIcons.Select(i => i.FontIconNameString));
            AppHarness.Tap(icons.ItemTappedCommand, icons.AllFontIcons[3]);
            Assert.Same(icons.AllFontIcons[3], AppHarness.Shows<FontIconPageModel>().FontIconDisplay);
        }
    }
}
