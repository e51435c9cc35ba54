/*
 * Reads app configuration values from an IConfiguration on each property access, each found by a
 * section name and a key inside it. Most properties are plain string lookups through GetSetting,
 * while GetMeridianSettings binds the list under Meridian:Sites and picks the entry for one site
 * code.
 */
using Microsoft.Extensions.Configuration;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using System.Linq;
using System.Collections.Generic;

namespace PriroNia.Services
{
    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// Each property reads from this on access, so values reflect the configuration at the time
        /// of the read.
        /// </summary>
        IConfiguration configuration;

        public AppSettings(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// As with the other lookups, a missing section or key gives null.
        /// </summary>
        public string AppId => this.GetSetting<string>("Info", "AppId");

        public string AndroidPackageName => this.GetSetting<string>("Info", "AndroidPackageName");

        public string IdaClientId => this.GetSetting<string>("Authorization", "IdaClientId");

        /// <summary>
        /// Read from the RealmAppId key in the Info section.
        /// </summary>
        public string DataServiceAppId => this.GetSetting<string>("Info", "RealmAppId");

        public string Scopes => this.GetSetting<string>("Authorization", "Scopes");

        public string OblaDorBaseUrl => this.GetSetting<string>("Settings", "OblaDorBaseUrl");

        public string OblaDorSignUpUrl => this.GetSetting<string>("Settings", "OblaDorSignUpUrl");

        public string B2CLoginBaseUrlFormat => this.GetSetting<string>("Authorization", "B2CLoginBaseUrlFormat");

        public string SignatureHashUrlEncoded => this.GetSetting<string>("Authorization", "SignatureHashUrlEncoded");

        public string IdaTenant => this.GetSetting<string>("Authorization", "IdaTenant");

        public string IdaAadInstance => this.GetSetting<string>("Authorization", "IdaAadInstance");

        public string IdaSignUpSignInPolicyId => this.GetSetting<string>("Authorization", "IdaSignUpSignInPolicyId");

        public string IdaActivationPolicyId => this.GetSetting<string>("Authorization", "IdaActivationPolicyId");

        public string ApiReadScope => this.GetSetting<string>("Authorization", "ApiReadScope");

        public string ApiWriteScope => this.GetSetting<string>("Authorization", "ApiWriteScope");

        public string AndroidKey => this.GetSetting<string>("NewRelic", "AndroidKey");

        public string iOSKey => this.GetSetting<string>("NewRelic", "iOSKey");

        public string AndroidSecret => this.GetSetting<string>("AppCenter", "AndroidSecret");

        public string iOSSecret => this.GetSetting<string>("AppCenter", "iOSSecret");

        /// <summary>
        /// Reads key2 inside section key1 and converts it to T; a missing value gives default(T),
        /// so null for strings.
        /// </summary>
        private T GetSetting<T>(string key1, string key2)
        {
            return configuration.GetSection(key1).GetValue<T>(key2);
        }

        /// <summary>
        /// Binds every entry under Meridian:Sites on each call and returns the first whose SiteCode
        /// equals the argument, or null when none matches.
        /// </summary>
        public MeridianSettings GetMeridianSettings(string sitecode)
        {
            // We support just one site at the time for now, but structure allows for multiple.
            var sites = configuration.GetSection("Meridian").GetSection("Sites").Get<List<MeridianSettings>>();
            return sites.Where(q => q.SiteCode == sitecode).FirstOrDefault();
        }

        public string APIMSubscriptionHeader => this.GetSetting<string>("Settings", "APIMSubscriptionHeader");
        public string APIMSubscriptionKey => this.GetSetting<string>("Settings", "APIMSubscriptionKey");

        public string RefreshFunctionName => this.GetSetting<string>("Settings", "RefreshFunctionName");

        public string AppStoreListingUrl => this.GetSetting<string>("Settings", "AppStoreListingUrl");

        /// <summary>
        /// Uses the AppId key of the OneSignal section, not the Info one read by AppId.
        /// </summary>
        public string OneSignalAppId => GetSetting<string>("OneSignal", "AppId");

        public string LaunchDarklyMobileKey => GetSetting<string>("LaunchDarkly", "MobileKey");

        /// <summary>
        /// Both Lead values come from the Lead section, under LicenseString and DeveloperKey.
        /// </summary>
        public string LeadLicenseString => GetSetting<string>("Lead", "LicenseString");
        public string LeadDeveloperKey => GetSetting<string>("Lead", "DeveloperKey");
    }

}
