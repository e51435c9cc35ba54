/*
 * Backs a popup that sends the user to a market's registration web page. Init takes the
 * BuyerMarket passed as navigation data and records a screen view. The register command then opens
 * that market's registration link in the external browser, or shows an error alert when no market
 * or link is available.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public class RegisterNowPageModel : BaseMarketPopupPageModel
    {
        /// Register Button Command
        /// <summary>
        /// The m_ register command
        /// </summary>
        private AsyncCommand m_registerCommand;
        /// <summary>
        /// Gets or sets the register command.
        /// </summary>
        /// <value>The register command.</value>
        public AsyncCommand RegisterCommand
        {
            get => m_registerCommand;
            set
            {
                if (Equals(m_registerCommand, value))
                {
                    return;
                }
                m_registerCommand = value;
                RaisePropertyChanged(nameof(RegisterCommand));
            }
        }

        public override string ScreenContext => "register now page";

        public RegisterNowPageModel(
            IDataService dataService, 
            IConnectivity connectivityService, 
            IExternalLoggingService externalLoggingService, 
            IAppServices appServices, 
            IAppStateManager appStateManager, 
            IAnalyticsService analyticsService,     
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) 
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
            // The command has no can-execute check, so repeated taps can each open the browser.
            RegisterCommand = new AsyncCommand(OnRegisterTappedAsync);
        }

        /// <summary>
        /// Opens the market's registration link in the external browser
        /// </summary>
        private async Task OnRegisterTappedAsync()
        {
            // Covers both a missing market and a null or empty link; in either case the user sees
            // the alert and no browser is opened.
            if (BuyerMarket == null || string.IsNullOrEmpty(BuyerMarket.Market.RegistrationLink))
            {
                //We SHOULD not have an empty reg link
                await CoreMethods.DisplayAlert("Error",
                    "Registration information is not available right now.",
                    "Cancel");
                return;
            }

            await Browser.OpenAsync(BuyerMarket.Market.RegistrationLink, BrowserLaunchMode.External);
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // The as cast yields null when the navigation data is not a BuyerMarket, and the
            // register handler then takes its alert path.
            BuyerMarket = initData as BuyerMarket;
            // The screen view is tracked under the fixed name passed here, together with the
            // market, which may be null.
            AnalyticsService.TrackScreenMarketInfo("markets page", BuyerMarket);
        }

    }
}
