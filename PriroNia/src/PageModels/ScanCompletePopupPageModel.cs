/*
 * Backs the popup shown after a showroom has been scanned. Init unpacks a ScanCompletePopupParams
 * that wraps a MarketBrandShowroomInfo, copies the showroom's name, location, logo, core brand id
 * and market flag into bindable properties, and keeps the showroom info for the two commands. The
 * details command closes the popup and then one page through CoreMethods, pops every page model
 * listed in AppStateManager.CurrentShowroomDetailsNavigation, and pushes the showroom details page
 * for the exhibitor found from the scanned showroom. The add-snaps command resumes the camera
 * through the params and closes only the popup. Both commands clear OnClosedPopupCommand before
 * popping, and both do nothing until Init has stored a showroom.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;
using EvsaVia.OblaDor.Shared.Realm.Brand;

namespace PriroNia.PageModels
{
    public class ScanCompletePopupPageModel : BaseMarketPopupPageModel
    {
        /// <summary>
        /// Kept so the details command can look up the exhibitor for the scanned showroom.
        /// </summary>
        readonly IDataService dataService;
        /// <summary>
        /// Set only by Init. While it is null, both commands return without doing anything.
        /// </summary>
        ShowroomInfo showroomInfo;
        /// <summary>
        /// Kept from Init so the add-snaps command can call ResumeCamera on it.
        /// </summary>
        ScanCompletePopupParams scanCompletePopupParams;

        string scanResultsTitle;
        public string ScanResultsTitle
        {
            get => scanResultsTitle;
            set
            {
                if (string.Equals(scanResultsTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                scanResultsTitle = value;
                RaisePropertyChanged(nameof(ScanResultsTitle));
            }
        }
        string scannedLocationName;
        public string ScannedLocationName
        {
            get => scannedLocationName;
            set
            {
                if (string.Equals(scannedLocationName, value, StringComparison.Ordinal))
                {
                    return;
                }

                scannedLocationName = value;
                RaisePropertyChanged(nameof(ScannedLocationName));
            }
        }

        string coreBrandId;

        public string CoreBrandId
        {
            get => coreBrandId;
            set
            {
                if (string.Equals(coreBrandId, value, StringComparison.Ordinal))
                {
                    return;
                }

                coreBrandId = value;
                RaisePropertyChanged(nameof(CoreBrandId));
            }
        }

        string brandLogo;
        public string BrandLogo
        {
            get => brandLogo;
            set
            {
                if (string.Equals(brandLogo, value, StringComparison.Ordinal))
                {
                    return;
                }

                brandLogo = value;
                // IsBrandLogoAvailable is derived from BrandLogo, so its change is raised together
                // with BrandLogo's.
                RaisePropertyChanged(nameof(IsBrandLogoAvailable));
                RaisePropertyChanged(nameof(BrandLogo));
            }
        }

        /// <summary>
        /// Declared nullable but never null. It is false for a null, empty or whitespace-only URL,
        /// such as "  ", and true for anything else.
        /// </summary>
        public bool? IsBrandLogoAvailable => !String.IsNullOrWhiteSpace(BrandLogo);

        string scannedLocation;
        public string ScannedLocation
        {
            get => scannedLocation;
            set
            {
                if (string.Equals(scannedLocation, value, StringComparison.Ordinal))
                {
                    return;
                }

                scannedLocation = value;
                RaisePropertyChanged(nameof(ScannedLocation));
            }
        }

        /// <summary>
        /// Filled in Init from the showroom's IsOnVelvizaMarket flag.
        /// </summary>
        bool shouldShowMibeRelSection;
        public bool ShouldShowMibeRelSection
        {
            get => shouldShowMibeRelSection;
            set
            {
                if (shouldShowMibeRelSection == value)
                {
                    return;
                }
                shouldShowMibeRelSection = value;
                RaisePropertyChanged(nameof(ShouldShowMibeRelSection));
            }
        }

        MarketScanResult scanResult;
        public MarketScanResult ScanResult
        {
            get => scanResult;
            set
            {
                if (Equals(scanResult, value))
                {
                    return;
                }

                scanResult = value;
                RaisePropertyChanged(nameof(ScanResult));
            }
        }

        AsyncCommand showroomDetailsCommand;
        public AsyncCommand ShowroomDetailsCommand
        {
            get => showroomDetailsCommand;
            set
            {
                if (Equals(showroomDetailsCommand, value))
                {
                    return;
                }

                showroomDetailsCommand = value;
                RaisePropertyChanged(nameof(ShowroomDetailsCommand));
            }
        }

        AsyncCommand addSnapsCommand;
        public AsyncCommand AddSnapsCommand
        {
            get => addSnapsCommand;
            set
            {
                if (Equals(addSnapsCommand, value))
                {
                    return;
                }

                addSnapsCommand = value;
                RaisePropertyChanged(nameof(AddSnapsCommand));
            }
        }

        public override string ScreenContext => "scan complete popup";

        public ScanCompletePopupPageModel(
            IDataService dataService,
            IAppStateManager appStateManager,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IPhotoAlbumService photoAlbumService,
            IAnalyticsService analyticsService,
            ICameraService cameraService,
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager)
            : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {
            ShowroomDetailsCommand = new AsyncCommand(OnShowroomDetailsCommand);
            AddSnapsCommand = new AsyncCommand(OnAddSnapsCommand);
            // The title is fixed here; Init does not change it.
            ScanResultsTitle = "Showroom Scanned to Plan";
            this.dataService = dataService;
        }

        public override void Init(object initData)
        {
            // Each level of the unwrap is type-checked. If initData or its inner initData has
            // another type, every display property keeps its default.
            base.Init(initData);
            scanCompletePopupParams = initData as ScanCompletePopupParams;
            if (scanCompletePopupParams != null)
            {
                var showroomInfoWrapper = scanCompletePopupParams.initData as MarketBrandShowroomInfo;
                if (showroomInfoWrapper != null)
                {
                    // BuyerMarket is taken from the wrapper even when its ShowroomInfo is null;
                    // the showroom fields are not.
                    BuyerMarket = showroomInfoWrapper.BuyerMarket;
                    showroomInfo = showroomInfoWrapper.ShowroomInfo;
                    if (showroomInfo != null)
                    {
                        CoreBrandId = showroomInfo.ExhibitorCoreBrandId;
                        ScannedLocationName = showroomInfo.Name;
                        ScannedLocation = showroomInfo.Location;
                        BrandLogo = showroomInfo.ImageUrl;
                        ShouldShowMibeRelSection = showroomInfo.IsOnVelvizaMarket;
                        // The screen is tracked only when both a brand and a showroom name are
                        // present.
                        if (showroomInfoWrapper.Brand != null && showroomInfo.Name != null)
                        {
                            AnalyticsService.TrackScreenShowroomInfo(ScreenContext, showroomInfoWrapper.BuyerMarket, showroomInfoWrapper.Brand, showroomInfo);
                        }
                    }
                }
            }
        }

        async Task OnShowroomDetailsCommand()
        {
            if (showroomInfo != null)
            {
                // Closes the popup and the page under it before any details navigation is pushed.
                await DismissPopupAndCameraAsync();

                if (AppStateManager.CurrentShowroomDetailsNavigation != null)
                {
                    // Each page model is popped through its own CoreMethods, in list order, so
                    // earlier details pages do not stay stacked under the new one.
                    foreach (var pageModel in AppStateManager.CurrentShowroomDetailsNavigation)
                    {
                        await pageModel.CoreMethods.PopPageModel(false, true);
                    }
                }

                var showroomService = dataService.GetShowroomService(false);
                // The exhibitor is looked up from the scanned showroom and passed to the details
                // page as its Brand, together with the current BuyerMarket.
                var exhibitor = showroomService.GetExhibitorFor(showroomInfo);
                
                await CoreMethods.PushPageModel<ShowroomDetailsPageModel>(
                    new BaseMarketPageNavigationArgs
                    {
                        BuyerMarket = BuyerMarket,
                        Brand = exhibitor
                    },
                        modal: false,
                        animate: true);
                
                // Logged after the push, using the exhibitor's name rather than the showroom's.
                AnalyticsService.TrackEvent(eventName: "view visited showroom details", eventPropName: "showroom name", eventPropValue: exhibitor.Name);
            }
        }

        async Task OnAddSnapsCommand()
        {
            try
            {
                if (showroomInfo != null)
                {
                    // With no params stored, the camera is not resumed, but the popup still
                    // closes.
                    scanCompletePopupParams?.ResumeCamera();

                    // Cleared before the pop, so the popup closes without the command that was set
                    // for its closing.
                    OnClosedPopupCommand = null;

                    await CoreMethods.PopPopupPageModel();
                }
            }
            catch (Exception ex)
            {
                RecordHandleException(ex);
                await CoreMethods.DisplayAlert("error", ex.GetType().Name, "OK");
            }
        }

        /// <summary>
        /// Clears the close command, pops the popup, and then pops one more page model, in that
        /// order.
        /// </summary>
        async Task DismissPopupAndCameraAsync()
        {
            OnClosedPopupCommand = null;

            await CoreMethods.PopPopupPageModel();

            await CoreMethods.PopPageModel(true, true);
        }
    }
}
