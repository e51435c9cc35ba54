/*
 * Popup counterpart of the market page model: it holds the buyer market a popup is about and
 * builds the same scan-and-snap helper from the camera, photo album and showroom services, with
 * this popup as its host. Unlike BaseMarketPageModel, it derives no registration or logo
 * properties and does not override Init. BuyerMarket therefore changes only through its setter.
 */
using System;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using MvvmHelpers.Commands;

namespace PriroNia.PageModels
{
    public abstract class BaseMarketPopupPageModel : BasePopupPageModel, IMarketModel
    {
        /// <summary>
        /// Kept for subclasses, in addition to being passed to the scan-and-snap helper.
        /// </summary>
        protected readonly IPhotoAlbumService photoAlbumService;

        private BuyerMarket buyerMarket;

        protected ScanAndSnapNavigationHelper scanAndSnapNavigationHelper;

        protected BaseMarketPopupPageModel(IAppStateManager appStateManager, IExternalLoggingService externalLoggingService, IConnectivity connectivityService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, ICameraService cameraService, IPhotoAlbumService photoAlbumService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            if (dataService == null) throw new ArgumentNullException(nameof(dataService));

            scanAndSnapNavigationHelper = new ScanAndSnapNavigationHelper(cameraService, analyticsService, photoAlbumService, dataService.GetShowroomService(), this, appStateManager);
            this.photoAlbumService = photoAlbumService;
        }

        public BuyerMarket BuyerMarket
        {
            get => buyerMarket;
            set
            {
                // Raises a change only for BuyerMarket itself, because nothing in this class is
                // derived from it.
                if (Equals(buyerMarket, value)) return;

                buyerMarket = value;
                RaisePropertyChanged(nameof(BuyerMarket));
            }
        }
    }
}
