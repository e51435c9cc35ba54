/*
 * Holds the string names of events and interactions sent to external logging, and each value is
 * spelled exactly like its field name. These are static readonly fields rather than constants, so
 * they cannot be used in case labels or attribute arguments. InternetOutage and OperationCancelled
 * are read by the exception types' Interaction properties.
 */
namespace PriroNia.Common.Constants
{
	/// <summary>
	/// Values for external logging that are also present in the web/js app.
	/// </summary>
	/// <example>
	/// {
	///     "module":"Cart",
	///     "action":"Navigated To",
	///     "label":"Cart tab tapped",
	///     "interaction":""
	/// }
	/// </example>
	public static class ExternalLoggingConstants
	{
		public static readonly string SignInWithExistingToken = "SignInWithExistingToken";
		public static readonly string SignInAttemptWhileOffline = "SignInAttemptWhileOffline";
		public static readonly string NewSignIn = "NewSignIn";
		public static readonly string SignUpTapped = "SignUpTapped";
		public static readonly string SignInTapped = "SignInTapped";
		public static readonly string SignOutTapped = "SignOutTapped";
		public static readonly string NavigateToMarketsTapped = "NavigateToMarketsTapped";
		public static readonly string ManualClientResetReceived = "ManualClientResetReceived";
		public static readonly string ManualClientResetFailed = "ManualClientResetFailed";
		public static readonly string ManualClientResetCompleted = "ManualClientResetCompleted";
		public static readonly string IncompatibleAppAtLaunch = "IncompatibleAppAtLaunch";
		public static readonly string IncompatibleAppAtResume = "IncompatibleAppAtResume";
		public static readonly string AppVersionCompatibilityHttpRequest = "AppVersionCompatibilityHttpRequest";
		/// <summary>
		/// Returned as Interaction by InternetOutageException, and so also by
		/// InternetTimeoutException, which inherits it without overriding it.
		/// </summary>
		public static readonly string InternetOutage = "InternetOutage";
		/// <summary>
		/// Default Interaction for OperationCancelledException and for any subclass that does not
		/// override it.
		/// </summary>
		public static readonly string OperationCancelled = "OperationCancelled";
		public static readonly string ShowroomPhotoAdded = "ShowroomPhotoAdded";
		public static readonly string RealmSessionPropertyChanged = "RealmSessionPropertyChanged";
		public static readonly string LowMemoryWarning = "LowMemoryWarning";
	}
}
