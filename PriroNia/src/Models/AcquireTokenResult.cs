/*
 * Bundles the outcome of acquiring a token: its state, the MSAL authentication result, and a
 * message.
 */
using Microsoft.Identity.Client;

namespace PriroNia.Models
{
    public class AcquireTokenResult
    {
        public AcquireTokenState State { get; set; }
        public AuthenticationResult AuthenticationResult { get; set; }
        public string Message { get; set; }
    }
}
