namespace PriroNia.Common.Constants
{
	/// <summary>
	/// Values for web/js app that are also present in the native app.
	/// </summary>
	public static class WebConstants
	{
		/// <summary>
		/// The const copies exist for places that need compile-time constants, such as attribute
		/// arguments. Keep each pair equal to its readonly twin.
		/// </summary>
		public const string MobileAppSchemeConstant = "oblador";
		public const string MobileAppDomainConstant = "mobileapp.example";
		public static readonly string MobileAppScheme = "oblador";
		public static readonly string MobileAppDomain = "mobileapp.example";
		/// <summary>
		/// Built from MobileAppDomain when the type initializes, so editing only the const leaves
		/// the URLs unchanged.
		/// </summary>
		public static readonly string MobileAppRootUrl = $"https://{MobileAppDomain}/";
		public static readonly string MobileAppFeedbackUrl = $"{MobileAppRootUrl}app-feedback";
	}
}
