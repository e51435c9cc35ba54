using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using Xamarin.Essentials;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// The installed version is the one the host reports for the app; the store version is read
    /// from the app's Play Store listing page.
    /// </summary>
    public class AppVersionService : AppVersionServiceBase
    {
        /// <summary>
        /// The listing page shows the current version in its data as [[["1.2.3"]]; older pages
        /// showed it after a "Current Version" label.
        /// </summary>
        private static readonly Regex StoreVersionPattern = new Regex(
            @"\[\[\[""(?<v>\d+(\.\d+)+)""\]\]|Current Version.*?>(?<v>\d+(\.\d+)+)<",
            RegexOptions.Singleline);

        private readonly IAppSettings appSettings;

        public AppVersionService(IExternalLoggingService externalLoggingService, IAppSettings appSettings)
            : base(externalLoggingService)
        {
            this.appSettings = appSettings;
        }

        public override AppVersion InstalledAppVersion =>
            new AppVersion(appSettings.AndroidPackageName, Version.Parse(VersionTracking.CurrentVersion), AppStoreListingUrl);

        protected override string AppStoreListingUrl =>
            $"{appSettings.AppStoreListingUrl}?id={appSettings.AndroidPackageName}&hl=en&gl={CountryCode}";

        protected override AppVersion ParseAppInfoFromStoreResponse(string content)
        {
            var match = StoreVersionPattern.Match(content);
            if (!match.Success)
            {
                throw new FormatException("No version found in the store listing.");
            }

            return new AppVersion(appSettings.AndroidPackageName, Version.Parse(match.Groups["v"].Value), AppStoreListingUrl);
        }

        public override Task OpenAppInStore(AppVersion appInfo)
        {
            return Browser.OpenAsync(appInfo.Url, BrowserLaunchMode.External);
        }
    }
}
