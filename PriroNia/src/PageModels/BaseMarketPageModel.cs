/*
 * Holds the buyer market that a market page is about and derives from it the values the page binds
 * to: registration flags, the IsIHFCBuilding check and the logo size. Init takes the market from
 * navigation arguments that implement IMarketNavigationArgs and throws if none ends up set, so the
 * derived properties can be read after initialisation. The registration badge command is gated by
 * the base class's busy check and opens either a registration summary popup or a register-now
 * popup. A scan-and-snap helper is built from the injected camera, photo album and showroom
 * services, with this page as its host.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using PriroNia.Models;
using MvvmHelpers.Commands;

namespace PriroNia.PageModels
{
    /// <summary>
    /// Abstract base for full pages tied to one market; BaseMarketPopupPageModel implements the
    /// same interface for popups.
    /// </summary>
    public abstract class BaseMarketPageModel : BasePageModel, IMarketModel
    {
        /// <summary>
        /// Backing field; change it only through BuyerMarket so that the dependent properties are
        /// notified.
        /// </summary>
        private BuyerMarket buyerMarket;
        
        protected ScanAndSnapNavigationHelper scanAndSnapNavigationHelper;
        
        private AsyncCommand showRegistrationSummaryCommand;

        /// <summary>
        /// Logo dimensions in layout units; only the width varies, depending on whether the market
        /// has a concurrent market.
        /// </summary>
        private const double standardLogoHeight = 94;
        private const double standardLogoWidth = 207;
        private const double concurrentLogoWidth = 350;

        protected BaseMarketPageModel(IAppStateManager appStateManager, IConnectivity connectivityService, IExternalLoggingService externalLoggingService, IAppServices appServices, IAnalyticsService analyticsService, IDataService dataService, ICameraService cameraService, IPhotoAlbumService photoAlbumService, IUserPreferences userPreferences, IInAppReviewService reviewService, IStorageManager storageManager) : base(appStateManager, connectivityService, externalLoggingService, appServices, analyticsService, dataService, userPreferences, reviewService, storageManager)
        {
            if (dataService == null) throw new ArgumentNullException(nameof(dataService));
            scanAndSnapNavigationHelper = new ScanAndSnapNavigationHelper(cameraService, analyticsService, photoAlbumService, dataService.GetShowroomService(), this, appStateManager);

            // ShouldAllowNavigation is the can-execute check: it returns false while IsBusy is set
            // and otherwise sets IsBusy, so a second tap cannot open a second popup while the
            // first is in progress.
            ShowRegistrationSummaryCommand = new AsyncCommand(ShowRegistrationSummaryModalAsync, ShouldAllowNavigation);
        }

        public BuyerMarket BuyerMarket
        {
            get => buyerMarket;
            set
            {
                if (Equals(buyerMarket, value)) return;

                buyerMarket = value;
                // IsUserRegistered, IsIHFCBuilding, DoesMarketRequireRegistration and LogoWidth
                // are all computed from BuyerMarket, so each is announced here; a new derived
                // property must be added to this list or bound views will not refresh.
                RaisePropertyChanged(nameof(IsUserRegistered));
                RaisePropertyChanged(nameof(IsIHFCBuilding));
                RaisePropertyChanged(nameof(DoesMarketRequireRegistration));
                RaisePropertyChanged(nameof(LogoWidth));
                RaisePropertyChanged(nameof(BuyerMarket));
            }
        }

        /// <summary>
        /// False when no market is set.
        /// </summary>
        public bool IsUserRegistered => BuyerMarket != null && BuyerMarket.IsUserRegistered;

        /// <summary>
        /// With no market the null-conditional gives null == 1, which is false.
        /// </summary>
        public bool IsIHFCBuilding => BuyerMarket?.ChannelId == 1;

        /// <summary>
        /// Both the market wrapper and its Market must be present before the registration flag is
        /// used.
        /// </summary>
        public bool DoesMarketRequireRegistration =>
            BuyerMarket != null && BuyerMarket.Market != null && BuyerMarket.DoesRequireRegistration;

        public AsyncCommand ShowRegistrationSummaryCommand
        {
            get => showRegistrationSummaryCommand;
            set
            {
                if (Equals(showRegistrationSummaryCommand, value)) return;

                showRegistrationSummaryCommand = value;
                RaisePropertyChanged(nameof(ShowRegistrationSummaryCommand));
            }
        }

        public double LogoHeight => standardLogoHeight;

        /// <summary>
        /// A market with HasConcurrentMarket true gives 350; any other market, or no market, gives
        /// 207. The height stays 94 in every case.
        /// </summary>
        public double LogoWidth
        {
            get
            {
                if (BuyerMarket == null)
                    return standardLogoWidth;

                if (!BuyerMarket.HasConcurrentMarket)
                    return standardLogoWidth;

                return concurrentLogoWidth;
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Clears any busy flag left set by ShouldAllowNavigation, so commands guarded by it
            // accept input again after initialisation.
            IsBusy = false;

            // Navigation arguments of any other type leave BuyerMarket as it was, so the check
            // below passes only if a market was already set.
            if (initData is IMarketNavigationArgs navigationArgs)
            {
                BuyerMarket = navigationArgs.BuyerMarket;
            }

            if (BuyerMarket == null)
                throw new Exception("no buyer market set in BaseMarketPageNavigationArgs");
        }

        /// <summary>
        /// Tutorials are suppressed for users not registered with the market, which includes the
        /// case where BuyerMarket is null.
        /// </summary>
        protected override async Task ShowTutorial(TutorialType tutorialType)
        {
            if (IsUserRegistered)
            {
                await base.ShowTutorial(tutorialType);
            }
        }

        /// <summary>
        /// Does nothing when no market is set. Otherwise registration decides which popup is shown,
        /// and the analytics event is recorded only after the popup push has completed.
        /// </summary>
        public async Task ShowRegistrationSummaryModalAsync()
        {
            if (BuyerMarket != null)
            {
                if (IsUserRegistered)
                {
                    await this.PushPopupPageModel<RegistrationSummaryPageModel>(BuyerMarket);
                }
                else
                {
                    await this.PushPopupPageModel<RegisterNowPageModel>(BuyerMarket);
                }

                AnalyticsService.TrackEvent(ScreenContext, "badge button pressed");
            }
        }

        /// <summary>
        /// Closes this page first, then switches the tabbed view to the market plan tab;
        /// NavigateToTab does nothing if there is no tab manager.
        /// </summary>
        protected async Task ShowMarketPlanner()
        {
            await ClosePageModel();
            NavigateToTab(TabbedViewIndices.MarketPlanViewIndex);
        }
    }
}
