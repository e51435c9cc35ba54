/*
 * Exception for app compatibility failures, built from a message alone or from a message wrapping
 * an inner exception.
 */
using System;

namespace PriroNia.Exceptions
{
    public class AppCompatibilityException : Exception
    {
        public AppCompatibilityException(string message)
                    : base(message)
        {
        }

        public AppCompatibilityException(string message, Exception innerException)
                    : base(message, innerException)
        {
        }
    }
}
