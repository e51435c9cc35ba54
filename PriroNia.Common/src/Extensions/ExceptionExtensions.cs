using System;
using System.Text;


namespace PriroNia.Common.Extensions
{
	/// <summary>
	/// Provides debug reporting extension methods for <see cref="Exception"/> types.
	/// </summary>
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Gets a debug reporting string for an <see cref="Exception"/>.
		/// </summary>
		public static string ToDebugString(this Exception exception)
		{
			// stringify
			var reports = 0;
			// Each pass appends one line, outermost exception first. A null exception throws
			// NullReferenceException on the first access.
			var builder = new StringBuilder();
			var currentException = exception;
			// A do-while always reports the exception passed in, even when it has no inner
			// exception.
			do
			{
				// The level starts at 1 for the outermost exception. With two nested inner
				// exceptions the lines carry levels 1, 2 and 3.
				builder.AppendLine(ConstructTopLevelExceptionDebugString(currentException, ++reports));
				currentException = currentException.InnerException;
			}
			while (currentException != null);
			return builder.ToString();
		}

		/// <summary>
		/// Only the type name and message are reported. Stack traces and data are left out.
		/// </summary>
		private static string ConstructTopLevelExceptionDebugString(Exception exception, int level)
		{
			return $"{exception.GetType().FullName} InnerExceptionLevel: {level} Message: {exception.Message}";
		}
	}
}
