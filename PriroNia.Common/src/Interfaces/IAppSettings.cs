/*
 * Contract for read-only app configuration: identity provider and API scopes, base URLs, platform
 * keys and secrets, subscription headers, and keys for third-party services. Every member is a
 * string getter except GetMeridianSettings, which takes a site code.
 */
using PriroNia.Common.Models;

namespace PriroNia.Common.Interfaces
{
	public interface IAppSettings
    {
        string AppId { get; }
        string AndroidPackageName { get; }
        string IdaClientId { get; }
        string DataServiceAppId { get; }
        string Scopes { get; }
        string OblaDorBaseUrl { get; }
        string OblaDorSignUpUrl { get; }
        string B2CLoginBaseUrlFormat { get; }
        string SignatureHashUrlEncoded { get; }
        string IdaTenant { get; }
        string IdaAadInstance { get; }
        string IdaSignUpSignInPolicyId { get; }
        string IdaActivationPolicyId { get; }
        string ApiReadScope { get; }
        string ApiWriteScope { get; }
        string iOSKey { get; }
        string AndroidKey { get; }
        string iOSSecret { get; }
        string AndroidSecret { get; }
        /// <summary>
        /// This is the only member that takes an argument, so Meridian settings are chosen per site
        /// code rather than fixed.
        /// </summary>
        MeridianSettings GetMeridianSettings(string sitecode);
        string APIMSubscriptionHeader { get; }
        string APIMSubscriptionKey { get; }
        string RefreshFunctionName { get; }
        string AppStoreListingUrl { get; }

        string OneSignalAppId { get; }
        string LaunchDarklyMobileKey { get; }
        string LeadLicenseString { get; }
        string LeadDeveloperKey { get; }

    }
}
