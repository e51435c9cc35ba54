/*
 * Shows a signed-in user's registration for a market together with a QR code. The constructor
 * captures the current user, and Init takes the BuyerMarket from navigation data, records a screen
 * view and asks the QR code service for the image bytes exposed through QRCodeData. If tracking or
 * QR generation throws, the exception is recorded with a dictionary of badge, event and user
 * fields, where each missing value is written as the text "Null".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.PageModels
{
    public class RegistrationSummaryPageModel : BaseMarketPopupPageModel
    {
        private readonly IQrCodeService qrCodeService;

        // QrCodeData for the image source. Declared here so we can reference it easily when using the image, 
        // but because of byte[] is easier to declare here than in xaml.
        private byte[] m_qrCodeData;
        /// <summary>
        /// Arrays compare by reference, so a newly generated byte array raises PropertyChanged even
        /// when its content matches the previous one.
        /// </summary>
        public byte[] QRCodeData
        {
            get => m_qrCodeData;
            set
            {
                if (Equals(QRCodeData, value))
                {
                    return;
                }

                m_qrCodeData = value;
                RaisePropertyChanged(nameof(QRCodeData));
            }
        }

        private User m_currentUser;
        public User CurrentUser
        {
            get => m_currentUser;
            set
            {
                if (Equals(m_currentUser, value))
                {
                    return;
                }

                m_currentUser = value;
                RaisePropertyChanged(nameof(CurrentUser));
            }
        }


        public override string ScreenContext => "registration summary page";

        public RegistrationSummaryPageModel(IAppStateManager appStateManager, 
            IExternalLoggingService externalLoggingService, 
            IConnectivity connectivityService, 
            IAppServices appServices, 
            IAnalyticsService analyticsService, 
            IDataService dataService, 
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IQrCodeService qrCodeService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) 
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
            this.qrCodeService = qrCodeService;
            // Captured once at construction, while Init reads CurrentSignedInUser from the app
            // state manager again for tracking data and the QR code.
            CurrentUser = appStateManager.CurrentSignedInUser;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            BuyerMarket = initData as BuyerMarket;

            // Built before the try so the catch can attach it; null-conditional checks keep
            // building it from throwing when the market, registration or user is missing.
            var trackingData = new Dictionary<string, string>
            {
                { "BadgeId", BuyerMarket?.UserRegistration == null ? "Null" : BuyerMarket.UserRegistration.BadgeId.ToString() },
                { "EventCode", BuyerMarket?.Market?.EventCode == null ? "Null" : BuyerMarket.Market.EventCode },
                { "FirstName", AppStateManager.CurrentSignedInUser?.FirstName == null ? "Null" : AppStateManager.CurrentSignedInUser.FirstName },
                { "LastName", AppStateManager.CurrentSignedInUser?.LastName == null ? "Null" : AppStateManager.CurrentSignedInUser.LastName },
                { "AccountName", BuyerMarket?.UserRegistration?.AccountName == null ? "Null" : BuyerMarket.UserRegistration.AccountName },
            };

            try
            {
                AnalyticsService.TrackScreenMarketInfo(ScreenContext, BuyerMarket);
                QRCodeData = qrCodeService.GetMarketRegistrationQrCode(BuyerMarket, AppStateManager.CurrentSignedInUser);

            }
            catch (Exception ex)
            {
                // The failure is only recorded, with no alert shown, and QRCodeData keeps its
                // previous value, which is null if it was never set.
                ExternalLoggingService.RecordHandledException(ex, trackingData);

                var sss = string.Join(Environment.NewLine, trackingData.Select(a => $"{a.Key}: {a.Value}"));

            }
        }

    }
}
