/*
 * Supplies the title, message and single button label for a no-internet alert, as static readonly
 * strings.
 */
namespace PriroNia.Constants
{
    public static class NetworkConnectivityConstants
    {
        public static readonly string NO_INTERNET_ACCESS_ALERT_TITLE      = "No Internet Access";
        public static readonly string NO_INTERNET_ACCESS_ALERT_MESSAGE    = "Make sure you're connected to wifi or cellular data and try again.";
        public static readonly string NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT = "OK";
    }
}
