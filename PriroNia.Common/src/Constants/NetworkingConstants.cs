/*
 * Wording for the alert about lost internet access; InternetOutageException uses the title and
 * button text, but its message comes from the exception itself.
 */
namespace PriroNia.Common.Constants
{
	/// <summary>
	/// Identifiers for networking controls and data.
	/// </summary>
	public static class NetworkingConstants
	{
		public static readonly string NO_INTERNET_ACCESS_ALERT_TITLE = "No Internet Access";
		public static readonly string NO_INTERNET_ACCESS_ALERT_MESSAGE = "Make sure you're connected to wifi or cellular data and try again.";
		public static readonly string NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT = "OK";
	}
}
