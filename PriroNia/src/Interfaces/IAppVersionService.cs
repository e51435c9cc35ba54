using System.Threading.Tasks;
using PriroNia.Models;

namespace PriroNia.Interfaces
{
    public interface IAppVersionService
    {
        /// <summary>
        /// Gets or sets the country code. This needs to be set before GetAppStoreVersion() is called
        /// in order to match the country code. The default behavior of the service is to get
        /// the device country code. Device country code can be overridden by setting this property.
        /// Cannot use device country code anyway since Apple doesn't share apps in all countries.
        /// </summary>
        /// <value>The country code.</value>
        string CountryCode { get; set; }

        /// <summary>
        /// The version installed on the device. Compare it with the result of GetAppStoreVersion to
        /// decide whether the store offers a newer build.
        /// </summary>
        AppVersion InstalledAppVersion { get; }

        /// <summary>
        /// Depends on CountryCode being set first. Otherwise the lookup uses the device country.
        /// </summary>
        Task<AppVersion> GetAppStoreVersion();

        /// <summary>
        /// Opens the app store page for the app.
        /// </summary>
        Task OpenAppInStore(AppVersion appVersion);
    }
}
