using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    /// <summary>
    /// The RegistrationPageModel which contains the logic for the ContentPage.
    /// </summary>
    public class RegistrationPageModel : BasePageModel
    {
        #region Declarations

        private readonly IAppSettings appSettings;

        #endregion

        #region Commands

        /// <summary>
        /// Navigate Command (used for URL navigation from the webview)
        /// </summary>
        public AsyncCommand<string> NavigateCommand => new AsyncCommand<string>(NavigateAsync, (arg) => !IsBusy, HandleAsyncCommandException);

        /// Close Button Command
        /// <summary>
        /// The CloseCommand to trigger the popmodal navigation
        /// </summary>
        public AsyncCommand CloseButtonTappedCommand => new AsyncCommand(CloseModal);

        /// Page Model Context
        /// <summary>
        /// The PageModel Context
        /// </summary>
        public override string ScreenContext => "registration page";

        #endregion

        #region Event Handlers and Callbacks for the PageModel

        /// <summary>
        /// Procedure for closing modal/popmodal and return to referrer page
        /// </summary>
        /// <returns></returns>
        private async Task CloseModal()
        {
            // Pops with animation and closes the page as a modal, returning to the page that
            // opened it.
            await CoreMethods.PopPageModel(true, true);
        }

        #endregion

        #region Navigation Registration

        /// <summary>
        /// Constructor used to instantiate a new instance of RegistrationPageModel.
        /// </summary>
        /// <param name="appStateManager">The AppStateManager provides access to the Commands and Events available for the application.</param>
        /// <param name="appSettings">Configuration Settings</param>
        /// <param name="connectivityService">Connectivity Services</param>
        /// <param name="externalLoggingService">External Logging Service</param>
        public RegistrationPageModel(IAppStateManager appStateManager,
            IAppSettings appSettings,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAnalyticsService analyticsService,
            IDataService dataService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            this.appSettings = appSettings;
            // The sign-up URL is read once, when the object is built. Later changes to the setting
            // do not reach this instance.
            RegistrationUrl = appSettings.OblaDorSignUpUrl;
        }

        private async Task NavigateAsync(string url)
        {
            var decoded = WebUtility.UrlDecode(url);
            await Task.Yield();
        }
        #endregion

        private string m_registrationUrl;
        public string RegistrationUrl
        {
            get => m_registrationUrl;

            set
            {
                if (string.Equals(m_registrationUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_registrationUrl = value;
                RaisePropertyChanged(nameof(RegistrationUrl));
            }
        }

        /// <summary>
        /// The login section starts out visible.
        /// </summary>
        private bool m_showHide = true;
        public bool IsLoginVisible
        {
            get => m_showHide;

            set
            {
                if (m_showHide == value)
                {
                    return;
                }
                m_showHide = value;
                RaisePropertyChanged(nameof(IsLoginVisible));
            }
        }

    }
}
