/*
 * Shares its name with System.InvalidOperationException but derives directly from Exception, so a
 * catch for the System type won't catch it.
 */
using System;

namespace PriroNia.Exceptions
{
    public class InvalidOperationException : Exception
    {
        public InvalidOperationException(string message) : base(message)
        {
        }

        public InvalidOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
