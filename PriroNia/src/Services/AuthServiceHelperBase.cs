using Microsoft.Identity.Client;

using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;

namespace PriroNia.Services
{
    /// <summary>
    /// Builds the MSAL public client for either the sign-in or the activation B2C policy. Both
    /// authority URLs are fixed at construction.
    /// </summary>
    public abstract class AuthServiceHelperBase : IAuthServiceHelper
    {
        protected readonly IAppSettings appSettings;

        public string B2CLoginBaseUrl { get; }

        public string B2CActivateUrl { get; }

        protected abstract object ParentActivityOrWindow { get; }

        protected abstract string RedirectUri { get; }

        /// <summary>
        /// The URLs are built in the constructor from appSettings, so settings changed later have
        /// no effect on this instance.
        /// </summary>
        public AuthServiceHelperBase(IAppSettings appSettings)
        {
            this.appSettings = appSettings;
            B2CLoginBaseUrl = ConstructB2CLoginUrl();
            B2CActivateUrl = ConstructB2CActivateUrl();
        }

        /// <summary>
        /// Get a string used to build the URI that is used to activate a qualified marketplace buyer destination.
        /// An activated buyer should be able to pass the B2C login screen aka "the front door".
        /// </summary>
        /// <returns> The B2C Activation Url string</returns>
        private string ConstructB2CActivateUrl()
        {
            // B2CLoginBaseUrlFormat takes {0} the instance, {1} the tenant and {2} the policy ID.
            // The activation policy fills {2} here.
            return string.Format(appSettings.B2CLoginBaseUrlFormat,
                                    appSettings.IdaAadInstance,
                                    appSettings.IdaTenant,
                                    appSettings.IdaActivationPolicyId);
        }

        /// <summary>
        /// Get a string used to build the URI that is used to launch the B2C login screen.
        /// </summary>
        /// <returns>The B2C Login Url string</returns>
        private string ConstructB2CLoginUrl()
        {
            return string.Format(appSettings.B2CLoginBaseUrlFormat,
                                    appSettings.IdaAadInstance,
                                    appSettings.IdaTenant,
                                    appSettings.IdaSignUpSignInPolicyId);
        }

        /// <summary>
        /// Each call builds a new client. The parent window is set only when the platform supplies
        /// one, and it is passed as a callback so it is read when needed.
        /// </summary>
        public IPublicClientApplication ConstructPublicClientApplication(bool isActivation)
        {
            IPublicClientApplication pca;

            if (ParentActivityOrWindow != null)
            {
                pca = PublicClientApplicationBuilder.Create(appSettings.IdaClientId)
                    .WithParentActivityOrWindow(() => ParentActivityOrWindow)
                    .WithIosKeychainSecurityGroup(appSettings.AppId)
                    .WithRedirectUri(RedirectUri)
                    .WithB2CAuthority(isActivation ? B2CActivateUrl : B2CLoginBaseUrl)
                    .Build();
            }
            else
            {
                pca = PublicClientApplicationBuilder.Create(appSettings.IdaClientId)
                    .WithIosKeychainSecurityGroup(appSettings.AppId)
                    .WithRedirectUri(RedirectUri)
                    .WithB2CAuthority(isActivation ? B2CActivateUrl : B2CLoginBaseUrl)
                    .Build();
            }

            return pca;
        }
    }
}
