/*
 * Specialises the cancelled-operation exception for lost connectivity. It always asks for an
 * alert, takes its title and button text from NetworkingConstants, and reports the InternetOutage
 * interaction. The alert message is the message given to the constructor.
 */
using System;
using PriroNia.Common.Constants;


namespace PriroNia.Common.Exceptions
{
	/// <summary>
	/// Exception indicating that there's no internet access.
	/// </summary>
	public class InternetOutageException : OperationCancelledException
	{
		public override bool ShowAlert => true;
		public override String AlertTitle => NetworkingConstants.NO_INTERNET_ACCESS_ALERT_TITLE;
		public override String AlertMessage => Message;
		public override String AlertButtonText => NetworkingConstants.NO_INTERNET_ACCESS_ALERT_BUTTON_TEXT;
		public override String Interaction => ExternalLoggingConstants.InternetOutage;

		public InternetOutageException(String message, Exception innerException)
			: base(message, innerException)
		{
			// intentionally blank
		}
	}
}
