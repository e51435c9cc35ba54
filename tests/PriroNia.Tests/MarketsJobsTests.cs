using System.Linq;
using PriroNia.Models.MarketsPageItems;
using PriroNia.PageModels;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    [Collection("App")]
    public class MarketsJobsTests
    {
        /// <summary>J9: a guest continues from the landing page to the markets list, which shows the active market only.</summary>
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
    }
}
