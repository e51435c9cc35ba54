/*
 * Provides the status texts for each startup stage: initializing, checking disk space, waiting for
 * internet access and checking for updates. It also holds a text for each way startup can end. All
 * are static readonly strings.
 */
using System;

namespace PriroNia.Constants
{
    public static class StartupConstants
    {
        public static readonly string StartupTextInitializing = "Initializing";

        public static readonly string StartupTextCheckingForDiskSpace = "Checking For Disk Space";

        public static readonly string StartupTextWaitingForInternetAccess = "Waiting for Internet Access";

        public static readonly string StartupTextCheckingForAppUpdates = "Checking For App Updates";

        /// <summary>
        /// The double space between the sentences is part of the string and will appear as written.
        /// </summary>
        public static readonly string StartupTextCompletedWithException = "An error occurred while checking for app updates.  Please try again later.";

        public static readonly string StartupTextCompletedWithoutInternetAccess     = "No Internet Access";
        /// <summary>
        /// Contains a {0} placeholder to be filled by string.Format with the required version. Used
        /// without formatting, the braces appear literally.
        /// </summary>
        public static readonly string StartupTextCompletedWithAppIncompatible       = "Version {0} is required for continued use of the app.";
        public static readonly string StartupTextCompletedWithoutLoggedInUser       = "Authenticating";
        public static readonly string StartupTextCompletedWithoutSynchronization    = "Synchronizing data";
        public static readonly string StartupTextCompletedWithUnexpectedState       = "unexpected state";
    }
}
