/*
 * Decides at startup whether the installed app version is still compatible by comparing it with
 * the version fetched from the app store, and packs the outcome into a StartupResult. Check treats
 * a missing store version and any internet outage or timeout as compatible, marking the latter as
 * no internet access. Other failures, including a failed version comparison, are carried in the
 * result's exception with compatibility false. The two properties build fixed results for cases
 * where no check is run.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Services {
    public class AppCompatibilityChecker : IAppCompatibilityChecker {
        private readonly IAppVersionService appVersionService;
        private readonly IInternetOutageHelper internetOutageHelper;

        /// <summary>
        /// Gets a service result which should be used any time we don't need to do a compatibility check at all.
        /// </summary>
        public StartupResult NoCompatibilityCheckRequired {
            get {
                // Reports internet access and compatibility as true, with no store version or
                // exception, and the installed version as the effective version.
                return new StartupResult(true, appVersionService.InstalledAppVersion, null, true, null, appVersionService.InstalledAppVersion.Version);
            }
        }

        /// <summary>
        /// Gets a service result from an operation that didn't proceed because we didn't have internet access.
        /// </summary>
        public StartupResult NoInternetAccess {
            get {
                // Same as the result above except that internet access is false; the app is still
                // treated as compatible.
                return new StartupResult(false, appVersionService.InstalledAppVersion, null, true, null, appVersionService.InstalledAppVersion.Version);
            }
        }

        public AppCompatibilityChecker(IAppVersionService appVersionService, IInternetOutageHelper internetOutageHelper) {
            this.appVersionService = appVersionService;
            this.internetOutageHelper = internetOutageHelper;
        }

        /// <summary>
        /// Asks the store for the latest version and compares it with the installed one. For
        /// example, a store version newer than the installed one makes CompareTo positive and the
        /// app incompatible, while an equal or older store version keeps it compatible.
        /// </summary>
        public async Task<StartupResult> Check() {
            bool isInternetAccessAvailable = true;
            AppVersion installedAppVersion = appVersionService.InstalledAppVersion;
            AppVersion appStoreVersion = null;
            Exception exception = null;
            bool isAppCompatible = false;
            try {
                appStoreVersion = await appVersionService.GetAppStoreVersion();
                isAppCompatible = (appStoreVersion == null       // If we're unable to find the app store version, we assume it's compatible.
                    || CompareInstalledAppVersionTo(appStoreVersion, installedAppVersion) <= 0); ;
            }
            catch (Exception ex) {
                // Outages and timeouts count as compatible with no exception recorded; any other
                // failure is kept as the exception and compatibility stays false.
                if (internetOutageHelper.IsInternetOutage(ex) || internetOutageHelper.IsInternetTimeout(ex)) {
                    isInternetAccessAvailable = false;
                    isAppCompatible = true;
                }
                else {
                    exception = ex;
                }
            }

            // The last argument is the store version when one was fetched and the installed
            // version otherwise.
            return new StartupResult(isInternetAccessAvailable, installedAppVersion, appStoreVersion,
                isAppCompatible, exception, appStoreVersion != null ? appStoreVersion.Version : installedAppVersion.Version);
        }

        /// <summary>
        /// Wraps any comparison failure in AppCompatibilityException with both versions in the
        /// message; Check then handles it like any other exception.
        /// </summary>
        private static int CompareInstalledAppVersionTo(AppVersion appStoreVersion, AppVersion installedAppVersion) {
            try {
                return appStoreVersion.Version.CompareTo(installedAppVersion.Version);
            }
            catch (Exception ex) {
                throw new AppCompatibilityException($"Error comparing current app version number with latest. Bundle version={installedAppVersion} and app store version={appStoreVersion} .", ex);
            }
        }
    }
}
