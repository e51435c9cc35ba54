using System;


namespace PriroNia.Common.Exceptions
{
	/// <summary>
	/// Exception indicating that there's no internet access.
	/// </summary>
	public class InternetTimeoutException : InternetOutageException
	{
		/// <summary>
		/// Inherits every alert value and Interaction, so timeouts are logged as InternetOutage.
		/// </summary>
		public InternetTimeoutException(String message, Exception innerException)
			: base(message, innerException)
		{
			// intentionally blank
		}
	}
}
