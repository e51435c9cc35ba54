/*
 * Exception for settings provider errors, built from a message only.
 */
using System;

namespace PriroNia.Exceptions
{
    public class SettingsProviderException : Exception
    {
        public SettingsProviderException(string message)
                               : base(message)
        {
        }
    }
}
