using System;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
using PriroNia.Events;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// Signs users in, up and out; implemented by AuthService.
    /// </summary>
    public interface IAuthService
    {
        event AsyncEventHandler<EventArgs> OnUserAutoLogInFailed;

        event AsyncEventHandler<SignedInEventArgs> OnUserAuthenticated;

        event AsyncEventHandler<SignedInEventArgs> OnUserDeauthenticated;

        event EventHandler<SignedInEventArgs> OnUserDataSynchronized;

        Task<User> SignInAnonymouslyAsync(CancellationToken cancellationToken);

        /// <summary>
        /// With requireInternet the token is exchanged online; without it the stored tokens are used.
        /// </summary>
        Task<User> SignInWithExistingTokenAsync(bool requireInternet);

        Task<User> SignInWithExistingTokenAsync(bool requireInternet, CancellationToken? cancellationToken);

        Task<User> SignInAsync(CancellationToken cancellationToken);

        Task<User> SignUpAsync(CancellationToken cancellationToken);

        Task SignOutAsync(string screenContext);
    }
}
