/*
 * Checks that a first app start stops at a licence message, while the landing page model shows and
 * the startup page sits first in the screen history.
 */
using System.Linq;
using PriroNia.PageModels;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void FirstStart_StopsAtTheLicenceCheck_AndBehindIt_ShowsStartupThenLanding()
        {
            var device = new AppHarness();

            // Start returns the licence prompt that halts the first run.
            var licence = device.Start();

            Assert.Contains("license", licence.Message);
            AppHarness.Shows<LandingPageModel>();
            Assert.Equal("StartupPage", Screen.History.First().GetType().Name);
        }
    }
}
