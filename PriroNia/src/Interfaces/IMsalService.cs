/*
 * Contract over MSAL sign-in. It shows embedded browsers for activation or normal login, sets up
 * the client application, signs out, lists accounts, and acquires tokens silently with an optional
 * cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Models;
using Microsoft.Identity.Client;

namespace PriroNia.Interfaces
{
    public interface IMsalService
    {
        Task<AuthenticationResult> DisplayMsalEmbeddedActivationBrowser(CancellationToken cancellationToken);

        Task<AuthenticationResult> DisplayMsalEmbeddedBrowser(CancellationToken cancellationToken);

        void SetUpPublicClientApplication();

        Task SignOut();

        Task<IEnumerable<IAccount>> GetAccounts();

        Task<AcquireTokenResult> AcquireTokenSilentAsync(CancellationToken? cancellationToken);
    }
}
