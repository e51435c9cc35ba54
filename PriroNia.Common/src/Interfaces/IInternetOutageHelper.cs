/*
 * Contract that classifies an exception as an internet outage or a timeout.
 */
using System;

namespace PriroNia.Common.Interfaces
{
    public interface IInternetOutageHelper
    {
        bool IsInternetOutage(Exception exc);
        bool IsInternetTimeout(Exception exc);
    }
}
