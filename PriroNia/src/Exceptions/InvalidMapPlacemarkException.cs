/*
 * Exception with only a parameterless constructor, so it carries the default message.
 */
using System;

namespace PriroNia.Exceptions
{
    public class InvalidMapPlacemarkException : Exception
    {
        public InvalidMapPlacemarkException()
        {
        }
    }
}
