/*
 * Exception that carries only a caller-supplied message and adds no state of its own.
 */
using System;

namespace PriroNia.DataStorage.Exceptions
{
    public class DataStorageThreadException : Exception
    {
        public DataStorageThreadException(string message) : base(message)
        {
            // Do nothing post creation
        }
    }
}
