using System;
using System.IO;
using System.Linq;
using System.Text;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Components;
using PriroNia.Controls.FilterPillSearch;
using PriroNia.DataStorage.Models;
using PriroNia.Events;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Models.MarketsPageItems;
using PriroNia.PageModels;
using PriroNia.Pages;
using PriroNia.TabViews;
using PriroNia.ViewModels;
using Sharpnado.Tabs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    /// <summary>The market home, the brand directory and its filters, the brand popup and the market plan.</summary>
    [Collection("App")]
    public class DirectoryPlanJobsTests
    {
        const string All = "Alder Home, Alder Kids, Birch Garden, Birch Studio";
        const int HomeTab = 0, BrandsTab = 1, PlanTab = 2;

        /// <summary>A guest's market home offers log-in, and a market information link opens in the browser.</summary>
        [Fact]
        public void Guest_HomeOffersLogIn_AndOpensMarketInformation()
        {
            var home = OpenMarketAsGuest().MarketHomeViewModel;
            var screen = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                AppHarness.Tap(home.OpenMarketInfoCommand, home.BuyerMarket.Market.DisplayAttributes[0]);
            }
            finally
            {
                Console.SetOut(screen);
            }

            Assert.True(home.ShouldShowLogInNow);
            Assert.Equal("GIFT", home.MarketName);
            Assert.Contains("[device] Browser.Open External https://market.example/hours", output.ToString());
        }

        /// <summary>A market information entry without a link shows an error instead of opening the browser.</summary>
        [Fact]
        public void MarketInformationWithoutLink_ShowsError()
        {
            var home = OpenMarketAsGuest().MarketHomeViewModel;

            AppHarness.Tap(home.OpenMarketInfoCommand, home.BuyerMarket.Market.DisplayAttributes[1]);

            Assert.Equal(new[] { "Error: There isn’t any market information." }, AppHarness.Alerts());
        }

        /// <summary>A buyer's home lists the plan (showrooms not yet visited first) and a plan item opens its showroom.</summary>
        [Fact]
        public void Buyer_HomeListsThePlanNotVisitedFirst_AndOpensAShowroom()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.AlderHome, MarketData.BirchStudio);
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.AlderHome));
            ShowTab(HomeTab);
            var home = market.MarketHomeViewModel;

            Assert.Equal(new[] { MarketData.BirchStudio, MarketData.AlderHome }, HeadlessPlatform.Run(() => home.MarketPlanItems.Select(i => i.BrandName).ToArray()));
            AppHarness.Tap(home.PlanItemTappedCommand, HeadlessPlatform.Run(() => home.MarketPlanItems[0]));
            Assert.Equal(MarketData.BirchStudio, AppHarness.Shows<ShowroomDetailsPageModel>().Title);
        }

        /// <summary>Quick search on the home opens the brand directory; typing a name lists the brands that contain it.</summary>
        [Fact]
        public void QuickSearch_OpensTheDirectory_AndSearchListsMatchingBrands()
        {
            var market = OpenMarketAsGuest();

            AppHarness.Tap(market.MarketHomeViewModel.QuickSearchTappedCommand);
            var directory = market.BrandDirectoryViewModel;
            Type("birch");

            Assert.Equal(BrandsTab, market.SelectedTabHostIndex);
            Assert.Equal("Birch Garden, Birch Studio", Names(directory));
        }

        /// <summary>A one-letter search shows the unfiltered list, and clearing the search lists every brand again.</summary>
        [Fact]
        public void OneLetterOrEmptySearch_ListsAllBrands()
        {
            var directory = OpenDirectoryAsGuest();

            Type("b");
            Assert.Equal(All, Names(directory));
            Type("birch");
            Type("");
            Assert.Equal(All, Names(directory));
        }

        /// <summary>A search that matches no brand shows the no-results state.</summary>
        [Fact]
        public void SearchWithNoMatch_ShowsNoResults()
        {
            var directory = OpenDirectoryAsGuest();

            Type("zzz");

            Assert.Equal("", Names(directory));
            Assert.Equal("0 matching brands", HeadlessPlatform.Run(() => ((GroupedBrandsList)DirectoryView().FindByName("GroupedList")).ResultsText));
        }

        /// <summary>Each filter popup lists the market's choices; applying one filters the brands, clearing its pill lists all again.</summary>
        [Theory]
        [InlineData("category", "Home Decor", "Candles", "Alder Home")]
        [InlineData("location", "Building 2", "Floor 3", "Birch Garden, Birch Studio")]
        [InlineData("style", null, "Farmhouse", "Alder Home, Alder Kids")]
        [InlineData("product attributes", null, "Eco-friendly", "Birch Garden, Birch Studio")]
        [InlineData("price point", null, "$$", "Alder Home, Alder Kids")]
        [InlineData("showroom details", null, "Appointment only", "Birch Garden, Birch Studio")]
        public void FilterPopup_AppliesAndClears(string pill, string group, string choice, string expected)
        {
            var directory = OpenDirectoryAsGuest();

            AppHarness.Tap(directory.FilterPillTappedCommand, Pill(pill));
            Choose(AppHarness.Shows<BaseFilterBrandPageModel>(), group, choice);
            Assert.Equal(expected, Names(directory));
            Assert.True(Pill(pill).FilterPill.Active);

            AppHarness.Tap(directory.FilterPillClearedCommand, Pill(pill));
            Assert.Equal(All, Names(directory));
        }

        /// <summary>The new and showroom-specials pills filter in place; clear all lists every brand again.</summary>
        [Fact]
        public void NewAndSpecialsPills_Filter_AndClearAllListsAllBrands()
        {
            var directory = OpenDirectoryAsGuest();

            AppHarness.Tap(directory.FilterPillTappedCommand, Pill("new"));
            Assert.Equal("Birch Garden, Birch Studio", Names(directory));
            AppHarness.Tap(directory.FilterPillTappedCommand, Pill("new"));
            AppHarness.Tap(directory.FilterPillTappedCommand, Pill("showroom specials"));
            Assert.Equal("Alder Home", Names(directory));

            AppHarness.Tap(directory.ClearAllFiltersCommand);
            Assert.Equal(All, Names(directory));
        }

        /// <summary>The visited pill lists the brands of the showrooms the buyer visited, or of those not visited.</summary>
        [Fact]
        public void Buyer_VisitedPill_FiltersByVisit()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio);
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.BirchStudio));
            ShowTab(BrandsTab);
            var directory = market.BrandDirectoryViewModel;

            AppHarness.Tap(directory.FilterPillTappedCommand, Pill("visited"));
            var visited = AppHarness.Shows<VisitedFilterBrandPageModel>();
            AppHarness.Tap(visited.VisitedCommand);
            AppHarness.Tap(visited.ApplySelectionsCommand);
            Assert.Equal("Birch Garden, Birch Studio", Names(directory));

            AppHarness.Tap(directory.FilterPillTappedCommand, Pill("visited"));
            visited = AppHarness.Shows<VisitedFilterBrandPageModel>();
            AppHarness.Tap(visited.NotVisitedCommand);
            AppHarness.Tap(visited.ApplySelectionsCommand);
            Assert.Equal("Alder Home, Alder Kids", Names(directory));
        }

        /// <summary>"View results" with nothing chosen is ignored: the popup stays open and the list unfiltered.</summary>
        [Fact]
        public void ApplyWithNothingChosen_IsIgnored()
        {
            var directory = OpenDirectoryAsGuest();

            AppHarness.Tap(directory.FilterPillTappedCommand, Pill("style"));
            var style = AppHarness.Shows<StyleFilterBrandPageModel>();
            AppHarness.Tap(style.ApplySelectionsCommand);

            Assert.Same(style, Screen.CurrentPage.BindingContext);
            Assert.Equal(All, Names(directory));
            Assert.False(Pill("style").FilterPill.Active);
        }

        /// <summary>Tapping a brand opens its popup (name, showroom location, not visited); its showroom link opens the showroom.</summary>
        [Fact]
        public void BrandPopup_ShowsTheBrand_AndOpensItsShowroom()
        {
            var directory = OpenDirectoryAsGuest();

            AppHarness.Tap(directory.BrandSelectedCommand, Brand(directory, MarketData.BirchGarden));
            var popup = AppHarness.Shows<BrandDetailPopupPageModel>();

            Assert.Equal(MarketData.BirchGarden, popup.Brand.Name);
            Assert.Equal(MarketData.BirchStudio, popup.PrimaryBrandName);
            Assert.Contains(MarketData.RoomB, popup.Location);
            Assert.Equal("not visited", popup.FormattedVisitDate);
            AppHarness.Tap(popup.ShowroomDetailsCommand);
            Assert.Equal(MarketData.BirchStudio, AppHarness.Shows<ShowroomDetailsPageModel>().Title);
        }

        /// <summary>The first tap on a brand while the search keyboard is up only closes the keyboard.</summary>
        [Fact]
        public void FirstTapWhileSearching_OnlyClosesTheKeyboard()
        {
            var directory = OpenDirectoryAsGuest();

            AppHarness.Tap(directory.SearchEntryFocusedCommand);
            AppHarness.Tap(directory.BrandSelectedCommand, Brand(directory, MarketData.AlderHome));
            Assert.IsType<MarketHomeTabbedPage>(Screen.CurrentPage);

            AppHarness.Tap(directory.BrandSelectedCommand, Brand(directory, MarketData.AlderHome));
            Assert.Equal(MarketData.AlderHome, AppHarness.Shows<BrandDetailPopupPageModel>().Brand.Name);
        }

        /// <summary>A buyer adds a brand to the plan from the directory and the brand popup, and removes one again.</summary>
        [Fact]
        public void Buyer_AddsBrandsToThePlan_AndRemovesOne()
        {
            var market = OpenMarketAsBuyer();
            ShowTab(BrandsTab);
            var directory = market.BrandDirectoryViewModel;

            AppHarness.Tap(directory.TogglePlanForBrandCommand, Brand(directory, MarketData.AlderHome));
            AppHarness.Tap(directory.BrandSelectedCommand, Brand(directory, MarketData.BirchStudio));
            AppHarness.Tap(AppHarness.Shows<BrandDetailPopupPageModel>().MarketPlanActionCommand);
            AppHarness.Tap(directory.TogglePlanForBrandCommand, Brand(directory, MarketData.AlderHome));

            Assert.Null(Brand(directory, MarketData.AlderHome).MarketPlan);
            Assert.Equal(new[] { MarketData.BirchStudio }, PlanBrands(MarketData.MarketId));
        }

        /// <summary>A guest's plan toggle adds nothing.</summary>
        [Fact]
        public void Guest_PlanToggle_AddsNothing()
        {
            var directory = OpenDirectoryAsGuest();

            AppHarness.Tap(directory.TogglePlanForBrandCommand, Brand(directory, MarketData.AlderHome));

            Assert.Null(Brand(directory, MarketData.AlderHome).MarketPlan);
            Assert.Empty(PlanBrands(MarketData.MarketId));
        }

        /// <summary>A brand on the plan is marked visited from its popup; the planner shows it visited.</summary>
        [Fact]
        public void Buyer_MarksAShowroomVisited()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio);
            ShowTab(BrandsTab);
            var directory = market.BrandDirectoryViewModel;

            AppHarness.Tap(directory.BrandSelectedCommand, Brand(directory, MarketData.BirchStudio));
            AppHarness.Tap(AppHarness.Shows<BrandDetailPopupPageModel>().MarketPlanActionCommand);

            Assert.True(PlanItem(planner, MarketData.BirchStudio).HasBeenVisited);
            Assert.Equal(1, PlanItem(planner, MarketData.BirchStudio).VisitedCount);
        }

        /// <summary>A visited showroom is not visited again, and its brand can't be toggled off the plan.</summary>
        [Fact]
        public void VisitedShowroom_IsNotVisitedAgain_NorRemovedByToggle()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.AlderHome);
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.AlderHome));
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.AlderHome));
            ShowTab(BrandsTab);
            var directory = market.BrandDirectoryViewModel;

            AppHarness.Tap(directory.TogglePlanForBrandCommand, Brand(directory, MarketData.AlderHome));

            Assert.Equal(1, PlanItem(planner, MarketData.AlderHome).VisitedCount);
            Assert.Equal(new[] { MarketData.AlderHome }, PlanBrands(MarketData.MarketId));
        }

        /// <summary>The planner lists the plan by date added; it filters visited and not visited, and sorts by name.</summary>
        [Fact]
        public void Buyer_Planner_FiltersAndSorts()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio, MarketData.AlderHome);
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.AlderHome));

            Assert.Equal("Unscheduled: Birch Studio, Alder Home", Plan(planner));
            AppHarness.Tap(planner.FilterSelectedCommand, MarketPlanFilters.ViewVisited);
            Assert.Equal("Unscheduled: Alder Home", Plan(planner));
            AppHarness.Tap(planner.FilterSelectedCommand, MarketPlanFilters.ViewNotVisited);
            Assert.Equal("Unscheduled: Birch Studio", Plan(planner));
            AppHarness.Tap(planner.FilterSelectedCommand, MarketPlanFilters.ViewAll);
            AppHarness.Tap(planner.SortButtonTappedCommand);
            AppHarness.Tap(planner.SortActionTappedCommand, MarketPlanSortActions.Alphabetical);
            Assert.Equal("Unscheduled: Alder Home, Birch Studio", Plan(planner));
        }

        /// <summary>While the custom sort is edited, a filter tap is ignored.</summary>
        [Fact]
        public void FilterWhileEditingCustomSort_IsIgnored()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio, MarketData.AlderHome);
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.AlderHome));

            AppHarness.Tap(planner.SortActionTappedCommand, MarketPlanSortActions.EditCustomSort);
            AppHarness.Tap(planner.FilterSelectedCommand, MarketPlanFilters.ViewVisited);

            Assert.Equal(MarketPlanFilters.ViewAll, planner.SelectedFilter);
            Assert.Equal("Unscheduled: Birch Studio, Alder Home", Plan(planner));
        }

        /// <summary>Swiping a plan item not yet visited removes it from the plan.</summary>
        [Fact]
        public void Buyer_SwipeRemovesAPlanItem()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio, MarketData.AlderHome);

            AppHarness.Tap(planner.ItemSwipedRightCommand, PlanItem(planner, MarketData.BirchStudio));

            Assert.Equal("Unscheduled: Alder Home", Plan(planner));
            Assert.Equal(new[] { MarketData.AlderHome }, PlanBrands(MarketData.MarketId));
        }

        /// <summary>Swiping a visited plan item keeps it and says why.</summary>
        [Fact]
        public void SwipeOnAVisitedItem_KeepsItAndSaysWhy()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.AlderHome);
            AppHarness.Tap(planner.MarkAsVisitedTappedCommand, PlanItem(planner, MarketData.AlderHome));

            AppHarness.Tap(planner.ItemSwipedRightCommand, PlanItem(planner, MarketData.AlderHome));

            Assert.Equal("unable to remove", AppHarness.Shows<MessagePopupPageModel>().Title);
            Assert.Equal(new[] { MarketData.AlderHome }, PlanBrands(MarketData.MarketId));
        }

        /// <summary>A plan item is scheduled on a market day; the planner groups it under that day, before the unscheduled ones.</summary>
        [Fact]
        public void Buyer_SchedulesAPlanItem()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio, MarketData.AlderHome);
            var day = market.BuyerMarket.Market.FromDate.Value.Date.AddDays(1);

            Schedule(planner, MarketData.AlderHome, day.ToString("dddd, MMM d"));

            Assert.Equal(day.ToString("dddd, MMM d") + ": Alder Home; Unscheduled: Birch Studio", Plan(planner));
        }

        /// <summary>Saving with "Unscheduled" checked takes a scheduled item back to the unscheduled ones.</summary>
        [Fact]
        public void SavingUnscheduled_ClearsTheSchedule()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.AlderHome);
            Schedule(planner, MarketData.AlderHome, market.BuyerMarket.Market.FromDate.Value.Date.ToString("dddd, MMM d"));

            Schedule(planner, MarketData.AlderHome, "Unscheduled");

            Assert.Equal("Unscheduled: Alder Home", Plan(planner));
        }

        /// <summary>
        /// One plan item is scheduled and another taken off in one main-thread turn; the plan service's
        /// subscription gets both commits at once, and the planner shows the scheduled item under its day.
        /// </summary>
        [Fact]
        public void ScheduleAndRemoveInOneTurn_PlannerShowsBoth()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio, MarketData.AlderHome);
            var day = market.BuyerMarket.Market.FromDate.Value.Date.AddDays(1);
            var errors = HeadlessPlatform.Errors.Count;

            HeadlessPlatform.Run(() =>
            {
                var plans = FreshIOC.Container.Resolve<DataStorage.Interfaces.IDataService>().GetMarketPlanService();
                plans.SaveScheduleForPlan(PlanItem(planner, MarketData.AlderHome).MarketPlan, day);
                plans.RemoveMarketPlanItem(PlanItem(planner, MarketData.BirchStudio));
            });
            HeadlessPlatform.WaitIdle(300);

            Assert.Empty(HeadlessPlatform.Errors.Skip(errors));
            Assert.Equal(day.ToString("dddd, MMM d") + ": Alder Home", Plan(planner));
        }

        /// <summary>Two plan items taken off in one main-thread turn reach the plan service as one change; both leave the plan.</summary>
        [Fact]
        public void TwoRemovedInOneTurn_BothLeaveThePlan()
        {
            var market = OpenMarketAsBuyer();
            var planner = AddToPlan(market, MarketData.BirchStudio, MarketData.AlderHome);
            var errors = HeadlessPlatform.Errors.Count;

            HeadlessPlatform.Run(() =>
            {
                var plans = FreshIOC.Container.Resolve<DataStorage.Interfaces.IDataService>().GetMarketPlanService();
                plans.RemoveMarketPlanItem(PlanItem(planner, MarketData.BirchStudio));
                plans.RemoveMarketPlanItem(PlanItem(planner, MarketData.AlderHome));
            });
            HeadlessPlatform.WaitIdle(300);

            Assert.Empty(HeadlessPlatform.Errors.Skip(errors));
            Assert.Empty(PlanBrands(MarketData.MarketId));
        }

        // ---- the way there, as a user goes ----

        /// <summary>A new device: the landing page, continue as a guest, tap the market.</summary>
        static MarketHomeTabbedPageModel OpenMarketAsGuest()
        {
            var device = new AppHarness();
            device.ServeMarket();
            return AppHarness.OpenMarket(device.GuestAtMarkets());
        }

        static BrandDirectoryViewModel OpenDirectoryAsGuest()
        {
            var market = OpenMarketAsGuest();
            ShowTab(BrandsTab);
            return market.BrandDirectoryViewModel;
        }

        /// <summary>
        /// A registered buyer who signed in before: the tokens and preferences a previous session left are stored
        /// through the app's own services, the app is started with no network (the session is restored from the stored
        /// tokens), the network comes back, the buyer taps the market.
        /// </summary>
        static MarketHomeTabbedPageModel OpenMarketAsBuyer()
        {
            var device = new AppHarness();
            device.ServeMarket();
            return AppHarness.OpenMarket(device.BuyerAtMarkets());
        }

        /// <summary>Taps a tab of the market home's tab bar.</summary>
        static void ShowTab(int index)
        {
            HeadlessPlatform.Run(() => ((TabHostView)Screen.History.OfType<MarketHomeTabbedPage>().Last().FindByName("TabHost")).SelectedIndex = index);
            HeadlessPlatform.WaitIdle(300);
        }

        /// <summary>Adds the brands to the plan from their directory rows, then opens the plan tab.</summary>
        static MarketPlannerViewModel AddToPlan(MarketHomeTabbedPageModel market, params string[] brands)
        {
            ShowTab(BrandsTab);
            foreach (var brand in brands)
                AppHarness.Tap(market.BrandDirectoryViewModel.TogglePlanForBrandCommand, Brand(market.BrandDirectoryViewModel, brand));
            ShowTab(PlanTab);
            return market.MarketPlannerViewModel;
        }

        static void Schedule(MarketPlannerViewModel planner, string brand, string date)
        {
            AppHarness.Tap(planner.SelectDateCommand, PlanItem(planner, brand));
            var popup = AppHarness.Shows<ScheduleDatesPopupPageModel>();
            HeadlessPlatform.Run(() => popup.Dates.First(d => d.DateString == date).IsChecked = true);
            AppHarness.Tap(popup.SaveScheduleCommand);
            HeadlessPlatform.WaitIdle(300);
        }

        static BrandDirectoryView DirectoryView() => (BrandDirectoryView)FreshIOC.Container.Resolve<IAppStateManager>().BrandDirectoryView;

        /// <summary>Types into the directory's search entry and waits out the search's throttle.</summary>
        static void Type(string text)
        {
            HeadlessPlatform.Run(() => ((Entry)DirectoryView().FindByName("SearchEntry")).Text = text);
            HeadlessPlatform.WaitIdle(1000);
        }

        /// <summary>What a tap on a filter pill of the directory's filter row hands its command.</summary>
        static FilterPillEventArgs Pill(string name) => HeadlessPlatform.Run(() =>
        {
            var row = (SearchFilter)DirectoryView().FindByName("SearchFilter");
            return new FilterPillEventArgs { FilterPillHandler = row, FilterPill = row.Filters.First(f => f.FilterName == name) };
        });

        /// <summary>In the open filter popup: opens the group (if any), ticks the choice, taps "view results".</summary>
        static void Choose(BaseFilterBrandPageModel popup, string group, string choice)
        {
            switch (popup)
            {
                case CategoryFilterBrandPageModel category:
                    AppHarness.Tap(category.HeaderSelectedCommand, category.MarketCategories.First(g => g.Key == group));
                    AppHarness.Tap(category.FloorSelectedCommand, category.MarketCategories.SelectMany(g => g).First(c => c.SubCategory.DisplayName == choice));
                    AppHarness.Tap(category.ApplySelectionsCommand);
                    break;
                case LocationFilterBrandPageModel location:
                    AppHarness.Tap(location.HeaderSelectedCommand, location.MarketLocations.First(g => g.Key == group));
                    AppHarness.Tap(location.FloorSelectedCommand, location.MarketLocations.SelectMany(g => g).First(f => f.FloorInformation.Name == choice));
                    AppHarness.Tap(location.ApplySelectionsCommand);
                    break;
                case StyleFilterBrandPageModel style:
                    AppHarness.Tap(style.StyleSelectedCommand, style.Styles.First(s => s.DisplayName == choice));
                    AppHarness.Tap(style.ApplySelectionsCommand);
                    break;
                case ProductAttributesFilterBrandPageModel attributes:
                    AppHarness.Tap(attributes.ProductAttributesSelectedCommand, attributes.ProductAttributes.First(a => a.DisplayName == choice));
                    AppHarness.Tap(attributes.ApplySelectionsCommand);
                    break;
                case PricePointFilterBrandPageModel pricePoint:
                    AppHarness.Tap(pricePoint.PricePointSelectedCommand, pricePoint.PricePoints.First(p => p.DisplayName == choice));
                    AppHarness.Tap(pricePoint.ApplySelectionsCommand);
                    break;
                case ShowroomDetailsFilterBrandPageModel details:
                    AppHarness.Tap(details.ShowroomDetailsSelectedCommand, details.ShowroomDetails.First(d => d.DisplayName == choice));
                    AppHarness.Tap(details.ApplySelectionsCommand);
                    break;
            }
        }

        static VisitedBrand Brand(BrandDirectoryViewModel directory, string name) => HeadlessPlatform.Run(() => directory.Brands.First(b => b.Name == name));

        static string Names(BrandDirectoryViewModel directory) => HeadlessPlatform.Run(() => string.Join(", ", directory.Brands.Select(b => b.Name)));

        static MarketPlanModel PlanItem(MarketPlannerViewModel planner, string brand) =>
            HeadlessPlatform.Run(() => planner.FilteredMarketPlanItems.SelectMany(g => g).First(i => i.BrandName == brand));

        /// <summary>The planner's list as shown: "day: brand, brand; day: brand".</summary>
        static string Plan(MarketPlannerViewModel planner) => HeadlessPlatform.Run(() =>
            string.Join("; ", planner.FilteredMarketPlanItems.Select(g => g.ScheduledDate + ": " + string.Join(", ", g.Select(i => i.BrandName)))));

        /// <summary>The brands on the buyer's plan for the market, as the app's plan service holds them.</summary>
        static string[] PlanBrands(int marketId) => HeadlessPlatform.Run(() =>
            FreshIOC.Container.Resolve<DataStorage.Interfaces.IDataService>().GetMarketPlanService().GetMarketPlans(marketId).Select(p => p.BrandName).ToArray());
    }
}
