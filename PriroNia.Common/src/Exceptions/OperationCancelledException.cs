/*
 * Base exception that carries the alert wording and the logging interaction for a cancelled
 * operation; subclasses override the virtual properties to change either. By default it shows an
 * alert titled "Login Failed" with an OK button, and the message as its body.
 */
using System;
using PriroNia.Common.Constants;


namespace PriroNia.Common.Exceptions
{
	/// <summary>
	/// Exception indicating that the current operation was cancelled.
	/// </summary>
	public class OperationCancelledException : Exception
	{
		public virtual bool ShowAlert => true;
		public virtual String AlertTitle => "Login Failed";
		public virtual String AlertMessage => Message;
		public virtual String AlertButtonText => "OK";
		public virtual String Interaction => ExternalLoggingConstants.OperationCancelled;

		public OperationCancelledException(String message, Exception innerException)
			: base(message, innerException)
		{
			// intentionally blank
		}

		/// <summary>
		/// innerException must not be null, because its Message becomes this exception's message.
		/// </summary>
		public OperationCancelledException(Exception innerException)
			: base(innerException.Message, innerException)
		{
			// intentionally blank
		}
	}
}
