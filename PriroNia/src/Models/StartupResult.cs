/*
 * Event arguments describing startup checks: internet access, installed and store app versions,
 * compatibility, any exception and the minimum required version. Those six are fixed by the
 * constructor through private setters. Only AuthenticatedUser can be set afterwards, so it can be
 * filled in once sign-in finishes.
 */
using PriroNia.Common.Models;
using System;

namespace PriroNia.Models
{
    public class StartupResult : EventArgs
    {
        public bool IsInternetAccessAvailable { get; private set; }

        public AppVersion InstalledAppVersion { get; private set; }

        public AppVersion StoreAppVersion { get; private set; }

        public bool IsAppCompatible { get; private set; }

        public Exception Exception { get; private set; }

        public Version MinimumRequiredVersion { get; private set; }

        public User AuthenticatedUser { get; set; }

        public StartupResult(bool isInternetAccessAvailable, AppVersion installedAppInfo, AppVersion storeAppInfo, bool isAppCompatible, Exception exception, Version minimumRequiredVersion)
        {
            IsInternetAccessAvailable = isInternetAccessAvailable;
            InstalledAppVersion = installedAppInfo;
            StoreAppVersion = storeAppInfo;
            IsAppCompatible = isAppCompatible;
            Exception = exception;
            MinimumRequiredVersion = minimumRequiredVersion;
        }

        /// <summary>
        /// Chains to the six-argument constructor, then adds the user. The shorter constructor
        /// leaves AuthenticatedUser null.
        /// </summary>
        public StartupResult(bool isInternetAccessAvailable, AppVersion installedAppInfo, AppVersion storeAppInfo, bool isAppCompatible, Exception exception, Version minimumRequiredVersion, User authenticatedUser)
            :this(isInternetAccessAvailable, installedAppInfo, storeAppInfo, isAppCompatible, exception, minimumRequiredVersion)
        {
            AuthenticatedUser = authenticatedUser;
        }
    }
}
