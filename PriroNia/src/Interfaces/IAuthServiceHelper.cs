/*
 * Contract for building an MSAL public client application, with a flag for activation.
 */
using Microsoft.Identity.Client;

namespace PriroNia.Interfaces
{
    public interface IAuthServiceHelper
    {
        IPublicClientApplication ConstructPublicClientApplication(bool isActivation);
    }
}
