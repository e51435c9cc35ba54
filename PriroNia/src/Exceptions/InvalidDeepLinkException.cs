/*
 * Deep link exception whose base resolves to PriroNia.Exceptions.InvalidOperationException from
 * this namespace, not to System.InvalidOperationException.
 */
using System;

namespace PriroNia.Exceptions
{
    public class InvalidDeepLinkException : InvalidOperationException
    {
        public InvalidDeepLinkException(string message) : base(message)
        {
        }

        public InvalidDeepLinkException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
