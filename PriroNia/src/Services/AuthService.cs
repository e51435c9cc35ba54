/*
 * Signs users in and out by combining an MSAL identity token from msalService with a second JWT
 * obtained from velvizaApi. Claims decoded from both tokens are used to build a User, and the
 * session is started in dataService. Anonymous, stored-token, interactive sign-in and sign-up
 * entry points all end in a dataService login. The non-anonymous paths share
 * AuthenticateTokenAsync, which exchanges or loads the second JWT, stores tokens through
 * jwtManager and raises OnUserDataSynchronized. LogOutOfAccounts tears everything down: MSAL
 * account, stored JWTs, data session, current user and market. It runs on sign-out, on user
 * cancellation, on some outages and when dataService reports a client reset. Callers learn results
 * through the returned User and the authentication events.
 */
using Microsoft.Identity.Client;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using PriroNia.Common.Constants;
using PriroNia.Common.Exceptions;
using PriroNia.Common.Helpers;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Common.Services;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Events;
using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Services
{
    public class AuthService : BaseService, IAuthService
    {
        public event AsyncEventHandler<EventArgs> OnUserAutoLogInFailed;

        public event AsyncEventHandler<SignedInEventArgs> OnUserAuthenticated;

        /// <summary>
        /// Raised synchronously and not awaited, after the app state deauthenticating handlers and
        /// before the accounts are logged out.
        /// </summary>
        public event EventHandler<SignedInEventArgs> OnUserDeauthenticating;

        public event AsyncEventHandler<SignedInEventArgs> OnUserDeauthenticated;

        /// <summary>
        /// Raised synchronously from AuthenticateTokenAsync, after the dataService login, with this
        /// instance as sender.
        /// </summary>
        public event EventHandler<SignedInEventArgs> OnUserDataSynchronized;

        private readonly IAppSettings appSettings;
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IJwtManager jwtManager;
        private readonly IDataService dataService;
        private readonly IConnectivity connectivityService;
        private readonly IAppStateManager appStateManager;
        private readonly IAnalyticsService analyticsService;
        private readonly IStatusBarHelper statusBarHelper;
        private readonly IMsalService msalService;
        private readonly IVelvizaApi velvizaApi;
        private readonly ISecureStorage secureStorage;
        private readonly IUserPreferences userPreferences;
        private readonly ITimeProfilerService timeProfilerService;
        private readonly IInternetOutageHelper internetOutageHelper;

        /// <summary>
        /// The type name, used as the event category in analytics calls.
        /// </summary>
        private readonly string className; // for analytics
        /// <summary>
        /// MSAL error code compared against an MsalException's ErrorCode to tell a user who closed
        /// the sign-in browser apart from other MSAL failures.
        /// </summary>
        private readonly string MSAL_EXCEPTION_ERROR_CODE_USER_CANCELLED = "authentication_canceled";

        /// <summary>
        /// Set to true only by SignInAsync and SignUpAsync when they produce a user. Stored-token
        /// sign-in leaves it false.
        /// </summary>
        public bool DidUserSignInThisSession { get; private set; }

        public AuthService(IAppSettings appSettings,
                            IJwtManager jwtManager,
                            IDataService dataService,
                            IExternalLoggingService externalLoggingService,
                            IConnectivity connectivityService,
                            IAppStateManager appStateManager,
                            IAnalyticsService analyticsService,
                            IStatusBarHelper statusBarHelper,
                            IMsalService msalService,
                            IVelvizaApi velvizaApi,
                            ISecureStorage secureStorage,
                            IUserPreferences userPreferences,
                            ITimeProfilerService timeProfilerService,
                            IInternetOutageHelper internetOutageHelper)
              : base(externalLoggingService)
        {
            this.appSettings = appSettings;

            this.jwtManager = jwtManager;

            this.dataService = dataService;
            // A client reset from the data service triggers a sign-out, or a logout if nobody is
            // signed in.
            this.dataService.ClientResetInitiatedAsync += DataService_ClientResetInitiatedAsync;

            this.externalLoggingService = externalLoggingService;

            this.connectivityService = connectivityService;
            this.appStateManager = appStateManager;
            this.analyticsService = analyticsService;
            this.statusBarHelper = statusBarHelper;
            this.msalService = msalService;
            this.velvizaApi = velvizaApi;
            this.secureStorage = secureStorage;
            this.userPreferences = userPreferences;
            this.timeProfilerService = timeProfilerService;
            this.internetOutageHelper = internetOutageHelper;

            className = GetType().Name;

            DidUserSignInThisSession = false;

            // The MSAL client is set up here, so it exists before any sign-in method uses
            // msalService.
            this.msalService.SetUpPublicClientApplication();

            // When preferences mark this as a first sign-in, accounts are logged out during
            // construction. AuthenticateTokenAsync clears that flag when it completes without
            // throwing, except on its empty-access-token return.
            if (userPreferences.IsFirstSignIn)
            {
                LogOutOfAccounts(null);
            }
        }

        /// <summary>
        /// With no user, only the account teardown runs, because SignOutAsync throws when nobody is
        /// signed in. With a user, the full sign-out runs and raises the deauthentication events.
        /// </summary>
        private async Task DataService_ClientResetInitiatedAsync(object sender, bool e)
        {
            if (appStateManager.CurrentSignedInUser == null)
            {
                await LogOutOfAccounts(null);
                return;
            }

            await SignOutAsync(null);
        }

        /// <summary>
        /// Logs into the data service with no JWT or buyer id, using the online workflow without
        /// auto login. It returns analyticsService.CurrentUser rather than building a User itself.
        /// </summary>
        public async Task<User> SignInAnonymouslyAsync(CancellationToken cancellationToken)
        {
            await dataService.LoginAsync(null, null, true, false, cancellationToken);
            analyticsService.TrackUserIdentity(null);

            if (OnUserAuthenticated != null)
            {
                await OnUserAuthenticated(GetType().Name + ".SignInAnonymouslyAsync", new SignedInEventArgs(analyticsService.CurrentUser));
            }

            return analyticsService.CurrentUser;
        }

        public async Task<User> SignInWithExistingTokenAsync(bool useOnlineAuthWorkflow)
        {
            return await SignInWithExistingTokenAsync(useOnlineAuthWorkflow, null);
        }

        /// <summary>
        /// Returns null when no MSAL JWT is stored or when sign-in fails. It throws only
        /// InternetOutageException.
        /// </summary>
        public async Task<User> SignInWithExistingTokenAsync(bool useOnlineAuthWorkflow, CancellationToken? cancellationToken)
        {
            TimeProfileEvent startEvent = this.timeProfilerService.Start(typeof(AuthService), nameof(this.SignInWithExistingTokenAsync));

            User user = null;

            try
            {
                // This throws inside the try, so the general catch records it, clears all stored
                // JWTs, and the method returns null after raising OnUserAutoLogInFailed.
                if (useOnlineAuthWorkflow && cancellationToken == null)
                {
                    throw new ArgumentException("A CancellationToken must be provided to use the online workflow.");
                }

                string msalJwt = await jwtManager.GetStoredMsalJWT();

                // No stored token: returns null, and the finally block still raises
                // OnUserAutoLogInFailed.
                if (string.IsNullOrWhiteSpace(msalJwt))
                {
                    return null;
                }

                if (useOnlineAuthWorkflow)
                {
                    // Silent refresh. A failure is only tracked, and the cached MSAL JWT is still
                    // passed to AuthenticateTokenAsync below.
                    var acquireTokenResult = await msalService.AcquireTokenSilentAsync(cancellationToken.Value);

                    if (acquireTokenResult.State != AcquireTokenState.Ok || acquireTokenResult.AuthenticationResult == null)
                    {
                        string properties = $"SignInAsyncWithExistingAccessToken failed, but we have a cached MsalJWT! State: {acquireTokenResult.State}";
                        analyticsService.TrackEvent(className, $"SignInWithExistingToken", $"SignInAsyncWithExistingAccessTokenFailed", properties);
                    }
                    else
                    {
                        // The refreshed ID token replaces the cached one both locally and in
                        // storage before it is exchanged.
                        msalJwt = acquireTokenResult.AuthenticationResult.IdToken;
                        await jwtManager.SetStoredMsalJWT(msalJwt);

                        var authResult = acquireTokenResult.AuthenticationResult;
                        if (authResult != null && authResult.Account != null)
                        {
                            externalLoggingService.StartTracing(ExternalLoggingConstants.SignInWithExistingToken);
                        }
                    }
                }
                else
                {
                    // The offline path never contacts MSAL and relies on the tokens already
                    // stored.
                    externalLoggingService.StartTracing(ExternalLoggingConstants.SignInAttemptWhileOffline);
                }

                // autoLoggedIn is true, so an outage here does not log the user out inside
                // AuthenticateTokenAsync.
                user = await AuthenticateTokenAsync(msalJwt, useOnlineAuthWorkflow, true, cancellationToken);
            }
            catch (InternetOutageException)
            {
                // Let the app handle this, because this means automatic login failed.
                throw;
            }
            catch (Exception ex)
            {
                // All exceptions are handled here, because AppShell can literally do NOTHING about this failure,
                // so let's just record it and move on.
                externalLoggingService.RecordHandledException(ex);

                // Any other failure is recorded, and every stored JWT is cleared. user stays null,
                // so the method returns null.
                jwtManager.ClearAllJwts();
            }
            finally
            {
                // The OnUserAuthenticated/OnUserAutoLogInFailed handlers aren't guaranteed to execute, because user could be null, so let's just call the handler no matter what.
                if (user != null)
                {
                    // Exactly one of the two events is raised: OnUserAuthenticated for a user,
                    // otherwise OnUserAutoLogInFailed. This also happens when an
                    // InternetOutageException is being rethrown.
                    if (OnUserAuthenticated != null)
                    {
                        await OnUserAuthenticated(GetType().Name + ".SignInWithExistingTokenAsync", new SignedInEventArgs(user));
                    }
                }
                else
                {
                    if (OnUserAutoLogInFailed != null)
                    {
                        await OnUserAutoLogInFailed(GetType().Name + ".SignInWithExistingTokenAsync", EventArgs.Empty);
                    }
                }

                // Identity is tracked even when it is null, which signals that no user is signed
                // in.
                analyticsService.TrackUserIdentity(user);

                this.timeProfilerService.Stop(startEvent);
            }

            return user;
        }

        public async Task<User> SignInAsync(CancellationToken cancellationToken)
        {
            AuthenticationResult authenticationResult = null;

            try
            {
                // Sets the status bar style before the embedded browser is shown.
                statusBarHelper.SetStatusBarStyle(StatusBarStyle.Dark);

                // Interactive MSAL sign-in. A null result carries on with a null IdToken, and
                // AuthenticateTokenAsync then returns null without any network call.
                authenticationResult = await msalService.DisplayMsalEmbeddedBrowser(cancellationToken);

                if (authenticationResult != null)
                {
                    var authResult = authenticationResult;
                    if (authResult != null && authResult.Account != null)
                    {
                        externalLoggingService.StartTracing(ExternalLoggingConstants.NewSignIn);
                    }
                }
            }
            catch (InternetOutageException)
            {
                // If we can't login because the internet isn't available, just log user out with handled action, and rethrow (so the UI can accurately depict the outage state.
                await LogOutOfAccounts(null);
                throw;
            }
            catch (MsalException msalException)
            {
                // A user cancellation logs out of accounts and is wrapped in
                // OperationCancelledException. Every other MSAL error propagates unchanged.
                if (msalException.ErrorCode == MSAL_EXCEPTION_ERROR_CODE_USER_CANCELLED)
                {
                    await LogOutOfAccounts(null);
                    throw new OperationCancelledException(msalException);
                }

                throw;
            }

            // Uses the online workflow with autoLoggedIn false. In this mode an outage inside
            // AuthenticateTokenAsync also logs out of accounts before rethrowing.
            var user = await AuthenticateTokenAsync(authenticationResult?.IdToken, true, false, cancellationToken);
            if (user != null)
            {
                analyticsService.TrackUserIdentity(user);

                DidUserSignInThisSession = true;

                if (OnUserAuthenticated != null)
                {
                    await OnUserAuthenticated(GetType().Name + ".SignInAsync", new SignedInEventArgs(user));
                }
            }

            return user;
        }

        public async Task SignOutAsync(string screenContext)
        {
            // Precondition: a user must be signed in. Client resets check this before calling.
            if (appStateManager.CurrentSignedInUser == null)
            {
                throw new InvalidOperationException("Already signed out.");
            }

            // The arguments are captured before LogOutOfAccounts clears the current user, so every
            // handler receives the user who is leaving.
            var oldSignedInUserEventArgs = new SignedInEventArgs(appStateManager.CurrentSignedInUser);

            // Order: app state deauthenticating handlers, then OnUserDeauthenticating, then
            // account teardown, then OnUserDeauthenticated.
            await appStateManager.InvokeUserDeauthenticatingAsync();

            if (OnUserDeauthenticating != null)
            {
                OnUserDeauthenticating(GetType().Name + ".SignOutAsync", oldSignedInUserEventArgs);
            }

            // NOTE: Wrap this in a try/catch to guarantee that we are logged out, even if we aren't signed in, so this can never fail.
            try
            {
                await LogOutOfAccounts(screenContext);
            }
            catch (Exception ex)
            {
                // Teardown errors are recorded and swallowed, so OnUserDeauthenticated is still
                // raised.
                RecordHandleException(ex);
            }

            if (OnUserDeauthenticated != null)
            {
                await OnUserDeauthenticated(GetType().Name + ".SignOutAsync", oldSignedInUserEventArgs);
            }
        }

        /// <summary>
        /// Follows SignInAsync but shows the activation browser and does not start tracing. On
        /// success it also sets DidUserSignInThisSession.
        /// </summary>
        public async Task<User> SignUpAsync(CancellationToken cancellationToken)
        {
            AuthenticationResult authenticationResult = null;

            try
            {
                statusBarHelper.SetStatusBarStyle(StatusBarStyle.Dark);

                authenticationResult = await msalService.DisplayMsalEmbeddedActivationBrowser(cancellationToken);
            } 
            catch (InternetOutageException)
            {
                await LogOutOfAccounts(null);
                throw;
            }
            catch (MsalException msalException)
            {
                if (msalException.ErrorCode == MSAL_EXCEPTION_ERROR_CODE_USER_CANCELLED)
                {
                    await LogOutOfAccounts(null);
                    throw new OperationCancelledException(msalException);
                }

                throw;
            }
            
            var user = await this.AuthenticateTokenAsync(authenticationResult?.IdToken, true, false, cancellationToken);
            if (user != null)
            {
                analyticsService.TrackUserIdentity(user);

                DidUserSignInThisSession = true;

                if (OnUserAuthenticated != null)
                {
                    await OnUserAuthenticated(GetType().Name + ".SignUpAsync", new SignedInEventArgs(user));
                }
            }

            return user;
        }

        #region Private methods
        /// <summary>
        /// Returns null without any login when msalJwt is null or empty. Otherwise it builds the
        /// User from both tokens' metadata, or throws. The online workflow needs a non-null
        /// cancellationToken, because its Value is read below.
        /// </summary>
        private async Task<User> AuthenticateTokenAsync(string msalJwt, bool useOnlineAuthWorkflow, bool autoLoggedIn, CancellationToken? cancellationToken)
        {
            TimeProfileEvent startEvent = this.timeProfilerService.Start(typeof(AuthService), nameof(this.AuthenticateTokenAsync));

            try
            {
                User user = null;

                if (!string.IsNullOrEmpty(msalJwt))
                {
                    try
                    {
                        string velvizaJwt = null;

                        if (useOnlineAuthWorkflow)
                        {
                            analyticsService.TrackEvent(className, "AuthenticateToken", new System.Collections.Generic.Dictionary<string, object>
                            {
                                ["autoLogin"] = autoLoggedIn
                            });

                            // Get JWT from server
                            try
                            {
                                // The MSAL token is sent as a bearer credential, together with the
                                // subscription header whose name and value come from settings.
                                var headers = new System.Collections.Generic.Dictionary<string, string>
                                {
                                    ["Authorization"] = $"Bearer {msalJwt}",
                                    [appSettings.APIMSubscriptionHeader] = appSettings.APIMSubscriptionKey
                                };

                                var tokenResponse = await velvizaApi.GetToken(headers, cancellationToken.Value);
                                if (string.IsNullOrWhiteSpace(tokenResponse.access_token))
                                {
                                    analyticsService.TrackEvent(className, $"AuthenticateToken", "tokenResponse.access_token", "The Velviza JWT returned by IVelvizaAPI was null or empty!");
                                    // Returns before SetFirstSignIn runs. The finally block still
                                    // stops the profiler.
                                    return null;
                                }

                                velvizaJwt = tokenResponse.access_token;

                                // Both tokens are stored only after a successful exchange.
                                await jwtManager.SetStoredMsalJWT(msalJwt);
                                await jwtManager.SetStoredVelvizaJWT(velvizaJwt);
                            }
                            catch (OperationCanceledException cancelledException)
                            {
                                // A cancelled token request is reported as an outage, which
                                // callers treat like lost connectivity.
                                throw new InternetOutageException("Failed to get velviza JWT.", cancelledException);
                            }
                            catch (Exception ex)
                            {
                                // Outages and timeouts are rethrown as their own types. Any other
                                // error falls back to the app JWT cached from an earlier sign-in.
                                if (internetOutageHelper.IsInternetOutage(ex))
                                {
                                    throw new InternetOutageException("Failed to get velviza JWT.", ex);
                                }
                                else if (internetOutageHelper.IsInternetTimeout(ex))
                                {
                                    throw new InternetTimeoutException("Failed to get velviza JWT.", ex);
                                }

                                RecordHandleException(ex);
                                analyticsService.TrackEvent(className, $"AuthenticateToken", "GetVelvizaTokenFailed", $"GetToken threw an exception: {ex.Message}");

                                // NOTE: Try to get this from the device, and only throw if that fails too
                                velvizaJwt = await jwtManager.GetStoredVelvizaJWT();
                                if (string.IsNullOrWhiteSpace(velvizaJwt))
                                {
                                    // There is no cached app JWT to fall back on, so sign-in fails
                                    // with the server's message.
                                    throw new OperationCancelledException($"The identity server replied with an error: {ex.Message}", ex);
                                }

                                analyticsService.TrackEvent(className, $"AuthenticateToken", "UsingCachedVelvizaJWT", $"GetToken threw an exception: {ex.Message}");
                            }
                        }
                        else
                        {
                            // The offline path uses the stored app JWT without checking it here.
                            velvizaJwt = await jwtManager.GetStoredVelvizaJWT();
                        }

                        // The buyer id comes from the app JWT. Name and email come from the MSAL
                        // JWT.
                        var msalJwtMetadata = jwtManager.GetMsalJwtMetadata(msalJwt);
                        var velvizaJwtMetadata = jwtManager.GetVelvizaJwtMetadata(velvizaJwt);

                        user = new User
                        {
                            AppUserId = velvizaJwtMetadata.BuyerId,
                            FirstName = msalJwtMetadata.GivenName,
                            LastName = msalJwtMetadata.FamilyName,
                            Email = msalJwtMetadata.Email,
                            AutoLogin = autoLoggedIn,
                            IsAnonymous = false,
                        };

                        // The data session starts with the app JWT and buyer id. User is built
                        // just before, but OnUserDataSynchronized is raised only if this call
                        // succeeds.
                        await dataService.LoginAsync(velvizaJwt, velvizaJwtMetadata.BuyerId, useOnlineAuthWorkflow, autoLoggedIn, cancellationToken);
                        externalLoggingService.SetUserId(msalJwtMetadata.Email);

                        OnUserDataSynchronized?.Invoke(this, new SignedInEventArgs(user));
                    }
                    catch (InternetOutageException)
                    {
                        // An outage during interactive sign-in logs out of accounts. During auto
                        // sign-in, accounts and stored tokens are left as they are.
                        if (!autoLoggedIn)
                        {
                            // If we can't login because the internet isn't available, just log user out with handled action, and rethrow (so the UI can accurately depict the outage state.
                            await LogOutOfAccounts(null);
                        }

                        throw;
                    }
                    catch (ArgumentNullException ex)
                    {
                        RecordHandleException(ex);
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Recorded and rethrown unchanged, so callers see the original exception
                        // type.
                        RecordHandleException(ex);
                        throw;
                    }
                }

                // Also reached when msalJwt is empty, in which case user is null.
                userPreferences.SetFirstSignIn(false);
                return user;
            }
            finally
            {
                this.timeProfilerService.Stop(startEvent);
            }
        }

        /// <summary>
        /// Teardown order: MSAL sign-out, clear stored JWTs, data service logout, clear the current
        /// user (which raises CurrentSignedInUserChanged if one was set), then clear the market.
        /// </summary>
        private async Task LogOutOfAccounts(string screenContext)
        {
            await msalService.SignOut();

            jwtManager.ClearAllJwts();

            await dataService.LogoutAsync();

            await appStateManager.SetCurrentSignedInUserAsync(null);

            appStateManager.SetCurrentMarket(null);

            // Analytics is updated only when a screen context is given. Every internal caller
            // passes null.
            if (screenContext != null)
            {
                analyticsService.TrackEvent(screenContext, $"user signed out");
                analyticsService.TrackUserIdentity(null);
            }
        }
        #endregion
    }
}
