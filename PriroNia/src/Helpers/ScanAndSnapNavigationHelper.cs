/*
 * Puts device permission checks in front of navigation to the camera page and picks the exhibitor
 * a photo is tied to. Snap mode needs both camera and photo album access; scan mode needs only
 * camera access. A refusal shows an alert and does not navigate. Once access is granted, an
 * optional caller task runs. NavigateWithShowroomAsync then takes the exhibitor from the argument
 * or from the showroom checked into for the market. It either opens the camera with that exhibitor
 * or, in snap mode with none found, opens a showroom picker popup.
 */
using System;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Events;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using Xamarin.Essentials;

namespace PriroNia.Helpers
{
    public class ScanAndSnapNavigationHelper
    {
        /// <summary>
        /// The photo album alert texts are used only on the snap path; the camera texts are used on
        /// both paths.
        /// </summary>
        private const string PHOTO_ALBUM_ACCESS_NOT_AUTHORIZED_ALERT_TITLE = "No Photos Access";
        private const string PHOTO_ALBUM_ACCESS_NOT_AUTHORIZED_ALERT_MESSAGE
            = "To organize your photos into albums, change your settings to allow access to photos.";

        private const string CAMERA_ACCESS_NOT_AUTHORIZED_ALERT_TITLE = "No Camera Access";
        private const string CAMERA_ACCESS_NOT_AUTHORIZED_ALERT_MESSAGE
            = "To take photos and scan oblador, change your settings to allow camera access.";

        private readonly ICameraService cameraService;
        private readonly IAnalyticsService analyticsService;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly IShowroomService showroomService;
        private readonly IHapticsHelper hapticsHelper;

        /// <summary>
        /// Supplies the navigation core methods for every alert and push. They are read at call
        /// time, so NavCoreMethods must be set before any method here runs.
        /// </summary>
        private readonly IAppStateManager appStateManager;

        public ScanAndSnapNavigationHelper(
            ICameraService cameraService,
            IAnalyticsService analyticsService,
            IPhotoAlbumService photoAlbumService,
            IShowroomService showroomService,
            IHapticsHelper hapticsHelper,
            IAppStateManager appStateManager)
        {
            this.cameraService = cameraService;
            this.analyticsService = analyticsService;
            this.photoAlbumService = photoAlbumService;
            this.showroomService = showroomService;
            this.hapticsHelper = hapticsHelper;
            this.appStateManager = appStateManager;
        }

        public async Task TryNavigateToCameraAsync(
            BuyerMarket buyerMarket,
            AnalyticsEvent analyticsEvent = null,
            Brand exhibitor = null,
            Func<Task> preNavigationTask = null)
        {
            // Camera access is checked first. Photo album authorization is tried only after camera
            // access is granted.
            if (await cameraService.Authorize())
            { 
                if (await photoAlbumService.Authorize())
                {
                    // Runs only after both permissions succeed, so a refusal leaves the caller's
                    // work undone.
                    if (preNavigationTask != null)
                    {
                        await preNavigationTask();
                    }

                    await NavigateWithShowroomAsync(
                        CameraMode.Snap,
                        buyerMarket,
                        analyticsEvent,
                        exhibitor);

                }
                else
                {
                    await appStateManager.NavCoreMethods.DisplayAlert(PHOTO_ALBUM_ACCESS_NOT_AUTHORIZED_ALERT_TITLE,
                        PHOTO_ALBUM_ACCESS_NOT_AUTHORIZED_ALERT_MESSAGE, "OK");
                }
            }
            else
            {
                await appStateManager.NavCoreMethods.DisplayAlert(CAMERA_ACCESS_NOT_AUTHORIZED_ALERT_TITLE,
                    CAMERA_ACCESS_NOT_AUTHORIZED_ALERT_MESSAGE, "OK");
            }
        }

        private async Task NavigateWithShowroomAsync(
            CameraMode cameraMode,
            BuyerMarket buyerMarket,
            AnalyticsEvent analyticsEvent = null,
            Brand exhibitor = null)
        {
            // An explicit exhibitor skips the check-in lookup, which leaves currentVisit null so
            // the argument is kept.
            ShowroomInfo currentVisit = null;
            if (exhibitor == null)
            {
                currentVisit = showroomService.GetCheckedInShowroom(buyerMarket.MarketId);
            }

            Brand exhibitorForSnap = exhibitor;
            // A check-in replaces the exhibitor only when it is a valid showroom. A null result
            // from GetExhibitorFor is treated below as having no exhibitor.
            if (currentVisit != null && currentVisit.IsValidShowroom)
            {
                exhibitorForSnap = showroomService.GetExhibitorFor(currentVisit);
            }

            // Only snap mode needs an exhibitor; with none, the user picks a showroom in a popup
            // and the camera is not opened. Scan mode opens the camera even with a null exhibitor.
            // For example, a QR scan with no check-in pushes CameraPageModel with exhibitorForSnap
            // set to null.
            if (exhibitorForSnap == null && cameraMode == CameraMode.Snap)
            {
                await appStateManager.NavCoreMethods.PushPopupPageModel<SelectShowroomPageModel>(buyerMarket);
            }
            else
            {
                // CameraPageModel receives the array in the order mode, market, exhibitor as its
                // init data. The true argument pushes it modally.
                await appStateManager.NavCoreMethods.PushPageModel<CameraPageModel>(new object[]
                    {cameraMode, buyerMarket, exhibitorForSnap}, true);
                
                // The event is tracked only after the camera page is pushed, never in the popup
                // branch.
                if (analyticsEvent != null)
                {
                    analyticsService.TrackEvent(analyticsEvent);
                }
            }
        }

        public async Task TryNavigateToQrScannerAsync(
            BuyerMarket buyerMarket,
            AnalyticsEvent analyticsEvent = null,
            Func<Task> preNavigationTask = null)
        {
            // The click haptic fires before authorization, so it plays even when camera access is
            // refused.
            hapticsHelper.HapticResponse(HapticFeedbackType.Click);

            if (await cameraService.Authorize())
            {
                if (preNavigationTask != null)
                {
                    await preNavigationTask();
                }

                // No exhibitor is passed, so scan mode always goes through the check-in lookup.
                await NavigateWithShowroomAsync(
                    CameraMode.Scan,
                    buyerMarket,
                    analyticsEvent);
            }
            else
            {
                await appStateManager.NavCoreMethods.DisplayAlert(CAMERA_ACCESS_NOT_AUTHORIZED_ALERT_TITLE,
                    CAMERA_ACCESS_NOT_AUTHORIZED_ALERT_MESSAGE, "OK");
            }
        }
    }
}
