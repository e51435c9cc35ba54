/*
 * Holds the key strings under which user and session properties are recorded for analytics. Each
 * field is static readonly, so the strings are read at run time rather than copied into callers.
 */
namespace PriroNia.Constants
{
    public static class AnalyticsUserPropNames
    {

        public static readonly string AppId = "appId";
        public static readonly string SessionId = "sessionid";
        public static readonly string AppVersion = "appVersion";
        public static readonly string AppUserId = "appUserId";
        public static readonly string FirstName = "firstName";
        public static readonly string LastName = "lastName";
        public static readonly string Email = "email";
        /// <summary>
        /// The key text, such as "deviceOS", is what shows up in the recorded data, not the field
        /// name. Here, on the next line and on Screen, the two differ.
        /// </summary>
        public static readonly string Platform = "deviceOS";
        public static readonly string PlatformName = "deviceOSVers";
        public static readonly string AutoLogin = "autoLogin";
        public static readonly string Screen = "page";
    }
}
