namespace PriroNia.Common.Constants
{
	/// <summary>
	/// Constants for analytics events.
	/// </summary>
	public static class AnalyticsConstants
	{
		/// <summary>
		/// Literal text reported in place of a user id when none is known.
		/// </summary>
		public static readonly string NotSetUserId = "not set";
	}
}
