/*
 * Backs a popup that shows one brand's showroom details within a buyer's market. It shows a logo
 * and name (the brand's own, or its exhibitor's main brand when an exhibitor shows it), the
 * showroom location, the visit status, a photo count and a market plan action button. Init resets
 * the visible state and reads the BrandSelection. It then asks the showroom service for the most
 * recent visit, falling back to plain showroom info, and asks the market plan service for the
 * plan, and fills the bindable properties from both. The showroom details command closes the popup
 * itself, while the map and camera helpers receive a callback that closes it. While the view is
 * shown, the model listens for plans updated by the market plan service and refreshes the button
 * through a ShowroomMarketPlanActionHelper rebuilt in each full Init.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Common.Interfaces;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Extensions;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Models;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class BrandDetailPopupPageModel : BaseMarketPopupPageModel, IMarketPlanActionParent, IMarketModel
    {
        /// <summary>
        /// Obtained once in the constructor from the data service and used for exhibitor lookups,
        /// the most recent visit and plain showroom info.
        /// </summary>
        private readonly IShowroomService showroomService;
        /// <summary>
        /// Source of the market plan read in Init and of the ShowroomVisitAddedToMarketPlan event
        /// handled while the view is shown.
        /// </summary>
        private readonly IMarketPlanService marketPlanService;
        /// <summary>
        /// Opens the map view for ShowMap, used by both the location and the directions commands.
        /// </summary>
        private readonly IMapViewHelper mapViewHelper;

        /// <summary>
        /// Set once showroom info has been sent to analytics from Init. Init does not clear it, so
        /// on a reused instance only the first Init that finds a valid showroom logs that info.
        /// </summary>
        private bool isShowroomLogged = false;
        /// <summary>
        /// Holds GetMostRecentShowroomVisit's result for the current brand; Init reads
        /// IsValidShowroom on it without a null check, so the service must return an instance.
        /// </summary>
        private ShowroomInfo recentShowroomVisit
        {
            get => _recentShowroomVisit;
            set
            {
                if (object.Equals(_recentShowroomVisit, value))
                    return;

                _recentShowroomVisit = value;
                RaisePropertyChanged(nameof(recentShowroomVisit));
            }
        }
        private ShowroomInfo _recentShowroomVisit;

        /// <summary>
        /// ANDed with IsOnVelvizaMarket to set ShouldShowProductsScannedSection, so that section
        /// shows only while this is true; the constructor and every Init set it to false.
        /// </summary>
        private bool shouldEverShowProductsScannedSection
        {
            get => _shouldEverShowProductsScannedSection;
            set
            {
                if (_shouldEverShowProductsScannedSection == value)
                    return;

                _shouldEverShowProductsScannedSection = value;
                RaisePropertyChanged(nameof(shouldEverShowProductsScannedSection));
            }
        }
        private bool _shouldEverShowProductsScannedSection;

        /// <summary>
        /// Rebuilt at the end of each Init that has both a brand and a market. It is null until the
        /// first such Init, and while it is null the market plan command and the plan update
        /// handler skip it.
        /// </summary>
        private ShowroomMarketPlanActionHelper marketPlanActionHelper;

        public BrandDetailPopupPageModel(IDataService dataService,
            IConnectivity connectivityService,
            IExternalLoggingService externalLoggingService,
            IAppServices appServices,
            IAppStateManager appStateManager,
            IAnalyticsService analyticsService,
            ICameraService cameraService,
            IPhotoAlbumService photoAlbumService,
            IMapViewHelper mapViewHelper, 
            IUserPreferences userPreferences,
            IInAppReviewService reviewService,
            IStorageManager storageManager) : base(appStateManager, externalLoggingService, connectivityService, appServices, analyticsService, dataService, cameraService, photoAlbumService, userPreferences, reviewService, storageManager)
        {

            this.mapViewHelper = mapViewHelper;
            this.showroomService = dataService.GetShowroomService(false);
            this.marketPlanService = dataService.GetMarketPlanService();

            // Commands are created once here; because the instance can be reused, Init leaves them
            // in place and they act on whatever Brand and BuyerMarket the latest Init set.
            ShowroomDetailsCommand = new MvvmHelpers.Commands.AsyncCommand(OnShowroomDetailsCommandAsync);
            LocationTappedCommand = new MvvmHelpers.Commands.AsyncCommand(OnLocationTappedCommand);
            DirectionsTappedCommand = new MvvmHelpers.Commands.AsyncCommand(OnDirectionsTappedCommandAsync);
            CameraTappedCommand = new MvvmHelpers.Commands.AsyncCommand(OnCameraTappedCommandAsync);
            MarketPlanActionCommand = new MvvmHelpers.Commands.AsyncCommand(OnMarketPlanActionCommand);

            shouldEverShowProductsScannedSection = false;
        }

        /// <summary>
        /// Used as the screen name in this model's analytics calls, except the showroom details
        /// event, which passes a null screen name.
        /// </summary>
        public override string ScreenContext => "brand detail popup";

        #region Properties

        /// <summary>
        /// Setters here compare with the current value (object.Equals for references, ordinal for
        /// strings, == for bools, ints and colors) and raise PropertyChanged only on a change.
        /// Assigning the same value twice therefore notifies once, while "Visited" and "visited"
        /// count as different under ordinal comparison.
        /// </summary>
        public Brand Brand
        {
            get => _Brand;
            set
            {
                if (object.Equals(_Brand, value))
                    return;

                _Brand = value;
                RaisePropertyChanged(nameof(Brand));
            }
        }
        private Brand _Brand;

        /// <summary>
        /// Set from the BrandSelection in Init; the logos, names and showroom values are computed
        /// from Brand, not from this.
        /// </summary>
        public VisitedBrand VisitedBrand
        {
            get => _VisitedBrand;
            set
            {
                if (object.Equals(_VisitedBrand, value))
                    return;

                _VisitedBrand = value;
                RaisePropertyChanged(nameof(VisitedBrand));
            }
        }
        private VisitedBrand _VisitedBrand;

        /// <summary>
        /// Null when the brand has no ShownBy; replaced by any non-null plan arriving through
        /// ShowroomVisitAddedToMarketPlan while the view is shown.
        /// </summary>
        public MarketPlanModel MarketPlan
        {
            get => _MarketPlan;
            set
            {
                if (object.Equals(_MarketPlan, value))
                    return;

                _MarketPlan = value;
                RaisePropertyChanged(nameof(MarketPlan));
            }
        }
        private MarketPlanModel _MarketPlan;

        /// <summary>
        /// True whenever Brand.ShownBy is set. This is checked separately from
        /// IsBrandShownbyAnyExhibitor, which is what turns on the shown-by sections.
        /// </summary>
        public bool IsBrandShownBy
        {
            get => _IsBrandShownBy;
            set
            {
                if (_IsBrandShownBy == value)
                    return;

                _IsBrandShownBy = value;
                RaisePropertyChanged(nameof(IsBrandShownBy));
            }
        }
        private bool _IsBrandShownBy;

        /// <summary>
        /// Tests the brand's own logo, whereas IsPrimaryLogoAvailable tests the logo actually
        /// chosen for the header.
        /// </summary>
        public bool IsBrandLogoAvailable
        {
            get => _IsBrandLogoAvailable;
            set
            {
                if (_IsBrandLogoAvailable == value)
                    return;

                _IsBrandLogoAvailable = value;
                RaisePropertyChanged(nameof(IsBrandLogoAvailable));
            }
        }
        private bool _IsBrandLogoAvailable;

        public bool IsPrimaryLogoAvailable
        {
            get => _IsPrimaryLogoAvailable;
            set
            {
                if (_IsPrimaryLogoAvailable == value)
                    return;

                _IsPrimaryLogoAvailable = value;
                RaisePropertyChanged(nameof(IsPrimaryLogoAvailable));
            }
        }
        private bool _IsPrimaryLogoAvailable;

        /// <summary>
        /// Recomputed on every read from BuyerMarket and false when there is no market; this class
        /// raises no change notification for it.
        /// </summary>
        public bool IsUserRegistered => BuyerMarket != null && BuyerMarket.IsUserRegistered;

        public MvvmHelpers.Commands.AsyncCommand ShowroomDetailsCommand
        {
            get => _ShowroomDetailsCommand;
            set
            {
                if (object.Equals(_ShowroomDetailsCommand, value))
                    return;

                _ShowroomDetailsCommand = value;
                RaisePropertyChanged(nameof(ShowroomDetailsCommand));
            }
        }
        private MvvmHelpers.Commands.AsyncCommand _ShowroomDetailsCommand;

        public MvvmHelpers.Commands.AsyncCommand LocationTappedCommand
        {
            get => _LocationTappedCommand;
            set
            {
                if (object.Equals(_LocationTappedCommand, value))
                    return;

                _LocationTappedCommand = value;
                RaisePropertyChanged(nameof(LocationTappedCommand));
            }
        }
        private MvvmHelpers.Commands.AsyncCommand _LocationTappedCommand;

        public MvvmHelpers.Commands.AsyncCommand DirectionsTappedCommand
        {
            get => _DirectionsTappedCommand;
            set
            {
                if (object.Equals(_DirectionsTappedCommand, value))
                    return;

                _DirectionsTappedCommand = value;
                RaisePropertyChanged(nameof(DirectionsTappedCommand));
            }
        }
        private MvvmHelpers.Commands.AsyncCommand _DirectionsTappedCommand;

        public MvvmHelpers.Commands.AsyncCommand CameraTappedCommand
        {
            get => _CameraTappedCommand;
            set
            {
                if (object.Equals(_CameraTappedCommand, value))
                    return;

                _CameraTappedCommand = value;
                RaisePropertyChanged(nameof(CameraTappedCommand));
            }
        }
        private MvvmHelpers.Commands.AsyncCommand _CameraTappedCommand;

        public MvvmHelpers.Commands.AsyncCommand MarketPlanActionCommand
        {
            get => _MarketPlanActionCommand;
            set
            {
                if (object.Equals(_MarketPlanActionCommand, value))
                    return;

                _MarketPlanActionCommand = value;
                RaisePropertyChanged(nameof(MarketPlanActionCommand));
            }
        }
        private MvvmHelpers.Commands.AsyncCommand _MarketPlanActionCommand;

        public string Location
        {
            get => _Location;
            set
            {
                if (String.Equals(_Location, value, StringComparison.Ordinal))
                    return;

                _Location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }
        private string _Location;

        public string ShowroomVisitStatusLineOne
        {
            get => _ShowroomVisitStatusLineOne;
            set
            {
                if (String.Equals(_ShowroomVisitStatusLineOne, value, StringComparison.Ordinal))
                    return;

                _ShowroomVisitStatusLineOne = value;
                RaisePropertyChanged(nameof(ShowroomVisitStatusLineOne));
            }
        }
        private string _ShowroomVisitStatusLineOne;

        public string ShowroomVisitStatusLineTwo
        {
            get => _ShowroomVisitStatusLineTwo;
            set
            {
                if (String.Equals(_ShowroomVisitStatusLineTwo, value, StringComparison.Ordinal))
                    return;

                _ShowroomVisitStatusLineTwo = value;
                RaisePropertyChanged(nameof(ShowroomVisitStatusLineTwo));
            }
        }
        private string _ShowroomVisitStatusLineTwo;

        public string FormattedVisitDate
        {
            get => _FormattedVisitDate;
            set
            {
                if (String.Equals(_FormattedVisitDate, value, StringComparison.Ordinal))
                    return;

                _FormattedVisitDate = value;
                RaisePropertyChanged(nameof(FormattedVisitDate));
            }
        }
        private string _FormattedVisitDate;

        public bool ShouldShowVisitedDate
        {
            get => _ShouldShowVisitedDate;
            set
            {
                if (_ShouldShowVisitedDate == value)
                    return;

                _ShouldShowVisitedDate = value;
                RaisePropertyChanged(nameof(ShouldShowVisitedDate));
            }
        }
        private bool _ShouldShowVisitedDate;

        public bool ShouldShowProductsScannedSection
        {
            get => _ShouldShowProductsScannedSection;
            set
            {
                if (_ShouldShowProductsScannedSection == value)
                    return;

                _ShouldShowProductsScannedSection = value;
                RaisePropertyChanged(nameof(ShouldShowProductsScannedSection));
            }
        }
        private bool _ShouldShowProductsScannedSection;

        /// <summary>
        /// These three flags are derived, and exactly one of them is true. With the shown-by
        /// section on, only the padding shows. With it off, a registered user gets the action
        /// buttons and an unregistered one gets the directions button. For example, registered and
        /// not shown-by gives true, false, false.
        /// </summary>
        public bool ShouldShowActionButtonSection => IsUserRegistered && !ShouldShowShownBySection ? true : false;
        public bool ShouldShowUnregisteredDirectionsButton => !IsUserRegistered && !ShouldShowShownBySection ? true : false;
        public bool ShouldShowPaddingBelowShownBySection => ShouldShowShownBySection ? true : false;

        /// <summary>
        /// Reset to 0 in Init and set from the visit's PhotoCount only when the most recent visit
        /// is valid.
        /// </summary>
        public int SnappedPhotoCount
        {
            get => _SnappedPhotoCount;
            set
            {
                if (_SnappedPhotoCount == value)
                    return;

                _SnappedPhotoCount = value;
                RaisePropertyChanged(nameof(SnappedPhotoCount));
            }
        }
        private int _SnappedPhotoCount;

        /// <summary>
        /// Reset to 0 in Init and not assigned anywhere else in this class.
        /// </summary>
        public int ScannedProductCount
        {
            get => _ScannedProductCount;
            set
            {
                if (_ScannedProductCount == value)
                    return;

                _ScannedProductCount = value;
                RaisePropertyChanged(nameof(ScannedProductCount));
            }
        }
        private int _ScannedProductCount;

        /// <summary>
        /// Besides its own name, the setter notifies the three properties derived from it, since
        /// bindings on them would otherwise keep their old values.
        /// </summary>
        public bool ShouldShowShownBySection
        {
            get => _ShouldShowShownBySection;
            set
            {
                if (_ShouldShowShownBySection == value)
                    return;

                _ShouldShowShownBySection = value;
                RaisePropertyChanged(nameof(ShouldShowActionButtonSection));
                RaisePropertyChanged(nameof(ShouldShowUnregisteredDirectionsButton));
                RaisePropertyChanged(nameof(ShouldShowPaddingBelowShownBySection));
                RaisePropertyChanged(nameof(ShouldShowShownBySection));
            }
        }
        private bool _ShouldShowShownBySection;

        public bool ShouldShowBrandBeingShownSection
        {
            get => _ShouldShowBrandBeingShownSection;
            set
            {
                if (_ShouldShowBrandBeingShownSection == value)
                    return;

                _ShouldShowBrandBeingShownSection = value;
                RaisePropertyChanged(nameof(ShouldShowBrandBeingShownSection));
            }
        }
        private bool _ShouldShowBrandBeingShownSection;

        /// <summary>
        /// Logo shown in the header: the exhibitor's main brand logo when the brand is shown by an
        /// exhibitor, otherwise the brand's own.
        /// </summary>
        public string PrimaryLogo
        {
            get => _PrimaryLogo;
            set
            {
                if (String.Equals(_PrimaryLogo, value, StringComparison.Ordinal))
                    return;

                _PrimaryLogo = value;
                RaisePropertyChanged(nameof(PrimaryLogo));
            }
        }
        private string _PrimaryLogo;

        public string PrimaryBrandName
        {
            get => _PrimaryBrandName;
            set
            {
                if (String.Equals(_PrimaryBrandName, value, StringComparison.Ordinal))
                    return;

                _PrimaryBrandName = value;
                RaisePropertyChanged(nameof(PrimaryBrandName));
            }
        }
        private string _PrimaryBrandName;

        /// <summary>
        /// Set together with ShouldShowVisitedDate when a visit is valid, so the visit date appears
        /// either in the shown-by section or in the regular one, not both.
        /// </summary>
        public bool ShouldShowShownByVisitedDate
        {
            get => _ShouldShowShownByVisitedDate;
            set
            {
                if (_ShouldShowShownByVisitedDate == value)
                    return;

                _ShouldShowShownByVisitedDate = value;
                RaisePropertyChanged(nameof(ShouldShowShownByVisitedDate));
            }
        }
        private bool _ShouldShowShownByVisitedDate;

        public string FormattedShownByVisitDate
        {
            get => _FormattedShownByVisitDate;
            set
            {
                if (String.Equals(_FormattedShownByVisitDate, value, StringComparison.Ordinal))
                    return;

                _FormattedShownByVisitDate = value;
                RaisePropertyChanged(nameof(FormattedShownByVisitDate));
            }
        }
        private string _FormattedShownByVisitDate;

        #region Market Plan Action Button
        public string MarketPlanStatusText
        {
            get => _MarketPlanStatusText;
            set
            {
                if (String.Equals(_MarketPlanStatusText, value, StringComparison.Ordinal))
                    return;

                _MarketPlanStatusText = value;
                RaisePropertyChanged(nameof(MarketPlanStatusText));
            }
        }
        private string _MarketPlanStatusText;

        public string MarketPlanActionText
        {
            get => _MarketPlanActionText;
            set
            {
                if (String.Equals(_MarketPlanActionText, value, StringComparison.Ordinal))
                    return;

                _MarketPlanActionText = value;
                RaisePropertyChanged(nameof(MarketPlanActionText));
            }
        }
        private string _MarketPlanActionText;

        public string MarketPlanStatusHelperFont
        {
            get => _MarketPlanStatusHelperFont;
            set
            {
                if (String.Equals(_MarketPlanStatusHelperFont, value, StringComparison.Ordinal))
                    return;

                _MarketPlanStatusHelperFont = value;
                RaisePropertyChanged(nameof(MarketPlanStatusHelperFont));
            }
        }
        private string _MarketPlanStatusHelperFont;

        public Color MarketPlanStatusHelperFontColor
        {
            get => _MarketPlanStatusHelperFontColor;
            set
            {
                if (_MarketPlanStatusHelperFontColor == value)
                    return;

                _MarketPlanStatusHelperFontColor = value;
                RaisePropertyChanged(nameof(MarketPlanStatusHelperFontColor));
            }
        }
        private Color _MarketPlanStatusHelperFontColor;

        public Color MarketPlanStatusBackgroundColor
        {
            get => _MarketPlanStatusBackgroundColor;
            set
            {
                if (_MarketPlanStatusBackgroundColor == value)
                    return;

                _MarketPlanStatusBackgroundColor = value;
                RaisePropertyChanged(nameof(MarketPlanStatusBackgroundColor));
            }
        }
        private Color _MarketPlanStatusBackgroundColor;

        public Color MarketPlanStatusTextColor
        {
            get => _MarketPlanStatusTextColor;
            set
            {
                if (_MarketPlanStatusTextColor == value)
                    return;

                _MarketPlanStatusTextColor = value;
                RaisePropertyChanged(nameof(MarketPlanStatusTextColor));
            }
        }
        private Color _MarketPlanStatusTextColor;

        /// <summary>
        /// Writes the six bound action button values in one call; a ShowroomMarketPlanActionHelper
        /// is given this instance as its parent. Each value still raises its own change
        /// notification only if it differs.
        /// </summary>
        public void SetPlanActionProperties(string marketPlanStatusText, string marketPlanActionText, string marketPlanStatusHelperFont, Color marketPlanStatusHelperFontColor, Color marketPlanStatusBackgroundColor, Color marketPlanStatusTextColor)
        {
            this.MarketPlanStatusText = marketPlanStatusText;
            this.MarketPlanActionText = marketPlanActionText;
            this.MarketPlanStatusHelperFont = marketPlanStatusHelperFont;
            this.MarketPlanStatusHelperFontColor = marketPlanStatusHelperFontColor;
            this.MarketPlanStatusBackgroundColor = marketPlanStatusBackgroundColor;
            this.MarketPlanStatusTextColor = marketPlanStatusTextColor;
        }

        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Does nothing without a brand. The popup is closed before the details page is pushed, so
        /// it is not left above the new page. The analytics event runs only after both navigations
        /// finish without throwing.
        /// </summary>
        private async Task OnShowroomDetailsCommandAsync()
        {
            if (Brand == null)
                return;

            // The exhibitor found for the brand is what the details page receives as its Brand;
            // the analytics value below is still the popup brand's name.
            var exhibitor = showroomService.GetExhibitorFor(Brand);

            await CoreMethods.PopPopupPageModel(isAnimated: true);
            await CoreMethods.PushPageModel<ShowroomDetailsPageModel>(new BaseMarketPageNavigationArgs
            {
                BuyerMarket = BuyerMarket,
                Brand = exhibitor
            });

            AnalyticsService.TrackEvent(screenName: null, eventName : "view visited showroom details", eventPropName: "showroom name", eventPropValue: Brand.Name);
        }

        /// <summary>
        /// Does nothing until an Init with a brand and a market has built the helper.
        /// </summary>
        private async Task OnMarketPlanActionCommand()
        {
            if (marketPlanActionHelper != null)
                await marketPlanActionHelper.OnShowroomMarketPlanAction();
        }

        /// <summary>
        /// The analytics event is tracked even when ShowMap found no showroom and did nothing.
        /// </summary>
        private async Task OnLocationTappedCommand()
        {
            await ShowMap(PriroNia.Models.MapRequestAction.ShowLocation);
            AnalyticsService.TrackEvent(ScreenContext, "brand details show location");
        }

        private async Task OnDirectionsTappedCommandAsync()
        {
            await ShowMap(PriroNia.Models.MapRequestAction.ShowDirections);
            AnalyticsService.TrackEvent(ScreenContext, "brand details show directions");
        }

        /// <summary>
        /// Does nothing without a brand, and returns quietly when no exhibitor is found for it.
        /// </summary>
        private async Task OnCameraTappedCommandAsync()
        {
            if (Brand == null)
                return;

            // The exhibitor lookup sits inside the try, so its exceptions are also recorded and
            // shown to the user.
            try
            {
                var exhibitor = showroomService.GetExhibitorFor(Brand);
                if (exhibitor == null)
                    return;

                var analyticsEvent = new AnalyticsEvent { ScreenName = ScreenContext, EventName = "snap photo button pressed" };

                // The helper is given the market, a prepared analytics event, the exhibitor and a
                // callback that closes this popup; when that callback runs is up to the helper.
                await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(BuyerMarket, analyticsEvent,
                    exhibitor, async () =>
                    {
                        await CoreMethods.PopPopupPageModel(isAnimated: true);
                    });

                // Tracked once the navigation attempt returns without throwing, whatever the
                // attempt decided.
                AnalyticsService.TrackEvent(ScreenContext, "brand details show camera");
            }
            catch (Exception ex)
            {
                RecordHandleException(ex);

                // Only the exception type name is shown (for example NullReferenceException), not
                // its message.
                await CoreMethods.DisplayAlert("error", ex.GetType().Name, "OK");
            }
        }

        /// <summary>
        /// Uses the showroom with the lowest RoomId, giving a stable pick among several showrooms.
        /// Nothing happens when there is no brand, no shown-by exhibitor, no market or no showroom.
        /// </summary>
        private async Task ShowMap(MapRequestAction action)
        {
            if (Brand != null && Brand.ShownBy != null && Brand.ShownBy.Showrooms != null && BuyerMarket != null && Brand.ShownBy.Showrooms.Count > 0)
            {
                var showrooms = Brand.ShownBy.Showrooms.OrderBy(x => x.RoomId).ToList();
                // showrooms[0] is the showroom with the lowest RoomId; the callback closes this
                // popup when mapViewHelper invokes it.
                await mapViewHelper.TryNavigateToMapView(CoreMethods, BuyerMarket, action, showrooms[0], async () =>
                {
                    await CoreMethods.PopPopupPageModel(isAnimated: true);
                });
            }
        }

        #endregion

        #region Common methods

        /// <summary>
        /// Full set-up needs a BrandSelection with a non-null Brand and BuyerMarket. With other
        /// input, after the resets and base.Init, only Brand, VisitedBrand and BuyerMarket may
        /// change here, and the other bound values keep what an earlier Init set.
        /// </summary>
        public override void Init(object initData)
        {
            // FreshMvvm page models are not reset between uses, so reset them by hand
            SnappedPhotoCount = 0;
            ScannedProductCount = 0;
            ShouldShowShownBySection = false;
            ShouldShowBrandBeingShownSection = false;
            ShouldShowProductsScannedSection = false;
            shouldEverShowProductsScannedSection = false;

            // The resets come before base.Init and the type checks so that the early exits below
            // still clear counts and sections left over from the previous brand.
            base.Init(initData);

            if (initData is BrandSelection brandSelection)
            {
                if (brandSelection.Brand != null)
                {
                    this.Brand = brandSelection.Brand;
                    this.VisitedBrand = brandSelection.VisitedBrand;
                    this.BuyerMarket = brandSelection.BuyerMarket;

                    // Without a market nothing below runs, including the market plan lookup keyed
                    // by MarketId and the helper rebuild.
                    if (this.BuyerMarket == null)
                        return;

                    // A logo that is blank or only whitespace, such as "  ", counts as missing.
                    IsBrandLogoAvailable = !string.IsNullOrWhiteSpace(Brand.Logo);

                    this.recentShowroomVisit = showroomService.GetMostRecentShowroomVisit(Brand);
                    // A brand with no ShownBy has no market plan here.
                    this.MarketPlan = Brand.ShownBy != null ? marketPlanService.GetMarketPlan(BuyerMarket.MarketId, Brand.ShownBy.ExhibitorCoreBrandId) : null;

                    IsBrandShownBy = Brand.ShownBy != null;

                    // This branch reads Brand.ShownBy.MainBrand, so it relies on
                    // IsBrandShownbyAnyExhibitor being true only when ShownBy and its MainBrand
                    // are set. Once turned on, both sections stay on until the next Init resets
                    // them.
                    if (Brand.IsBrandShownbyAnyExhibitor())
                    {
                        ShouldShowBrandBeingShownSection = true;
                        ShouldShowShownBySection = true;
                        PrimaryLogo = Brand.ShownBy.MainBrand.Logo;
                        PrimaryBrandName = Brand.ShownBy.MainBrand.Name;
                    }
                    else
                    {
                        PrimaryLogo = Brand.Logo;
                        PrimaryBrandName = Brand.Name;
                    }

                    // Tested after the choice above, so it follows the main brand's logo whenever
                    // that logo is the one shown.
                    IsPrimaryLogoAvailable = !string.IsNullOrWhiteSpace(PrimaryLogo);

                    ShowroomInfo info = null;

                    // A valid most recent visit supplies the location, the visit date, the photo
                    // count and the "visited" status lines.
                    if (recentShowroomVisit.IsValidShowroom)
                    {
                        info = recentShowroomVisit;

                        this.Location = recentShowroomVisit.Location;
                        this.FormattedVisitDate = recentShowroomVisit.FormattedVisitedDate;

                        // Exactly one of the two date flags is true here; the shown-by section's
                        // date is used when the brand has a ShownBy.
                        if (Brand.ShownBy != null)
                        {
                            ShouldShowVisitedDate = false;
                            ShouldShowShownByVisitedDate = true;
                        }
                        else
                        {
                            ShouldShowVisitedDate = true;
                            ShouldShowShownByVisitedDate = false;
                        }
                        
                        this.ShowroomVisitStatusLineOne = "visited";
                        this.ShowroomVisitStatusLineTwo = "showroom";
                        this.SnappedPhotoCount = recentShowroomVisit.PhotoCount;

                        ShouldShowProductsScannedSection = recentShowroomVisit.IsOnVelvizaMarket && shouldEverShowProductsScannedSection;
                    }
                    else
                    {
                        // Without a valid visit, showroom info is fetched with no visit so the
                        // location can still show, under the "not visited" status.
                        var tmpRecentShowroomVisit = showroomService.GetShowroomInfo(Brand, null);
                        if (tmpRecentShowroomVisit.IsValidShowroom)
                        {
                            info = tmpRecentShowroomVisit;

                            this.Location = tmpRecentShowroomVisit.Location;
                            this.ShouldShowProductsScannedSection = tmpRecentShowroomVisit.IsOnVelvizaMarket && shouldEverShowProductsScannedSection;

                            this.AnalyticsService.TrackScreenShowroomInfo(ScreenContext, this.BuyerMarket, this.Brand, recentShowroomVisit);
                        }

                        // Set whether or not the fallback found a valid showroom.
                        FormattedVisitDate = "not visited";
                        ShouldShowVisitedDate = false;

                        this.ShowroomVisitStatusLineOne = "showroom";
                        this.ShowroomVisitStatusLineTwo = "not visited";
                    }

                    // info is non-null only when the visit or the fallback gave a valid showroom.
                    if (info != null && !isShowroomLogged)
                    {
                        isShowroomLogged = true;
                        AnalyticsService.TrackScreenShowroomInfo(ScreenContext, BuyerMarket, Brand, info);
                    }

                    // A new helper is built on each full Init, so it holds this Init's plan
                    // (possibly null) and brand; UpdatePlanActionProperties then sets the button
                    // for that plan.
                    marketPlanActionHelper = new ShowroomMarketPlanActionHelper(this, MarketPlan, Brand, photoAlbumService);
                    marketPlanActionHelper.UpdatePlanActionProperties(MarketPlan);
                }
            }
        }

        /// <summary>
        /// Subscriptions follow visibility: each appearance adds the handler and each disappearance
        /// removes one. Keep the two overrides paired, or the handler runs twice per event or the
        /// service keeps a reference to this model after the popup closes.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            this.marketPlanService.ShowroomVisitAddedToMarketPlan += MarketPlanService_ShowroomVisitAddedToMarketPlan;
        }

        private void MarketPlanService_ShowroomVisitAddedToMarketPlan(object sender, DataUpdatedEventArgs<MarketPlanModel> args)
        {
            // A null plan is ignored. Any other plan replaces MarketPlan and refreshes the button,
            // and ?. covers the case where Init never built the helper.
            if (args.DataUpdated != null)
            {
                MarketPlan = args.DataUpdated;
                marketPlanActionHelper?.UpdatePlanActionProperties(MarketPlan);
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            this.marketPlanService.ShowroomVisitAddedToMarketPlan -= MarketPlanService_ShowroomVisitAddedToMarketPlan;
        }

        #endregion
    }
}
