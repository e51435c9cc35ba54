using PriroNia.Common.Interfaces;
using PriroNia.Services;

namespace PriroNia.Droid.Services
{
    /// <summary>
    /// Android's part of the MSAL client: the activity that hosts the sign-in browser and the
    /// app's redirect URI. The B2C authorities (sign-in or activation policy) come from the base.
    /// </summary>
    public class AuthServiceHelper : AuthServiceHelperBase
    {
        public AuthServiceHelper(IAppSettings appSettings) : base(appSettings)
        {
        }

        /// <summary>
        /// Read each time MSAL needs it, so it is the activity current at sign-in.
        /// </summary>
        protected override object ParentActivityOrWindow => Xamarin.Essentials.Platform.CurrentActivity;

        /// <summary>
        /// The scheme MSAL registers for a public client on Android: msal{client id}://auth.
        /// </summary>
        protected override string RedirectUri => $"msal{appSettings.IdaClientId}://auth";
    }
}
