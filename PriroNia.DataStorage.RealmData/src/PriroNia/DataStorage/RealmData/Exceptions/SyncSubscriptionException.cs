/*
 * Exception subclass that only forwards a message, and optionally an inner exception, to the base
 * Exception constructors.
 */
using System;

namespace PriroNia.DataStorage.RealmData.Exceptions
{
    public class SyncSubscriptionException : Exception
    {
        public SyncSubscriptionException(string message)
            : base(message)
        { }

        public SyncSubscriptionException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
