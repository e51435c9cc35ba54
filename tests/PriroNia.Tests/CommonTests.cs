/*
 * Tests three shared helpers: the connectivity service's change events and internet wait, user
 * preferences persisted across instances, and the string helper's splitting and date-range
 * formatting. The class joins the "App" collection, and every test starts with the host reporting
 * internet access and ends by reporting null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Common.Services;
using Xamarin.Essentials;
using Xunit;

namespace PriroNia.Tests
{
    [Collection("App")]
    public class CommonTests : IDisposable
    {
        /// <summary>
        /// Reporting internet first means the first None report below is a real change from a known
        /// state.
        /// </summary>
        public CommonTests() => Connectivity.HostReport(NetworkAccess.Internet);

        public void Dispose() => Connectivity.HostReport(null);

        /// <summary>
        /// Profiler that records nothing, so the service can be built without a real profiling
        /// service.
        /// </summary>
        class NoProfiling : ITimeProfilerService
        {
            public void Enable(bool enable) { }
            public TimeProfileEvent Start(Type type, string methodName, params object[] methodArguments) => null;
            public void Stop(TimeProfileEvent startEvent, string result = null) { }
        }

        [Fact]
        public async Task ConnectivityService_ReportsEachChangeOnceAndWaitsForInternet()
        {
            var service = new ConnectivityService(new NoProfiling(), null);
            var changes = 0;
            service.NetworkAccessChanged += (_, e) => changes++;

            Connectivity.HostReport(NetworkAccess.None);
            // A repeat of the same value must not raise a second event, so changes stays at 1.
            Connectivity.HostReport(NetworkAccess.None);
            Assert.Equal(1, changes);
            Assert.False(service.IsInternetAccessAvailable);
            // With no access, the active connection reads Unknown.
            Assert.Equal(ConnectionProfile.Unknown, service.CurrentActiveConnection());

            // Offline: the wait ends true as soon as access comes back, before its timeout.
            var wait = service.WaitForInternetAccessAsync(100, 5000);
            // The delay lets the wait begin while offline, so its true result must come from
            // access returning rather than from an initial check.
            await Task.Delay(200);
            Connectivity.HostReport(NetworkAccess.Internet);
            // WaitAsync caps the await at two seconds, so a wait that ignored the change fails the
            // test instead of running out its 5000.
            Assert.True(await wait.WaitAsync(TimeSpan.FromSeconds(2)));

            // Online and staying online: the positive timeout answers true; offline and staying offline: false.
            Assert.True(await service.WaitForInternetAccessAsync(100, 100));
            // Local access is not internet, so the short wait ends false.
            Connectivity.HostReport(NetworkAccess.Local);
            Assert.False(await service.WaitForInternetAccessAsync(100, 100));
        }

        [Fact]
        public void UserPreferences_KeepTutorialsLoadedMarketsAndDeviceIdAcrossInstances()
        {
            var preferences = new UserPreferences();
            preferences.EnableTutorial(TutorialType.Camera);
            Assert.False(preferences.IsTutorialDismissed(TutorialType.Camera));
            preferences.DismissTutorial(TutorialType.Camera);

            // A fresh GUID keeps market flags stored by earlier runs from matching this user.
            var userId = Guid.NewGuid().ToString();
            preferences.SetMarketLoaded(userId, 1);
            preferences.SetMarketLoaded(userId, 12);
            // Marking market 1 twice is harmless; one clear still removes it.
            preferences.SetMarketLoaded(userId, 1);

            var again = new UserPreferences();
            Assert.True(again.IsTutorialDismissed(TutorialType.Camera));
            Assert.True(again.IsMarketLoaded(userId, 12));
            Assert.False(again.IsMarketLoaded(userId, 2));
            Assert.Equal(preferences.DeviceId, again.DeviceId);
            again.ClearAllMarketsLoaded(userId);
            // A third instance shows the clear was stored, not only held by again.
            Assert.False(new UserPreferences().IsMarketLoaded(userId, 1));
        }

        [Fact]
        public void StringHelper_SplitsTextAndNumberRunsAndFormatsDates()
        {
            // Letter and digit runs split apart, and the space separates AB from 12.
            var components = StringHelper.GetStringComponents("AB 12C3");
            Assert.Equal(new[] { "AB", "C" }, components.TextComponents);
            Assert.Equal(new[] { 12, 3 }, components.NumericComponents);
            Assert.Empty(StringHelper.GetStringComponents(null).TextComponents);

            Assert.Matches("^[A-Z0-9]{8}$", StringHelper.GetRandomAlphaNumericString(8));
            // Dates in the same month and year show both only once.
            Assert.Equal("May 3rd - 7th 2026", StringHelper.GetFormattedDateRange(new DateTime(2026, 5, 3), new DateTime(2026, 5, 7)));
            Assert.Equal("March 30th - April 2nd 2026", StringHelper.GetFormattedDateRange(new DateTime(2026, 3, 30), new DateTime(2026, 4, 2)));
            // A range across years abbreviates the months and gives each year.
            Assert.Equal("Dec 30th 2026 - Jan 2nd 2027", StringHelper.GetFormattedDateRange(new DateTime(2026, 12, 30), new DateTime(2027, 1, 2)));
        }
    }
}
