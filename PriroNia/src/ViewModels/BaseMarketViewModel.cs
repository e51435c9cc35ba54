/*
 * Shared base for page view models tied to one buyer market. Init takes the market from navigation
 * arguments that implement IMarketNavigationArgs and refuses to continue without one. Setting
 * BuyerMarket then raises change notifications for the registration flags and the logo width
 * derived from it. The registration badge command opens either a summary popup or a register-now
 * popup depending on registration status, gated by the base class's busy check. Tutorials are
 * suppressed for unregistered users.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace PriroNia.ViewModels
{
    public abstract class BaseMarketViewModel : BaseViewModel, IMarketModel, IPresentationHelper
    {
        #region Fields

        /// <summary>
        /// Logo box size: height is always 94. Width is 207, or 350 when the market has a
        /// concurrent market, so the image is not compressed.
        /// </summary>
        const double standardLogoHeight = 94;
        const double standardLogoWidth = 207;
        const double concurrentLogoWidth = 350;

        /// <summary>
        /// Built in the constructor from the injected services and exposed to subclasses.
        /// </summary>
        protected ScanAndSnapNavigationHelper scanAndSnapNavigationHelper;

        BuyerMarket buyerMarket;
        AsyncCommand showRegistrationSummaryCommand;

        readonly IHapticsHelper hapticsHelper;
        #endregion

        #region Constructors

        protected BaseMarketViewModel(IAppStateManager appStateManager,
                                      Common.Interfaces.IConnectivity connectivityService,
                                      IAnalyticsService analyticsService,
                                      ICameraService cameraService,
                                      Common.Interfaces.IPhotoAlbumService photoAlbumService,
                                      IDataService dataService,
                                      IShowroomService showroomService,
                                      IHapticsHelper hapticsHelper,
                                      PriroNia.Common.Interfaces.IExternalLoggingService externalLoggingService,
                                      Common.Interfaces.IUserPreferences userPreferences,
                                      IInAppReviewService reviewService)
            : base(appStateManager,
                    connectivityService,
                    analyticsService,
                    dataService,
                    externalLoggingService,
                    userPreferences,
                    reviewService)
        {
            scanAndSnapNavigationHelper = new ScanAndSnapNavigationHelper(cameraService, analyticsService, photoAlbumService,
                                                                          showroomService, hapticsHelper,
                                                                          appStateManager);


            // ShouldAllowNavigation sets IsBusy as a side effect when it returns true. Each time
            // CanExecute is evaluated while idle, IsBusy becomes true and later evaluations return
            // false, until Init, ViewIsAppearing or a disappearing visibility change clears it.
            ShowRegistrationSummaryCommand = new AsyncCommand(ShowRegistrationSummaryModalAsync,
                                                              canExecute: ShouldAllowNavigation);


            this.hapticsHelper = hapticsHelper;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Buyer Market model
        /// </summary>
        public BuyerMarket BuyerMarket
        {
            get => buyerMarket;
            set
            {
                // The equality check stops redundant notifications. The dependent properties are
                // raised before BuyerMarket itself, and each of them reads the new backing field.
                if (Equals(buyerMarket, value)) return;
                buyerMarket = value;
                RaisePropertyChanged(nameof(IsUserRegistered));
                RaisePropertyChanged(nameof(DoesMarketRequireRegistration));
                RaisePropertyChanged(nameof(LogoWidth));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// False when no market is set.
        /// </summary>
        public bool IsUserRegistered => BuyerMarket?.IsUserRegistered ?? false;

        protected async override Task ShowTutorial(TutorialType tutorialType)
        {
            // Unregistered users never see tutorials from market pages.
            if (IsUserRegistered == false)
                return;

            await base.ShowTutorial(tutorialType);
        }

        public AsyncCommand ShowRegistrationSummaryCommand
        {
            get => showRegistrationSummaryCommand;
            set
            {
                if (Equals(showRegistrationSummaryCommand, value)) return;
                showRegistrationSummaryCommand = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Public Methods
        public async Task ShowRegistrationSummaryModalAsync()
        {
            // With no market, nothing is shown and no analytics event is sent.
            if (BuyerMarket != null)
            {
                if (IsUserRegistered)
                {
                    //Show Registration Summary Page
                    await PushPopupPageModel<RegistrationSummaryPageModel>(BuyerMarket);
                }
                else
                {
                    await PushPopupPageModel<RegisterNowPageModel>(BuyerMarket);
                }

                // Tracked only after the popup push has completed.
                AnalyticsService.TrackEvent(ScreenContext, "badge button pressed");
            }
        }
        public override void Init(object initData)
        {
            base.Init(initData);

            // Clears busy state so the navigation guard accepts commands on this page.
            IsBusy = false;

            // Arguments of any other type leave the current BuyerMarket unchanged, so a market
            // assigned earlier still satisfies the check below.
            if (initData is IMarketNavigationArgs marketInitData)
            {
                BuyerMarket = marketInitData.BuyerMarket;
            }

            // A page model cannot run without a market; for example, Init(null) on a fresh
            // instance throws here.
            if (BuyerMarket == null)
                throw new Exception("no buyer market set in BaseMarketPageNavigationArgs");
        }

        public void HapticResponse(HapticFeedbackType feedBackType) => hapticsHelper.HapticResponse(feedBackType);

        #region Market Logo Size Helpers
        /// <summary>
        /// Convenience property to return true if the buyer market
        /// requires a business registration.
        /// </summary>
        public bool DoesMarketRequireRegistration
        {
            get
            {
                // A buyer market whose Market is null reports false, even if
                // DoesRequireRegistration would be true.
                if (BuyerMarket == null || BuyerMarket.Market == null)
                {
                    return false;
                }

                return BuyerMarket.DoesRequireRegistration;
            }
        }

        /// <summary>
        /// The height of the market logo opposing view
        /// </summary>
        public double LogoHeight => standardLogoHeight;

        /// <summary>
        /// The width of the market logo opposing view.  If 2 markets this value will be extended
        /// so that the opposing view image does not appear compressed
        /// </summary>
        public double LogoWidth => BuyerMarket == null ?
            standardLogoWidth : BuyerMarket.HasConcurrentMarket ?
                concurrentLogoWidth : standardLogoWidth;
        #endregion
        #endregion
    }
}
