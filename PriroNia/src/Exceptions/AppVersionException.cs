/*
 * Exception for app version failures, built from a message alone or a message wrapping an inner
 * exception.
 */
using System;

namespace PriroNia.Exceptions
{
    public class AppVersionException : Exception
    {
        public AppVersionException(string message)
            : base(message)
        {
        }

        public AppVersionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
