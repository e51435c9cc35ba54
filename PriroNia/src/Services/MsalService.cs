/*
 * Wraps an MSAL public client for four tasks. They are interactive sign-in in an embedded web
 * view, an activation flow on a separately built client, silent token refresh, and sign-out by
 * removing every cached account. SetUpPublicClientApplication must run first, because every method
 * except the activation flow uses the client field, which is null until then. The interactive
 * methods translate failures into InternetOutageException or InternetTimeoutException using the
 * outage helper; anything else is rethrown. AcquireTokenSilentAsync instead reports failures
 * through an AcquireTokenResult state rather than throwing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.Common.Exceptions;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using Microsoft.Identity.Client;

namespace PriroNia.Services
{
    public class MsalService : IMsalService
    {
        /// <summary>
        /// Set only by SetUpPublicClientApplication; methods that use it need that call to have run
        /// first.
        /// </summary>
        private IPublicClientApplication publicClientApplication;
        private IAuthServiceHelper authServiceHelper;
        private IAppSettings appSettings;
        private readonly IAnalyticsService analyticsService;
        private readonly IInternetOutageHelper internetOutageHelper;

        public MsalService(IAuthServiceHelper authServiceHelper,
            IAppSettings appSettings,
            IAnalyticsService analyticsService,
                   IInternetOutageHelper internetOutageHelper)
        {
            this.authServiceHelper = authServiceHelper;
            this.appSettings = appSettings;
            this.analyticsService = analyticsService;
            this.internetOutageHelper = internetOutageHelper;
        }

        /// <summary>
        /// Scopes come from a comma-separated setting split without trimming. For example, "a,b"
        /// gives ["a","b"], but "a, b" gives a second scope of " b".
        /// </summary>
        public async Task<AuthenticationResult> DisplayMsalEmbeddedBrowser(CancellationToken cancellationToken)
        {
            try
            {
                return await publicClientApplication.AcquireTokenInteractive(appSettings.Scopes.Split(','))
                                                    .WithUseEmbeddedWebView(true)
                                                    .ExecuteAsync(cancellationToken);
            }
            catch (OperationCanceledException exc)
            {
                // Cancellation, whether from the token or from MSAL itself, is reported as an
                // outage instead of being passed on.
                throw new InternetOutageException("Failed to authenticate user credentials.", exc);
            }
            catch (Exception exc)
            {
                // The outage check runs before the timeout check; anything matching neither is
                // rethrown.
                if (internetOutageHelper.IsInternetOutage(exc))
                {
                    throw new InternetOutageException(
                        $"Failed to authenticate user credentials - {nameof(DisplayMsalEmbeddedBrowser)} {nameof(internetOutageHelper.IsInternetOutage)}.",
                        exc);
                }

                if (internetOutageHelper.IsInternetTimeout(exc))
                {
                    throw new InternetTimeoutException(
                        $"Failed to authenticate user credentials - {nameof(DisplayMsalEmbeddedBrowser)} {nameof(internetOutageHelper.IsInternetTimeout)}.",
                        exc);
                }

                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        public async Task<AuthenticationResult> DisplayMsalEmbeddedActivationBrowser(CancellationToken cancellationToken)
        {
            try
            {
                // A new client is built with true on every call. It is independent of the client
                // field, so this works before SetUpPublicClientApplication.
                var pca = authServiceHelper.ConstructPublicClientApplication(true);
                return await pca.AcquireTokenInteractive(appSettings.Scopes.Split(','))
                                .WithUseEmbeddedWebView(true)
                                .ExecuteAsync(cancellationToken);
            }
            catch (OperationCanceledException exc)
            {
                // As in sign-in, cancellation is turned into an outage exception, here with an
                // activation message.
                throw new InternetOutageException("Failed to activate user.", exc);
            }
            catch (Exception exc)
            {
                if (internetOutageHelper.IsInternetOutage(exc))
                {
                    throw new InternetOutageException(
                        $"Failed to activate user - {nameof(DisplayMsalEmbeddedActivationBrowser)} {nameof(internetOutageHelper.IsInternetOutage)}.",
                        exc);
                }

                if (internetOutageHelper.IsInternetTimeout(exc))
                {
                    throw new InternetTimeoutException(
                        $"Failed to activate user - {nameof(DisplayMsalEmbeddedActivationBrowser)} - {nameof(internetOutageHelper.IsInternetTimeout)}.",
                        exc);
                }

                throw;
            }
        }

        public void SetUpPublicClientApplication()
        {
            // Builds the client with false and replaces any earlier one.
            publicClientApplication = authServiceHelper.ConstructPublicClientApplication(false);
        }

        /// <summary>
        /// Removes the first account, then reads the cache again, and repeats until no accounts
        /// remain.
        /// </summary>
        public async Task SignOut()
        {
            var accounts = await GetAccounts();

            while (accounts.Any())
            {
                await publicClientApplication.RemoveAsync(accounts.FirstOrDefault());
                // The list is fetched again after each removal, so the loop condition reflects the
                // current cache.
                accounts = await publicClientApplication.GetAccountsAsync();
            }
        }

        public async Task<System.Collections.Generic.IEnumerable<IAccount>> GetAccounts()
        {
            return await publicClientApplication.GetAccountsAsync();
        }

        /// <summary>
        /// Never throws for token failures. The caller reads State, which stays NotSet only while
        /// the method is still running.
        /// </summary>
        public async Task<AcquireTokenResult> AcquireTokenSilentAsync(CancellationToken? cancellationToken)
        {
            AcquireTokenResult result = new AcquireTokenResult() { State = AcquireTokenState.NotSet };
            var accounts = await GetAccounts();
            // With no cached account there is no MSAL call. The result is NoMsalAccountFound, and
            // an analytics event is sent.
            if (accounts == null || !accounts.Any())
            {
                analyticsService.TrackEvent("MsalService", "AcquireTokenSilent", "GetAccounts", "No accounts found!");
                result.State = AcquireTokenState.NoMsalAccountFound;
                return result;
            }

            try
            {
                // Only this branch translates exceptions. The translated exceptions are thrown
                // inside the outer try, so they are also caught below. They reach the caller only
                // as AcquireTokenSilentException with their message.
                if (cancellationToken.HasValue)
                {
                    try
                    {
                        // Uses the first cached account. WithForceRefresh(true) skips any cached
                        // access token and asks the token endpoint for a new one.
                        result.AuthenticationResult = await publicClientApplication
                                                      .AcquireTokenSilent(appSettings.Scopes.Split(','),
                                                                          accounts.FirstOrDefault()).WithForceRefresh(true)
                                                      .ExecuteAsync(cancellationToken.Value);
                    }
                    catch (OperationCanceledException exc)
                    {
                        throw new InternetOutageException("Failed to acquire token silently.", exc);
                    }
                    catch (Exception exc)
                    {
                        if (internetOutageHelper.IsInternetOutage(exc))
                        {
                            throw new InternetOutageException(
                                $"Failed to acquire token silently - {nameof(AcquireTokenSilentAsync)} {nameof(internetOutageHelper.IsInternetOutage)}.",
                                exc);
                        }

                        if (internetOutageHelper.IsInternetTimeout(exc))
                        {
                            throw new InternetTimeoutException(
                                $"Failed to acquire token silently - {nameof(AcquireTokenSilentAsync)} {nameof(internetOutageHelper.IsInternetTimeout)}.",
                                exc);
                        }

                        throw;
                    }
                }
                else
                {
                    // Same request with no cancellation token and no translation; failures go
                    // straight to the outer catch.
                    result.AuthenticationResult = await publicClientApplication
                                                  .AcquireTokenSilent(appSettings.Scopes.Split(','),
                                                                      accounts.FirstOrDefault()).WithForceRefresh(true)
                                                  .ExecuteAsync();
                }

                result.State = AcquireTokenState.Ok;
                return result;
            }
            catch (Exception ex)
            {
                // Every failure ends here. The message is stored on the result and sent to
                // analytics, with an empty string used if the message is null.
                result.State = AcquireTokenState.AcquireTokenSilentException;
                result.Message = ex.Message;
                analyticsService.TrackEvent("MsalService", "AcquireTokenSilent", "publicClientApplication.AcquireTokenSilent exception", ex.Message ?? "");
                return result;
            }
        }
    }
}
