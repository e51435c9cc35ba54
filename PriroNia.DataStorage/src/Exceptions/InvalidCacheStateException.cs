/*
 * Exception that carries only a caller-supplied message and defines no further members.
 */
using System;

namespace PriroNia.DataStorage.Exceptions
{
    public class InvalidCacheStateException : Exception
    {
        public InvalidCacheStateException(string message) : base(message)
        {
            // Do nothing post creation
        }
    }
}
