/*
 * Backs a page that shows one brand's showroom in a buyer's market: its location and last visit, a
 * strip of photo thumbnails, the buyer's market-plan entry with up to three planned brands, a row
 * of action buttons, notes and show specials. Setup reads everything from the showroom and
 * market-plan services once Brand and BuyerMarket are known. It then lays out each row by setting
 * column indices, visibility flags and grid column definitions that the view binds to. While the
 * page lives, service events keep the plan, visit and note current; the constructor subscribes to
 * them and OnPagePopped detaches them. Visit updates pass through a one-slot semaphore, and on
 * Android an update that arrives while the page is hidden is held until ViewIsReappearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PriroNia.DataStorage.Events;
using EvsaVia.OblaDor.Realm;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Extensions;
using PriroNia.Helpers;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.Services;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using MvvmHelpers.Commands;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    [SuppressMessage("Style", "CA1506:Avoid excessive class coupling", Justification = "In progress")] // NOSONAR
    public class ShowroomDetailsPageModel : BaseExhibitorPageModel, IMarketPlanActionParent, IMarketModel
    {
        /// <summary>
        /// The instruction and notes texts return this in place of guidance whenever the market
        /// does not require registration.
        /// </summary>
        private const string FeatureNotAvailableMessage = "This feature is not available";

        /// <summary>
        /// ColumnOne places the directions button after the plan-status button in Setup.
        /// MaxColumnCount is the action-row width at which ConfigureActionColumns switches to the
        /// smaller font.
        /// </summary>
        private const int ColumnZero = 0;
        private const int ColumnOne = 1;
        private const int ColumnTwo = 2;
        private const int ColumnThree = 3;
        private const int ColumnFour = 4;
        private const int MaxColumnCount = 4;

        /// <summary>
        /// Action button font sizes. TenPoints is used for a four-column row with an unvisited
        /// plan, and TwelvePoints for every other layout.
        /// </summary>
        private const double TenPoints = 10;
        private const double TwelvePoints = 12;

        /// <summary>
        /// InitializePhotoControlAsync compares PhotoCount against these counts to decide how many
        /// grid columns the photo strip needs.
        /// </summary>
        private const int NoPhotos = 0;
        private const int OnePhoto = 1;
        private const int TwoPhotos = 2;
        private const int ThreePhotos = 3;

        private readonly IShowroomService showroomService;
        private readonly IPhotoAlbumService photoAlbumService;
        private readonly IAuthService authService;
        private readonly IMarketPlanService marketPlanService;
        private readonly IMapViewHelper mapViewHelper;
        private IDisposable showroomVisitsForExhibitorOblaDorSubscription;
        private MarketPlanModel marketPlanModel;
        private bool showroomNotesAvailable;
        private bool isBrandLogoAvailable;
        private AsyncCommand locationTappedCommand;
        private AsyncCommand showroomNotesTappedCommand;
        private AsyncCommand notifyTappedCommand;
        private bool photosReady;
        private string location;
        private string showroomNotes;
        private DateTime? visitDate;
        private bool isShopOnVelvizaMarketButtonVisible;
        private AsyncCommand allShowroomBrandsTappedCommand;
        private AsyncCommand showroomPlanSectionTappedCommand;
        private AsyncCommand shopOnVelvizaMarketTappedCommand;
        private AsyncCommand contactInformationTappedCommand;
        private AsyncCommand directionsTappedCommand;
        private AsyncCommand addPhotoTappedCommand;
        private AsyncCommand showMarketPlannerCommand;
        private AsyncCommand<Photo> photoControlTappedCommand;
        /// <summary>
        /// Holds a visit update deferred by the Android branch of
        /// ShowroomService_MostRecentShowroomVisitUpdated. ViewIsReappearing applies it and then
        /// sets this back to null.
        /// </summary>
        private ShowroomInfo updatedShowroomVisit;
        /// <summary>
        /// Setup creates this at its end, so it is null before then. The plan-action command and
        /// UpdateMarketPlanStatus check for null before using it.
        /// </summary>
        private ShowroomMarketPlanActionHelper marketPlanActionHelper;
        private AsyncCommand marketPlanActionCommand;
        private bool shouldShowPlanStatus;
        private string numberOfPhotosText;
        private AsyncCommand scanAndSnapTappedCommand;
        private ColumnDefinitionCollection actionColumnDefinitions = new ColumnDefinitionCollection();
        private double actionFontSize;
        private ColumnDefinitionCollection photoColumnDefinitions = new ColumnDefinitionCollection();
        private bool hasShowSpecials;
        /// <summary>
        /// The constructor creates this with a count of one, so only one UpdateShowroomVisitAsync
        /// runs at a time. Each run resets PhotoCount and rebuilds the photo columns across several
        /// awaits, and two interleaved runs would mix their counts and column placements.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim;
        private ObservableCollection<ShowSpecialInfo> showSpecials;
        private bool isNewExhibitor;
        private int updateOnPlanStatusColumn;
        private int directionsColumn;
        private int notifyColumn;
        private int allBrandsColumn;
        private bool shouldShowUpdateOnPlanStatus;
        private bool shouldShowDirections;
        private bool shouldShowNotify;
        private bool shouldShowAllBrands;
        private bool shouldShowPlanSection;
        private ColumnDefinitionCollection planColumnDefinitions = new ColumnDefinitionCollection();
        private int addBrandToPlanColumn;
        private int addBrandsInstructionsColumn;
        private int planBrandOneColumn;
        private int planBrandTwoColumn;
        private int planBrandThreeColumn;
        private int planRightCaretColumn;
        private bool shouldShowAddBrandToPlanColumn;
        private bool shouldShowNoRegistrationAddBrandToPlanColumn;
        private bool shouldShowGuestAddBrandToPlanColumn;
        private bool shouldShowAddBrandsInstructionsColumn;
        private bool shouldShowPlanBrandOneColumn;
        private bool shouldShowPlanBrandTwoColumn;
        private bool shouldShowPlanBrandThreeColumn;
        private bool shouldShowPlanRightCaretColumn;
        private string planBrandOneLogo;
        private string planBrandTwoLogo;
        private string planBrandThreeLogo;
        private string planBrandOneName;
        private string planBrandTwoName;
        private string planBrandThreeName;
        private int addPhotoColumn;
        private int photoInstructionsColumn;
        private int photoOneColumn;
        private int photoTwoColumn;
        private int photoThreeColumn;
        private int photoCountColumn;
        private Photo photoOne;
        private Photo photoTwo;
        private Photo photoThree;
        private int photoRightCaretColumn;
        private bool shouldShowAddPhotoColumn;
        private bool shouldShowNoRegistrationAddPhotoColumn;
        private bool shouldShowGuestAddPhotoColumn;
        private bool shouldShowPhotoInstructionsColumn;
        private bool shouldShowPhotoOneColumn;
        private bool shouldShowPhotoTwoColumn;
        private bool shouldShowPhotoThreeColumn;
        private bool shouldShowPhotoCountColumn;
        private bool shouldShowPhotoCaretColumn;
        private Color marketPlanStatusBackgroundColor;
        private string marketPlanActionText;
        private Color marketPlanStatusTextColor;
        private string marketPlanStatusHelperFont;
        private Color marketPlanStatusHelperFontColor;
        private bool didReceiveMarketPlansUpdated;
        /// <summary>
        /// Counts the photos taken in while the photo strip is built from a visit.
        /// InitializePhotoControlAsync sets it back to zero before it starts.
        /// </summary>
        private int photoCount;
        private bool shouldDimPhotoThree;

        /// <summary>
        /// Used as the screen name in analytics events and sign-out, and compared against deep-link
        /// targets in IsDeepLinkLandingPage.
        /// </summary>
        public override string ScreenContext => "showroom details page";

        /// <summary>
        /// The buyer's plan entry for this showroom's exhibitor in the current market, or null when
        /// the exhibitor is not on the plan. Setting it also raises FormattedPlanStatus, because
        /// that text derives from the plan.
        /// </summary>
        public MarketPlanModel MarketPlan
        {
            get => marketPlanModel;
            set
            {
                // Like the other setters in this class, an equal value returns early, so bindings
                // are only notified on a real change.
                if (Equals(marketPlanModel, value))
                {
                    return;
                }

                marketPlanModel = value;
                RaisePropertyChanged(nameof(FormattedPlanStatus));
                RaisePropertyChanged(nameof(MarketPlan));
            }
        }

        public bool IsBrandLogoAvailable
        {
            get => isBrandLogoAvailable;
            set
            {
                if (isBrandLogoAvailable == value)
                {
                    return;
                }
                isBrandLogoAvailable = value;
                RaisePropertyChanged(nameof(IsBrandLogoAvailable));
            }
        }

        public string Title => Brand == null ? "null" : Brand.Name;

        /// <summary>
        /// The FormattedPlanStatus getter sets this flag; the MarketPlan setter never sets it
        /// directly.
        /// </summary>
        public bool ShouldShowPlanStatus
        {
            get => shouldShowPlanStatus;
            set
            {
                if (shouldShowPlanStatus == value)
                {
                    return;
                }

                shouldShowPlanStatus = value;
                RaisePropertyChanged(nameof(ShouldShowPlanStatus));
            }
        }

        public AsyncCommand LocationTappedCommand
        {
            get => locationTappedCommand;
            set
            {
                if (Equals(locationTappedCommand, value))
                {
                    return;
                }

                locationTappedCommand = value;
                RaisePropertyChanged(nameof(LocationTappedCommand));
            }
        }

        public AsyncCommand ShowroomNotesTappedCommand
        {
            get => showroomNotesTappedCommand;
            set
            {
                if (Equals(showroomNotesTappedCommand, value))
                {
                    return;
                }

                showroomNotesTappedCommand = value;
                RaisePropertyChanged(nameof(ShowroomNotesTappedCommand));
            }
        }

        public AsyncCommand NotifyTappedCommand
        {
            get => notifyTappedCommand;
            set
            {
                if (Equals(notifyTappedCommand, value))
                {
                    return;
                }

                notifyTappedCommand = value;
                RaisePropertyChanged(nameof(NotifyTappedCommand));
            }
        }

        /// <summary>
        /// In markets that need no registration the photo section shows at once. Elsewhere it waits
        /// for PhotosReady, which only InitializeEmptyPhotoControl and InitializePhotoControlAsync
        /// set.
        /// </summary>
        public bool ShouldShowShowroomPhotosSection => PhotosReady || !DoesMarketRequireRegistration;

        public bool PhotosReady
        {
            get => photosReady;
            set
            {
                if (photosReady == value)
                {
                    return;
                }
                photosReady = value;
                // ShouldShowShowroomPhotosSection is computed from PhotosReady, so its change is
                // raised here as well.
                RaisePropertyChanged(nameof(ShouldShowShowroomPhotosSection));
                RaisePropertyChanged(nameof(PhotosReady));
            }
        }

        /// <summary>
        /// The checks run in a fixed order. A market without registration gets the not-available
        /// message, and a missing market or blank channel name gives an empty string. After that,
        /// guests are told to log in and unregistered users to register for the channel.
        /// </summary>
        public string PhotoInstructions
        {
            get
            {
                if (!DoesMarketRequireRegistration) return FeatureNotAvailableMessage; 

                if (this.BuyerMarket == null || string.IsNullOrWhiteSpace(this.BuyerMarket.ChannelName)) return ""; 

                if (IsUserSignedInAsGuest) return "login to add photos to this showroom"; 

                if (!IsUserRegistered) return $"Register for {this.BuyerMarket.ChannelName} to add photos to this showroom";

                return "add photos to this showroom"; 
            }
        }

        /// <summary>
        /// Taken from the visit's location, or from the primary showroom's floor map id when no
        /// valid visit exists.
        /// </summary>
        public string Location
        {
            get => location;
            set
            {
                if (string.Equals(location, value, StringComparison.Ordinal))
                {
                    return;
                }

                location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// Reading this getter also sets ShouldShowPlanStatus, so the plan-status flag only updates
        /// when the text is evaluated. With no plan the flag turns off and the text is null.
        /// </summary>
        public string FormattedPlanStatus
        {
            get
            {
                if (MarketPlan == null)
                {
                    ShouldShowPlanStatus = false;
                    return null;
                }

                ShouldShowPlanStatus = true;
                // A visited plan shows its date only when VisitDate is known. The date is
                // formatted as full month name, day and four-digit year, then lowercased, so a
                // month name such as March appears as march. A visited plan with no date falls
                // back to on plan.
                if (MarketPlan.HasBeenVisited)
                {
                    if (VisitDate.HasValue)
                    {
                        return $"visited {VisitDate.Value.ToString("MMMM d, yyyy").ToLower()}";
                    }
                }

                return "on plan";
            }
        }

        /// <summary>
        /// True only for a guest in a market that requires registration. In that case tapping the
        /// notes row leads to login instead of the editor.
        /// </summary>
        public bool ShouldShowShowroomNotesLinkIcon => IsUserSignedInAsGuest && DoesMarketRequireRegistration;

        /// <summary>
        /// Text for the notes row. It is empty until market and brand are loaded; after that it is
        /// the not-available message, a login or registration prompt, the saved note, or a
        /// placeholder when the note is blank. Registration is read from
        /// BuyerMarket.IsUserRegistered here, while PhotoInstructions uses the inherited
        /// IsUserRegistered.
        /// </summary>
        public string FormattedShowroomNotes
        {
            get
            {
                if (BuyerMarket == null || Brand == null)
                {
                    return string.Empty;
                }

                if (!DoesMarketRequireRegistration)
                {
                    return FeatureNotAvailableMessage; 
                }

                if (IsUserSignedInAsGuest) return "login to add notes to this showroom";

                if (!BuyerMarket.IsUserRegistered)
                {
                    return $"register for {BuyerMarket.ChannelName} to enter a note about this showroom";
                }

                return !string.IsNullOrWhiteSpace(ShowroomNotes)
                    ? ShowroomNotes
                    : "enter a note about this showroom";
            }
        }

        public string ShowroomNotes
        {
            get => showroomNotes;
            set
            {
                if (string.Equals(showroomNotes, value, StringComparison.Ordinal))
                {
                    return;
                }

                showroomNotes = value;
                // FormattedShowroomNotes shows this note, so its change is raised alongside.
                RaisePropertyChanged(nameof(FormattedShowroomNotes));
                RaisePropertyChanged(nameof(ShowroomNotes));
            }
        }

        public DateTime? VisitDate
        {
            get => visitDate;
            set
            {
                // Boxed Equals treats two nulls as equal and compares dates by value. A real
                // change re-raises FormattedPlanStatus, which embeds the date.
                if (Equals(VisitDate, value))
                {
                    return;
                }

                visitDate = value;
                RaisePropertyChanged(nameof(FormattedPlanStatus));
                RaisePropertyChanged(nameof(VisitDate));
            }
        }

        public bool IsShopOnVelvizaMarketButtonVisible
        {
            get => isShopOnVelvizaMarketButtonVisible;
            set
            {
                if (isShopOnVelvizaMarketButtonVisible == value)
                {
                    return;
                }

                isShopOnVelvizaMarketButtonVisible = value;
                RaisePropertyChanged(nameof(IsShopOnVelvizaMarketButtonVisible));
            }
        }

        public AsyncCommand AllShowroomBrandsTappedCommand
        {
            get => allShowroomBrandsTappedCommand;
            set
            {
                if (Equals(allShowroomBrandsTappedCommand, value))
                {
                    return;
                }

                allShowroomBrandsTappedCommand = value;
                RaisePropertyChanged(nameof(AllShowroomBrandsTappedCommand));
            }
        }

        public AsyncCommand ShowroomPlanSectionTappedCommand
        {
            get => showroomPlanSectionTappedCommand;
            set
            {
                if (Equals(showroomPlanSectionTappedCommand, value))
                {
                    return;
                }

                showroomPlanSectionTappedCommand = value;
                RaisePropertyChanged(nameof(ShowroomPlanSectionTappedCommand));
            }
        }

        public AsyncCommand ShopOnVelvizaMarketTappedCommand
        {
            get => shopOnVelvizaMarketTappedCommand;
            set
            {
                if (Equals(shopOnVelvizaMarketTappedCommand, value))
                {
                    return;
                }

                shopOnVelvizaMarketTappedCommand = value;
                RaisePropertyChanged(nameof(ShopOnVelvizaMarketTappedCommand));
            }
        }

        public AsyncCommand ContactInformationTappedCommand
        {
            get => contactInformationTappedCommand;
            set
            {
                if (Equals(contactInformationTappedCommand, value))
                {
                    return;
                }

                contactInformationTappedCommand = value;
                RaisePropertyChanged(nameof(ContactInformationTappedCommand));
            }
        }

        public AsyncCommand DirectionsTappedCommand
        {
            get => directionsTappedCommand;
            set
            {
                if (Equals(directionsTappedCommand, value))
                {
                    return;
                }

                directionsTappedCommand = value;
                RaisePropertyChanged(nameof(DirectionsTappedCommand));
            }
        }

        public AsyncCommand AddPhotoTappedCommand
        {
            get => addPhotoTappedCommand;
            set
            {
                if (Equals(addPhotoTappedCommand, value))
                {
                    return;
                }

                addPhotoTappedCommand = value;
                RaisePropertyChanged(nameof(AddPhotoTappedCommand));
            }
        }

        public AsyncCommand ShowMarketPlannerCommand
        {
            get => showMarketPlannerCommand;
            set
            {
                if (Equals(showMarketPlannerCommand, value))
                {
                    return;
                }

                showMarketPlannerCommand = value;
                RaisePropertyChanged(nameof(ShowMarketPlannerCommand));
            }
        }

        public AsyncCommand<Photo> PhotoControlTappedCommand
        {
            get => photoControlTappedCommand;
            set
            {
                if (Equals(PhotoControlTappedCommand, value))
                {
                    return;
                }

                photoControlTappedCommand = value;
                RaisePropertyChanged(nameof(PhotoControlTappedCommand));
            }
        }

        public AsyncCommand MarketPlanActionCommand
        {
            get => marketPlanActionCommand;
            set
            {
                if (Equals(marketPlanActionCommand, value))
                {
                    return;
                }

                marketPlanActionCommand = value;
                RaisePropertyChanged(nameof(MarketPlanActionCommand));
            }
        }

        public string NumberOfPhotosText
        {
            get => numberOfPhotosText;
            set
            {
                if (string.Equals(numberOfPhotosText, value, StringComparison.Ordinal))
                {
                    return;
                }

                numberOfPhotosText = value;
                RaisePropertyChanged(nameof(NumberOfPhotosText));
            }
        }

        public AsyncCommand ScanAndSnapTappedCommand
        {
            get => scanAndSnapTappedCommand;
            set
            {
                if (Equals(scanAndSnapTappedCommand, value))
                {
                    return;
                }

                scanAndSnapTappedCommand = value;
                RaisePropertyChanged(nameof(ScanAndSnapTappedCommand));
            }
        }

        public ColumnDefinitionCollection ActionColumnDefinitions
        {
            get => actionColumnDefinitions;
            set
            {
                if (Equals(actionColumnDefinitions, value))
                {
                    return;
                }

                actionColumnDefinitions = value;
                RaisePropertyChanged(nameof(ActionColumnDefinitions));
            }
        }

        public ColumnDefinitionCollection PhotoColumnDefinitions
        {
            get => photoColumnDefinitions;
            set
            {
                if (Equals(photoColumnDefinitions, value))
                {
                    return;
                }

                photoColumnDefinitions = value;
                RaisePropertyChanged(nameof(PhotoColumnDefinitions));
            }
        }

        public double ActionFontSize
        {
            get => actionFontSize;
            set
            {
                if (actionFontSize == value)
                {
                    return;
                }

                actionFontSize = value;
                RaisePropertyChanged(nameof(ActionFontSize));
            }
        }

        public bool HasShowSpecials
        {
            get => hasShowSpecials;
            set
            {
                if (hasShowSpecials == value)
                {
                    return;
                }
                hasShowSpecials = value;
                RaisePropertyChanged(nameof(HasShowSpecials));
            }
        }

        public bool IsNewExhibitor
        {
            get => isNewExhibitor;
            set
            {
                if (isNewExhibitor == value)
                {
                    return;
                }
                isNewExhibitor = value;
                RaisePropertyChanged(nameof(IsNewExhibitor));
            }
        }
        public ObservableCollection<ShowSpecialInfo> ShowSpecials
        {
            get => showSpecials;
            set
            {
                if (Equals(ShowSpecials, value))
                {
                    return;
                }

                showSpecials = value;
                RaisePropertyChanged(nameof(ShowSpecials));
            }
        }

        /// <summary>
        /// Services that this class does not keep are handed to the base class, and the showroom
        /// and market-plan services are taken from the data service. Each of the five event
        /// subscriptions at the end is removed again in OnPagePopped, so the services stop calling
        /// into this page model once its page is popped.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "In progress")]
        public ShowroomDetailsPageModel(
          IConnectivity connectivityService,
          IExternalLoggingService externalLoggingService,
          IAppStateManager appStateManager,
          IDataService dataService,
          IPhotoAlbumService photoAlbumService,
          IAppServices appServices,
          ICameraService cameraService,
          IAuthService authService,
          IAnalyticsService analyticsService,
          IMapViewHelper mapViewHelper,
          IUserPreferences userPreferences,
          IInAppReviewService reviewService,
          IStorageManager storageManager)
          : base(
              appStateManager,
              connectivityService,
              externalLoggingService,
              appServices,
              analyticsService,
              dataService,
              cameraService,
              photoAlbumService,
              userPreferences,
              reviewService,
              storageManager)
        {
            showroomService = dataService.GetShowroomService(false);
            marketPlanService = dataService.GetMarketPlanService();
            semaphoreSlim = new SemaphoreSlim(1);
            this.photoAlbumService = photoAlbumService;
            this.authService = authService;
            this.mapViewHelper = mapViewHelper;
            // Each tap handler is wrapped in an AsyncCommand, and the view binds to it through the
            // command properties above.
            ShowMarketPlannerCommand = new AsyncCommand(OnShowMarketPlannerAsync);
            LocationTappedCommand = new AsyncCommand(OnLocationTappedCommand);
            AllShowroomBrandsTappedCommand = new AsyncCommand(OnAllShowroomBrandsTapped);
            ShowroomPlanSectionTappedCommand = new AsyncCommand(OnShowroomPlanSectionTappedCommand);
            ShopOnVelvizaMarketTappedCommand = new AsyncCommand(OnShopOnVelvizaMarketTapped);
            ContactInformationTappedCommand = new AsyncCommand(OnContactInformationTapped);
            PhotoControlTappedCommand = new AsyncCommand<Photo>(OnPhotoControlTappedAsync);
            DirectionsTappedCommand = new AsyncCommand(OnDirectionsTapped);
            AddPhotoTappedCommand = new AsyncCommand(OnAddPhotoTappedAsync);
            ScanAndSnapTappedCommand = new AsyncCommand(OnScanAndSnapTappedAsync);
            MarketPlanActionCommand = new AsyncCommand(OnMarketPlanActionCommand);
            ShowroomNotesTappedCommand = new AsyncCommand(OnShowroomNotesTappedAsync);
            NotifyTappedCommand = new AsyncCommand(OnNotifyTappedAsync);

            showroomService.MostRecentShowroomVisitUpdated += ShowroomService_MostRecentShowroomVisitUpdated;
            showroomService.ShowroomNoteUpdated += ShowroomService_ShowroomNoteUpdated;

            marketPlanService.MarketPlanModelAdded += MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated += MarketPlanService_ExistingMarketPlanModelUpdated;
            marketPlanService.MarketPlanModelRemoved += MarketPlanService_MarketPlanModelRemoved;
        }


        /// <summary>
        /// Ignores additions for other exhibitors by comparing the exhibitor core brand id with the
        /// one that shows this Brand. For a match, it reads the stored plan back from the service
        /// by market and exhibitor instead of using the event arguments.
        /// </summary>
        private void MarketPlanService_MarketPlanModelAdded(object sender, MarketPlanModelAddedEventArgs args)
        {
            if (Brand == null || Brand.ShownBy == null || args.ExhibitorCoreBrandId != Brand.ShownBy.ExhibitorCoreBrandId)
            {
                return;
            }

            UpdateMarketPlanStatus(marketPlanService.GetMarketPlan(args.MarketId, args.ExhibitorCoreBrandId));
        }

        /// <summary>
        /// After the same exhibitor filter, the updated model from the event arguments is applied
        /// directly.
        /// </summary>
        private void MarketPlanService_ExistingMarketPlanModelUpdated(object sender, DataUpdatedEventArgs<MarketPlanModel> args)
        {
            if (Brand == null || Brand.ShownBy == null || args.DataUpdated.ExhibitorCoreBrandId != Brand.ShownBy.ExhibitorCoreBrandId)
            {
                return;
            }

            UpdateMarketPlanStatus(args.DataUpdated);
        }

        /// <summary>
        /// Matched on the id of the plan currently shown. A removal of another plan, or any removal
        /// while no plan is shown, is ignored; a match clears the plan.
        /// </summary>
        private void MarketPlanService_MarketPlanModelRemoved(object sender, MarketPlanModelRemovedEventArgs args)
        {
            if (MarketPlan == null || MarketPlan.MarketPlanId != args.MarketPlanId)
            {
                return;
            }

            UpdateMarketPlanStatus(null);
        }

        /// <summary>
        /// Shared path for the three plan events. MarketPlan is assigned first because
        /// ConfigurePlanColumns and the helper both read the new value. The method then redraws the
        /// planned-brand row and, once Setup has created the helper, updates the action text and
        /// colors.
        /// </summary>
        private void UpdateMarketPlanStatus(MarketPlanModel marketPlanModel)
        {
            MarketPlan = marketPlanModel;
            ConfigurePlanColumns(MarketPlan);

            if (marketPlanActionHelper != null)
            {
                marketPlanActionHelper.UpdatePlanActionProperties(MarketPlan);
            }
        }

        /// <summary>
        /// Callback from the plan-action helper. It copies the helper's computed action text,
        /// helper font and colors into the bindable properties the view shows.
        /// </summary>
        public void SetPlanActionProperties(
          string marketPlanStatusText,
          string marketPlanActionText,
          string marketPlanStatusHelperFont,
          Color marketPlanStatusHelperFontColor,
          Color marketPlanStatusBackgroundColor,
          Color marketPlanStatusTextColor)
        {
            MarketPlanActionText = marketPlanActionText;
            MarketPlanStatusHelperFont = marketPlanStatusHelperFont;
            MarketPlanStatusHelperFontColor = marketPlanStatusHelperFontColor;
            MarketPlanStatusBackgroundColor = marketPlanStatusBackgroundColor;
            MarketPlanStatusTextColor = marketPlanStatusTextColor;
        }

        /// <summary>
        /// Undoes what this page model set up. It clears the navigation entry that Setup
        /// registered, disposes any held subscription, and removes each handler the constructor
        /// attached.
        /// </summary>
        protected override void OnPagePopped(object sender, EventArgs e)
        {
            base.OnPagePopped(sender, e);
            
            AppStateManager.CurrentShowroomDetailsNavigation = null;

            showroomVisitsForExhibitorOblaDorSubscription?.Dispose();
            showroomVisitsForExhibitorOblaDorSubscription = null;

            showroomService.MostRecentShowroomVisitUpdated -= ShowroomService_MostRecentShowroomVisitUpdated;
            showroomService.ShowroomNoteUpdated -= ShowroomService_ShowroomNoteUpdated;

            marketPlanService.MarketPlanModelAdded -= MarketPlanService_MarketPlanModelAdded;
            marketPlanService.ExistingMarketPlanModelUpdated -= MarketPlanService_ExistingMarketPlanModelUpdated;
            marketPlanService.MarketPlanModelRemoved -= MarketPlanService_MarketPlanModelRemoved;
        }

        /// <summary>
        /// Tapping before Setup has built the helper does nothing.
        /// </summary>
        private async Task OnMarketPlanActionCommand()
        {
            if (marketPlanActionHelper != null)
            {
                await marketPlanActionHelper.OnShowroomMarketPlanAction();
            }
        }

        /// <summary>
        /// A guest in a registration market goes through the login flow. Otherwise the note editor
        /// opens only with a loaded brand, a loaded market and a registered user; every other case
        /// returns without feedback.
        /// </summary>
        public async Task OnShowroomNotesTappedAsync()
        {
            if (IsUserSignedInAsGuest && DoesMarketRequireRegistration)
            {
                await OnLogInLinkTappedAsync();
                return;
            }

            if (Brand == null) return; 
            if (BuyerMarket == null) return; 
            if (!BuyerMarket.IsUserRegistered) return;

            await CoreMethods.PushPageModel<ShowroomNoteEditorPageModel>(
                new BaseMarketPageNavigationArgs {Brand= Brand, BuyerMarket= BuyerMarket}
                , false
                , true);
        }

        /// <summary>
        /// Opens the camera flow for the current market and brand with an analytics event tagged
        /// with this screen. Nothing happens while BuyerMarket is null.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles")]
        public async Task OnScanAndSnapTappedAsync()
        {
            if (BuyerMarket != null)
            {
                var analyticsEvent = new AnalyticsEvent
                {
                    ScreenName = ScreenContext,
                    EventName = "snap & scan button pressed"
                };

                await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(
                    BuyerMarket,
                    analyticsEvent,
                    Brand);
            }
        }

        /// <summary>
        /// Uses the same guest redirect as the notes row, then requires registration. Unlike the
        /// scan-and-snap button, it passes no analytics event to the camera helper.
        /// </summary>
        private async Task OnAddPhotoTappedAsync()
        {
            if (IsUserSignedInAsGuest && DoesMarketRequireRegistration)
            {
                await OnLogInLinkTappedAsync();
                return;
            }

            if (!IsUserRegistered)
            {
                return;
            }

            if (BuyerMarket != null)
            {
                await scanAndSnapNavigationHelper.TryNavigateToCameraAsync(
                    BuyerMarket,
                    null,
                    Brand);
            }
        }

        /// <summary>
        /// Clears IsBusy each time the page appears, which ends the busy state that
        /// OnPhotoControlTappedAsync sets before it opens the gallery.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            IsBusy = false;
        }


        private async Task OnPhotoControlTappedAsync(Photo photo)
        {
            IsBusy = true;
            // Yielding lets the busy state reach the view before the gallery push starts.
            await Task.Yield();

            await CoreMethods.PushPageModel<ShowroomGalleryPageModel>(
                new BaseMarketPageNavigationArgs { BuyerMarket = BuyerMarket, Brand = Brand }
                , false
                , true);

            // The tap is recorded only after the gallery push has completed.
            AnalyticsService.TrackEvent(
                ScreenContext
                , "showroom details photo control tapped to open gallery");
        }

        private async Task OnContactInformationTapped()
        {
            AnalyticsService.TrackEvent(
                ScreenContext,
                "showroom details contact information tapped");

            // The Brand itself is passed as the popup's init data.
            await CoreMethods.PushPopupPageModel<ContactInfoPopupPageModel>(Brand);
        }

        private async Task OnNotifyTappedAsync()
        {
            AnalyticsService.TrackEvent(
                ScreenContext,
                "showroom details notify tapped");

            await SendSmsForShowroomNotifyAsync();
        }

        /// <summary>
        /// Without a Velviza link, the buyer gets an alert in place of the browser. Brand must not
        /// be null here.
        /// </summary>
        private async Task OnShopOnVelvizaMarketTapped()
        {
            if (!string.IsNullOrEmpty(Brand.VelvizaUri))
            {
                AnalyticsService.TrackEvent(
                    ScreenContext,
                    "showroom details shop on velviza tapped");

                // External mode hands the link to the system browser instead of an in-app view.
                await Browser.OpenAsync(Brand.VelvizaUri, BrowserLaunchMode.External);
            }
            else
            {
                await CoreMethods.DisplayAlert("error", "no URI available", "OK");
            }
        }

        private async Task OnAllShowroomBrandsTapped()
        {
            var args = new BaseMarketPageNavigationArgs
            {
                BuyerMarket = BuyerMarket,
                Brand = Brand,
            };

            // Pushes the brand list for this showroom with the same market and brand, then records
            // the tap.
            await CoreMethods.PushPageModel<ShowroomBrandsPageModel>(args, false, true);

            AnalyticsService.TrackEvent(
                ScreenContext,
                "showroom details show all brands tapped");
        }

        /// <summary>
        /// Goes to the same brands page and records the same analytics event name as the all-brands
        /// button. The difference is that guests in a registration market are first sent to log in.
        /// </summary>
        private async Task OnShowroomPlanSectionTappedCommand()
        {
            if (IsUserSignedInAsGuest && DoesMarketRequireRegistration)
            {
                await OnLogInLinkTappedAsync();
                return; 
            }

            var args = new BaseMarketPageNavigationArgs
            {
                BuyerMarket = BuyerMarket,
                Brand = Brand,
            };

            await CoreMethods.PushPageModel<ShowroomBrandsPageModel>(args, false, true);

            AnalyticsService.TrackEvent(
                ScreenContext,
                "showroom details show all brands tapped");
        }

        /// <summary>
        /// Login is reached by ending the guest session. The stack is popped to the root before
        /// sign-out runs, so this page is gone from the screen first, and the tap is tracked last.
        /// </summary>
        private async Task OnLogInLinkTappedAsync()
        {
            await CoreMethods.PopToRoot(false);
            await authService.SignOutAsync(ScreenContext);

            AnalyticsService.TrackEvent(
                ScreenContext,
                "showroom details login link tapped");
        }

        /// <summary>
        /// Setup is called without navigation args, so it keeps whatever Brand is already set.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);

            Setup();
        }

        /// <summary>
        /// Shows the showroom-details tutorial once the page is visible.
        /// </summary>
        protected override async void ViewHasAppeared(object sender, EventArgs e)
        {
            base.ViewHasAppeared(sender, e);

            await ShowTutorial(TutorialType.ShowroomDetails);
        }

        /// <summary>
        /// Builds the page state in order: brand data, notes and plan; then the visit and photos;
        /// then visibility and columns for the plan, photo and action rows; then the plan-action
        /// helper and show specials. Brand, Brand.ShownBy and BuyerMarket must be non-null when it
        /// runs, because they are dereferenced without checks. A Brand in args replaces the current
        /// one, while null args or a null Brand keep it.
        /// </summary>
        public async Task Setup(BaseMarketPageNavigationArgs args = null)
        {
            if (args?.Brand != null)
            {
                Brand = args.Brand;
            }

            // Registers this page model as the current showroom-details navigation. OnPagePopped
            // sets it back to null.
            AppStateManager.CurrentShowroomDetailsNavigation = new List<BasePageModel> { this };

            ShowroomNotes = showroomService.GetShowroomNote(Brand);

            IsBrandLogoAvailable = !string.IsNullOrWhiteSpace(Brand.Logo);
            IsShopOnVelvizaMarketButtonVisible = Brand.IsVelvizaMarket;

            // This list's count decides the plan section and the all-brands button further down.
            // Any brand is enough for most users, but unregistered buyers in a registration market
            // need more than one to get the all-brands button.
            var allBrandsInShowroom = showroomService.GetAllBrandsShownBy(Brand.ShownBy);

            MarketPlan = marketPlanService.GetMarketPlan(BuyerMarket.MarketId, Brand.ShownBy.ExhibitorCoreBrandId);

            var showroomVisit = showroomService.GetMostRecentShowroomVisit(Brand);

            // With a usable recent visit, location, date and thumbnails come from that visit.
            // UpdateShowroomVisitAsync also checks that the visit belongs to this exhibitor before
            // applying it.
            if (showroomVisit.IsValidShowroom)
            {
                await UpdateShowroomVisitAsync(showroomVisit);

                Location = showroomVisit.Location;

                VisitDate = showroomVisit.VisitedDate;

                AnalyticsService.TrackScreenShowroomInfo(
                    ScreenContext,
                    BuyerMarket.Market,
                    Brand,
                    showroomVisit);
            }
            else
            {
                // Without a valid visit, the location falls back to the floor map id of the
                // brand's primary showroom, and the photo strip shows only the add button and
                // instructions. If there is no primary showroom either, nothing here sets Location
                // or PhotosReady.
                var brandShowroom = showroomService.GetPrimaryBrandShowroom(Brand);

                if (brandShowroom != null)
                {
                    var showroomInfoWithoutPhotos =
                        new ShowroomInfo(
                            photoAlbumService,
                            Brand,
                            null,
                            brandShowroom);

                    AnalyticsService.TrackScreenShowroomInfo(
                        ScreenContext,
                        BuyerMarket.Market,
                        Brand,
                        showroomInfoWithoutPhotos);

                    Location = brandShowroom.FloorMapId;

                    InitializeEmptyPhotoControl();
                }
            }

            // The action buttons, plan section and the guest and no-registration photo variants
            // start hidden here. The branches below switch on the ones each case needs.
            ShouldShowUpdateOnPlanStatus = false;
            ShouldShowDirections = false;
            ShouldShowNotify = false;
            ShouldShowAllBrands = false;
            ShouldShowPlanSection = false;
            ShouldShowGuestAddPhotoColumn = false;
            ShouldShowNoRegistrationAddPhotoColumn = false;

            // Registered users, guests and anyone in a market without registration see the plan
            // section when the showroom has brands.
            if (IsUserRegistered || !DoesMarketRequireRegistration || IsUserSignedInAsGuest)
            {
                if (allBrandsInShowroom.Count > 0)
                {
                    ShouldShowPlanSection = true;
                }
            }

            // Guests and markets without registration get a two-column photo strip with the add
            // button and instructions. The plain add column is set up and then hidden again in
            // favour of the guest or no-registration variant at the same column. This runs after
            // the visit branch above, so for these users it replaces any photo columns that branch
            // built.
            if (!DoesMarketRequireRegistration || IsUserSignedInAsGuest)
            {
                // Add Photo section
                ShouldShowAddPhotoColumn = true;
                ShouldShowPhotoInstructionsColumn = true;

                AddPhotoColumn = 0;
                PhotoInstructionsColumn = 1;
                CreatePhotoColumns(2);

                ShouldShowAddPhotoColumn = false;

                if (!DoesMarketRequireRegistration)
                {
                    ShouldShowNoRegistrationAddPhotoColumn = true;
                }
                else if (IsUserSignedInAsGuest)
                {
                    ShouldShowGuestAddPhotoColumn = true;
                }
            }

            // Builds the action row left to right, with column holding the next free index.
            // Example: a registered user in a registration market, an exhibitor with an SMS number
            // and a showroom with brands gives plan status at 0, directions at 1, notify at 2 and
            // all brands at 3, so ConfigureActionColumns gets 4. A guest with no SMS number gets
            // directions at 0 and all brands at 1, for 2 columns.
            int column;
            if (IsUserRegistered || !DoesMarketRequireRegistration || IsUserSignedInAsGuest)
            {
                column = 0;

                // Only a registered user in a registration market gets the update-on-plan-status
                // button, which moves directions to column 1.
                if (DoesMarketRequireRegistration && !IsUserSignedInAsGuest)
                {
                    ShouldShowUpdateOnPlanStatus = true;
                    UpdateOnPlanStatusColumn = 0;
                    DirectionsColumn = ColumnOne;
                    column = 2;
                }
                else
                {
                    // dont have to update on plan status
                    DirectionsColumn = 0;
                    column = 1;
                }

                ShouldShowDirections = true;

                if (allBrandsInShowroom.Count > 0)
                {
                    ShouldShowAllBrands = true;
                    // The plan row is only configured here when the showroom has brands. Plan
                    // events can still redraw it later through UpdateMarketPlanStatus.
                    ConfigurePlanColumns(MarketPlan);
                }

                // Brand.ShownBy.ContactInfo must be non-null here. A number with no digits still
                // shows the button, but SendSmsForShowroomNotifyAsync strips it to empty and
                // returns without composing.
                ShouldShowNotify = !string.IsNullOrEmpty(Brand.ShownBy.ContactInfo.SmsNumber);

                if (ShouldShowNotify)
                {
                    NotifyColumn = column;
                    column++;
                }

                if (allBrandsInShowroom.Count > 0)
                {
                    // All brands takes the next free column, so the grid is one column wider than
                    // the count reached so far.
                    ConfigureActionColumns(column + 1, MarketPlan);
                    AllBrandsColumn = column;
                }
                else
                {
                    ConfigureActionColumns(column, MarketPlan);
                }
            }
            else
            {
                // Unregistered buyers in a registration market get directions at column 0, and all
                // brands at column 1 only when the showroom shows more than one brand.
                DirectionsColumn = 0;
                ShouldShowDirections = true;

                if (allBrandsInShowroom.Count > 1)
                {
                    ConfigureActionColumns(2, MarketPlan);
                    AllBrandsColumn = 1;
                    ShouldShowAllBrands = true;
                }
                else
                {
                    ConfigureActionColumns(1, MarketPlan);
                }
            }

            // Market Plan Action helper 
            marketPlanActionHelper = new ShowroomMarketPlanActionHelper(this, MarketPlan, Brand, photoAlbumService);
            // The helper gets the plan state right away, so the action text and colors are filled
            // before any plan event arrives.
            marketPlanActionHelper.UpdatePlanActionProperties(MarketPlan);

            // When ShownBy is null the lifted comparison is false, so the page shows no specials
            // and is not marked new. ShowSpecials is assigned only when at least one special
            // exists; otherwise it keeps its earlier value, which is null on the first run.
            HasShowSpecials = Brand.ShownBy?.ShowSpecials.Count > 0;
            IsNewExhibitor = Brand.ShownBy?.NewToMarket ?? false;

            if (HasShowSpecials)
            {
                if (Brand.ShownBy?.ShowSpecials != null)
                {
                    ShowSpecials = new ObservableCollection<ShowSpecialInfo>(Brand.ShownBy?.ShowSpecials);
                }
            }
        }

        /// <summary>
        /// Column indices for the action-row buttons. Setup assigns them according to registration,
        /// guest state, SMS number and brand count.
        /// </summary>
        public int UpdateOnPlanStatusColumn
        {
            get => updateOnPlanStatusColumn;
            set
            {
                if (updateOnPlanStatusColumn == value)
                {
                    return;
                }
                updateOnPlanStatusColumn = value;
                RaisePropertyChanged(nameof(UpdateOnPlanStatusColumn));
            }
        }

        public int DirectionsColumn
        {
            get => directionsColumn;
            set
            {
                if (directionsColumn == value)
                {
                    return;
                }
                directionsColumn = value;
                RaisePropertyChanged(nameof(DirectionsColumn));
            }
        }

        public int NotifyColumn
        {
            get => notifyColumn;
            set
            {
                if (notifyColumn == value)
                {
                    return;
                }
                notifyColumn = value;
                RaisePropertyChanged(nameof(NotifyColumn));
            }
        }

        public int AllBrandsColumn
        {
            get => allBrandsColumn;
            set
            {
                if (allBrandsColumn == value)
                {
                    return;
                }
                allBrandsColumn = value;
                RaisePropertyChanged(nameof(AllBrandsColumn));
            }
        }

        public bool ShouldShowUpdateOnPlanStatus
        {
            get => shouldShowUpdateOnPlanStatus;
            set
            {
                if (shouldShowUpdateOnPlanStatus == value)
                {
                    return;
                }
                shouldShowUpdateOnPlanStatus = value;
                RaisePropertyChanged(nameof(ShouldShowUpdateOnPlanStatus));
            }
        }

        public bool ShouldShowDirections
        {
            get => shouldShowDirections;
            set
            {
                if (shouldShowDirections == value)
                {
                    return;
                }
                shouldShowDirections = value;
                RaisePropertyChanged(nameof(ShouldShowDirections));
            }
        }

        public bool ShouldShowNotify
        {
            get => shouldShowNotify;
            set
            {
                if (shouldShowNotify == value)
                {
                    return;
                }
                shouldShowNotify = value;
                RaisePropertyChanged(nameof(ShouldShowNotify));
            }
        }

        public bool ShouldShowAllBrands
        {
            get => shouldShowAllBrands;
            set
            {
                if (shouldShowAllBrands == value)
                {
                    return;
                }
                shouldShowAllBrands = value;
                RaisePropertyChanged(nameof(ShouldShowAllBrands));
            }
        }

        public bool ShouldShowPlanSection
        {
            get => shouldShowPlanSection;
            set
            {
                if (shouldShowPlanSection == value)
                {
                    return;
                }
                shouldShowPlanSection = value;
                RaisePropertyChanged(nameof(ShouldShowPlanSection));
            }
        }

        /// <summary>
        /// CreatePlanColumns clears and refills this same collection in place, so those changes do
        /// not go through this setter's notification.
        /// </summary>
        public ColumnDefinitionCollection PlanColumnDefinitions
        {
            get => planColumnDefinitions;
            set
            {
                if (Equals(planColumnDefinitions, value))
                {
                    return;
                }
                planColumnDefinitions = value;
                RaisePropertyChanged(nameof(PlanColumnDefinitions));
            }
        }

        public int AddBrandToPlanColumn
        {
            get => addBrandToPlanColumn;
            set
            {
                if (addBrandToPlanColumn == value)
                {
                    return;
                }
                addBrandToPlanColumn = value;
                RaisePropertyChanged(nameof(AddBrandToPlanColumn));
            }
        }

        public int AddBrandsInstructionsColumn
        {
            get => addBrandsInstructionsColumn;
            set
            {
                if (addBrandsInstructionsColumn == value)
                {
                    return;
                }
                addBrandsInstructionsColumn = value;
                RaisePropertyChanged(nameof(AddBrandsInstructionsColumn));
            }
        }

        public int PlanBrandOneColumn
        {
            get => planBrandOneColumn;
            set
            {
                if (planBrandOneColumn == value)
                {
                    return;
                }
                planBrandOneColumn = value;
                RaisePropertyChanged(nameof(PlanBrandOneColumn));
            }
        }

        public int PlanBrandTwoColumn
        {
            get => planBrandTwoColumn;
            set
            {
                if (planBrandTwoColumn == value)
                {
                    return;
                }
                planBrandTwoColumn = value;
                RaisePropertyChanged(nameof(PlanBrandTwoColumn));
            }
        }

        public int PlanBrandThreeColumn
        {
            get => planBrandThreeColumn;
            set
            {
                if (planBrandThreeColumn == value)
                {
                    return;
                }
                planBrandThreeColumn = value;
                RaisePropertyChanged(nameof(PlanBrandThreeColumn));
            }
        }

        public int PlanRightCaretColumn
        {
            get => planRightCaretColumn;
            set
            {
                if (planRightCaretColumn == value)
                {
                    return;
                }
                planRightCaretColumn = value;
                RaisePropertyChanged(nameof(PlanRightCaretColumn));
            }
        }

        public bool ShouldShowAddBrandToPlanColumn
        {
            get => shouldShowAddBrandToPlanColumn;
            set
            {
                if (shouldShowAddBrandToPlanColumn == value)
                {
                    return;
                }
                shouldShowAddBrandToPlanColumn = value;
                RaisePropertyChanged(nameof(ShouldShowAddBrandToPlanColumn));
            }
        }

        public bool ShouldShowNoRegistrationAddBrandToPlanColumn
        {
            get => shouldShowNoRegistrationAddBrandToPlanColumn;
            set
            {
                if (shouldShowNoRegistrationAddBrandToPlanColumn == value)
                {
                    return;
                }
                shouldShowNoRegistrationAddBrandToPlanColumn = value;
                RaisePropertyChanged(nameof(ShouldShowNoRegistrationAddBrandToPlanColumn));
            }
        }

        public bool ShouldShowGuestAddBrandToPlanColumn
        {
            get => shouldShowGuestAddBrandToPlanColumn;
            set
            {
                if (shouldShowGuestAddBrandToPlanColumn == value)
                {
                    return;
                }
                shouldShowGuestAddBrandToPlanColumn = value;
                RaisePropertyChanged(nameof(ShouldShowGuestAddBrandToPlanColumn));
            }
        }

        public bool ShouldShowAddBrandsInstructionsColumn
        {
            get => shouldShowAddBrandsInstructionsColumn;
            set
            {
                if (shouldShowAddBrandsInstructionsColumn == value)
                {
                    return;
                }
                shouldShowAddBrandsInstructionsColumn = value;
                RaisePropertyChanged(nameof(ShouldShowAddBrandsInstructionsColumn));
            }
        }

        public bool ShouldShowPlanBrandOneColumn
        {
            get => shouldShowPlanBrandOneColumn;
            set
            {
                if (shouldShowPlanBrandOneColumn == value)
                {
                    return;
                }
                shouldShowPlanBrandOneColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPlanBrandOneColumn));
            }
        }

        public bool ShouldShowPlanBrandTwoColumn
        {
            get => shouldShowPlanBrandTwoColumn;
            set
            {
                if (shouldShowPlanBrandTwoColumn == value)
                {
                    return;
                }
                shouldShowPlanBrandTwoColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPlanBrandTwoColumn));
            }
        }

        public bool ShouldShowPlanBrandThreeColumn
        {
            get => shouldShowPlanBrandThreeColumn;
            set
            {
                if (shouldShowPlanBrandThreeColumn == value)
                {
                    return;
                }
                shouldShowPlanBrandThreeColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPlanBrandThreeColumn));
            }
        }

        public bool ShouldShowPlanRightCaretColumn
        {
            get => shouldShowPlanRightCaretColumn;
            set
            {
                if (shouldShowPlanRightCaretColumn == value)
                {
                    return;
                }
                shouldShowPlanRightCaretColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPlanRightCaretColumn));
            }
        }

        /// <summary>
        /// Logo and name of the first three planned brands, filled by ConfigurePlanColumns. They
        /// keep their old values when a plan shrinks, and the visibility flags decide whether they
        /// show.
        /// </summary>
        public string PlanBrandLogoOne
        {
            get => planBrandOneLogo;
            set
            {
                if (string.Equals(planBrandOneLogo, value, StringComparison.Ordinal))
                {
                    return;
                }

                planBrandOneLogo = value;
                RaisePropertyChanged(nameof(PlanBrandLogoOne));
            }
        }

        public string PlanBrandLogoTwo
        {
            get => planBrandTwoLogo;
            set
            {
                if (string.Equals(planBrandTwoLogo, value, StringComparison.Ordinal))
                {
                    return;
                }

                planBrandTwoLogo = value;
                RaisePropertyChanged(nameof(PlanBrandLogoTwo));
            }
        }

        public string PlanBrandLogoThree
        {
            get => planBrandThreeLogo;
            set
            {
                if (string.Equals(planBrandThreeLogo, value, StringComparison.Ordinal))
                {
                    return;
                }

                planBrandThreeLogo = value;
                RaisePropertyChanged(nameof(PlanBrandLogoThree));
            }
        }

        public string PlanBrandNameOne
        {
            get => planBrandOneName;
            set
            {
                if (string.Equals(planBrandOneName, value, StringComparison.Ordinal))
                {
                    return;
                }

                planBrandOneName = value;
                RaisePropertyChanged(nameof(PlanBrandNameOne));
            }
        }

        public string PlanBrandNameTwo
        {
            get => planBrandTwoName;
            set
            {
                if (string.Equals(planBrandTwoName, value, StringComparison.Ordinal))
                {
                    return;
                }

                planBrandTwoName = value;
                RaisePropertyChanged(nameof(PlanBrandNameTwo));
            }
        }

        public string PlanBrandNameThree
        {
            get => planBrandThreeName;
            set
            {
                if (string.Equals(planBrandThreeName, value, StringComparison.Ordinal))
                {
                    return;
                }

                planBrandThreeName = value;
                RaisePropertyChanged(nameof(PlanBrandNameThree));
            }
        }

        public int AddPhotoColumn
        {
            get => addPhotoColumn;
            set
            {
                if (addPhotoColumn == value)
                {
                    return;
                }
                addPhotoColumn = value;
                RaisePropertyChanged(nameof(AddPhotoColumn));
            }
        }

        public int PhotoInstructionsColumn
        {
            get => photoInstructionsColumn;
            set
            {
                if (photoInstructionsColumn == value)
                {
                    return;
                }
                photoInstructionsColumn = value;
                RaisePropertyChanged(nameof(PhotoInstructionsColumn));
            }
        }

        public int PhotoOneColumn
        {
            get => photoOneColumn;
            set
            {
                if (photoOneColumn == value)
                {
                    return;
                }
                photoOneColumn = value;
                RaisePropertyChanged(nameof(PhotoOneColumn));
            }
        }

        public int PhotoTwoColumn
        {
            get => photoTwoColumn;
            set
            {
                if (photoTwoColumn == value)
                {
                    return;
                }
                photoTwoColumn = value;
                RaisePropertyChanged(nameof(PhotoTwoColumn));
            }
        }

        public int PhotoThreeColumn
        {
            get => photoThreeColumn;
            set
            {
                if (photoThreeColumn == value)
                {
                    return;
                }
                photoThreeColumn = value;
                RaisePropertyChanged(nameof(PhotoThreeColumn));
            }
        }

        public int PhotoCountColumn
        {
            get => photoCountColumn;
            set
            {
                if (photoCountColumn == value)
                {
                    return;
                }
                photoCountColumn = value;
                RaisePropertyChanged(nameof(PhotoCountColumn));
            }
        }

        /// <summary>
        /// Thumbnails of the first three loaded photos. InitializePhotoControlAsync hides them but
        /// does not clear them, so the visibility flags decide what shows.
        /// </summary>
        public Photo PhotoOne
        {
            get => photoOne;
            set
            {
                if (Equals(photoOne, value))
                {
                    return;
                }

                photoOne = value;
                RaisePropertyChanged(nameof(PhotoOne));
            }
        }

        public Photo PhotoTwo
        {
            get => photoTwo;
            set
            {
                if (Equals(photoTwo, value))
                {
                    return;
                }

                photoTwo = value;
                RaisePropertyChanged(nameof(PhotoTwo));
            }
        }

        public Photo PhotoThree
        {
            get => photoThree;
            set
            {
                if (Equals(photoThree, value))
                {
                    return;
                }

                photoThree = value;
                RaisePropertyChanged(nameof(PhotoThree));
            }
        }

        public int PhotoRightCaretColumn
        {
            get => photoRightCaretColumn;
            set
            {
                if (photoRightCaretColumn == value)
                {
                    return;
                }
                photoRightCaretColumn = value;
                RaisePropertyChanged(nameof(PhotoRightCaretColumn));
            }
        }

        public bool ShouldShowAddPhotoColumn
        {
            get => shouldShowAddPhotoColumn;
            set
            {
                if (shouldShowAddPhotoColumn == value)
                {
                    return;
                }
                shouldShowAddPhotoColumn = value;
                RaisePropertyChanged(nameof(ShouldShowAddPhotoColumn));
            }
        }

        public bool ShouldShowNoRegistrationAddPhotoColumn
        {
            get => shouldShowNoRegistrationAddPhotoColumn;
            set
            {
                if (shouldShowNoRegistrationAddPhotoColumn == value)
                {
                    return;
                }
                shouldShowNoRegistrationAddPhotoColumn = value;
                RaisePropertyChanged(nameof(ShouldShowNoRegistrationAddPhotoColumn));
            }
        }

        public bool ShouldShowGuestAddPhotoColumn
        {
            get => shouldShowGuestAddPhotoColumn;
            set
            {
                if (shouldShowGuestAddPhotoColumn == value)
                {
                    return;
                }
                shouldShowGuestAddPhotoColumn = value;
                RaisePropertyChanged(nameof(ShouldShowGuestAddPhotoColumn));
            }
        }

        public bool ShouldShowPhotoInstructionsColumn
        {
            get => shouldShowPhotoInstructionsColumn;
            set
            {
                if (shouldShowPhotoInstructionsColumn == value)
                {
                    return;
                }
                shouldShowPhotoInstructionsColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPhotoInstructionsColumn));
            }
        }

        public bool ShouldShowPhotoOneColumn
        {
            get => shouldShowPhotoOneColumn;
            set
            {
                if (shouldShowPhotoOneColumn == value)
                {
                    return;
                }
                shouldShowPhotoOneColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPhotoOneColumn));
            }
        }

        public bool ShouldShowPhotoTwoColumn
        {
            get => shouldShowPhotoTwoColumn;
            set
            {
                if (shouldShowPhotoTwoColumn == value)
                {
                    return;
                }
                shouldShowPhotoTwoColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPhotoTwoColumn));
            }
        }

        public bool ShouldShowPhotoThreeColumn
        {
            get => shouldShowPhotoThreeColumn;
            set
            {
                if (shouldShowPhotoThreeColumn == value)
                {
                    return;
                }
                shouldShowPhotoThreeColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPhotoThreeColumn));
            }
        }

        public bool ShouldShowPhotoCountColumn
        {
            get => shouldShowPhotoCountColumn;
            set
            {
                if (shouldShowPhotoCountColumn == value)
                {
                    return;
                }
                shouldShowPhotoCountColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPhotoCountColumn));
            }
        }

        public bool ShouldShowPhotoCaretColumn
        {
            get => shouldShowPhotoCaretColumn;
            set
            {
                if (shouldShowPhotoCaretColumn == value)
                {
                    return;
                }
                shouldShowPhotoCaretColumn = value;
                RaisePropertyChanged(nameof(ShouldShowPhotoCaretColumn));
            }
        }

        public Color MarketPlanStatusBackgroundColor
        {
            get => marketPlanStatusBackgroundColor;
            set
            {
                if (marketPlanStatusBackgroundColor == value)
                {
                    return;
                }

                marketPlanStatusBackgroundColor = value;
                RaisePropertyChanged(nameof(MarketPlanStatusBackgroundColor));
            }
        }

        public string MarketPlanActionText
        {
            get => marketPlanActionText;
            set
            {
                if (string.Equals(marketPlanActionText, value, StringComparison.Ordinal))
                {
                    return;
                }
                marketPlanActionText = value;
                RaisePropertyChanged(nameof(MarketPlanActionText));
            }
        }

        public Color MarketPlanStatusTextColor
        {
            get => marketPlanStatusTextColor;
            set
            {
                if (marketPlanStatusTextColor == value)
                {
                    return;
                }
                marketPlanStatusTextColor = value;
                RaisePropertyChanged(nameof(MarketPlanStatusTextColor));
            }
        }

        public string MarketPlanStatusHelperFont
        {
            get => marketPlanStatusHelperFont;
            set
            {
                if (string.Equals(marketPlanStatusHelperFont, value, StringComparison.Ordinal))
                {
                    return;
                }
                marketPlanStatusHelperFont = value;
                RaisePropertyChanged(nameof(MarketPlanStatusHelperFont));
            }
        }

        public Color MarketPlanStatusHelperFontColor
        {
            get => marketPlanStatusHelperFontColor;
            set
            {
                if (marketPlanStatusHelperFontColor == value)
                {
                    return;
                }
                marketPlanStatusHelperFontColor = value;
                RaisePropertyChanged(nameof(MarketPlanStatusHelperFontColor));
            }
        }

        /// <summary>
        /// Clears the action collection and refills it with columnCount columns of default width,
        /// which for a ColumnDefinition is one star each. It then picks the font: 10 only when the
        /// row is exactly MaxColumnCount wide and a plan exists that has not been visited, and 12
        /// otherwise. The font is only re-chosen when this method runs.
        /// </summary>
        private void ConfigureActionColumns(int columnCount, MarketPlanModel marketPlanModel)
        {
            ActionColumnDefinitions.Clear();

            for (var x = 0; x < columnCount; x++)
            {
                ActionColumnDefinitions.Add(
                    new ColumnDefinition());
            }

            if (columnCount == MaxColumnCount && marketPlanModel != null && !marketPlanModel.HasBeenVisited)
            {
                ActionFontSize = TenPoints;
            }
            else
            {
                ActionFontSize = TwelvePoints;
            }
        }

        /// <summary>
        /// A market without registration gets the not-available message and guests get a login
        /// prompt. Registered and unregistered users share the same add prompt.
        /// </summary>
        public string AddBrandsInstructions

        {
            get
            {
                if (!DoesMarketRequireRegistration) return FeatureNotAvailableMessage; 
                if (IsUserSignedInAsGuest) return "login to view and add brands to your market plan";
                return "add showroom brands to market plan";
            }
        }

        /// <summary>
        /// Guests in a registration market, whose taps lead to login, get the AppDarkGreen
        /// resource; everyone else gets TextColorLight. Both keys must be present in the
        /// application's resources.
        /// </summary>
        public Color SectionInstructionsTextColor
        {
            get
            {
                if (IsUserSignedInAsGuest && DoesMarketRequireRegistration)
                {
                    return (Color)Application.Current.Resources["AppDarkGreen"];
                }

                return (Color)Application.Current.Resources["TextColorLight"];
            }
        }

        /// <summary>
        /// Same rule and resources as SectionInstructionsTextColor, applied to the notes row.
        /// </summary>
        public Color ShowroomNotesSectionTextColor
        {
            get
            {
                if (IsUserSignedInAsGuest && DoesMarketRequireRegistration)
                {
                    return (Color)Application.Current.Resources["AppDarkGreen"];
                }

                return (Color)Application.Current.Resources["TextColorLight"];
            }
        }

        /// <summary>
        /// Redraws the planned-brand row. With no plan or no brands it shows an add button at
        /// column 0 and instructions at 1 over two columns, with the variant chosen by registration
        /// need and guest state. Otherwise up to three brands fill columns 0 to 2 with logo and
        /// name, and a caret follows them. Example: two brands use columns 0 and 1, put the caret
        /// at 2 and need three columns; five brands use columns 0 to 2, put the caret at 3 and need
        /// four.
        /// </summary>
        private void ConfigurePlanColumns(MarketPlanModel marketPlanModel)
        {
            // These flags are cleared on every call, so a brand column from a larger earlier plan
            // does not stay visible after brands are removed.
            ShouldShowAddBrandToPlanColumn = false;
            ShouldShowAddBrandsInstructionsColumn = false;
            ShouldShowPlanBrandOneColumn = false;
            ShouldShowPlanBrandTwoColumn = false;
            ShouldShowPlanBrandThreeColumn = false;
            ShouldShowPlanRightCaretColumn = false;

            if (marketPlanModel == null || marketPlanModel.BrandsBeingShown == null || marketPlanModel.BrandsBeingShown.Count == 0)
            {
                CreatePlanColumns(2);
                AddBrandToPlanColumn = 0;
                AddBrandsInstructionsColumn = 1;

                if (!DoesMarketRequireRegistration)
                {
                    ShouldShowNoRegistrationAddBrandToPlanColumn = true;
                }
                else if (IsUserSignedInAsGuest)
                {
                    ShouldShowGuestAddBrandToPlanColumn = true;
                }
                else
                {
                    ShouldShowAddBrandToPlanColumn = true;
                }

                ShouldShowAddBrandsInstructionsColumn = true;
            }
            else
            {
                if (marketPlanModel.BrandsBeingShown.Count > 0)
                {
                    PlanBrandOneColumn = 0;
                    PlanBrandLogoOne = marketPlanModel.BrandsBeingShown[0].Logo;
                    PlanBrandNameOne = marketPlanModel.BrandsBeingShown[0].Name;
                    ShouldShowPlanBrandOneColumn = true;
                }

                if (marketPlanModel.BrandsBeingShown.Count > 1)
                {
                    PlanBrandTwoColumn = 1;
                    PlanBrandLogoTwo = marketPlanModel.BrandsBeingShown[1].Logo;
                    PlanBrandNameTwo = marketPlanModel.BrandsBeingShown[1].Name;
                    ShouldShowPlanBrandTwoColumn = true;
                }

                if (marketPlanModel.BrandsBeingShown.Count > 2)
                {
                    PlanBrandThreeColumn = 2;
                    PlanBrandLogoThree = marketPlanModel.BrandsBeingShown[2].Logo;
                    PlanBrandNameThree = marketPlanModel.BrandsBeingShown[2].Name;
                    ShouldShowPlanBrandThreeColumn = true;
                }

                // The caret column equals the number of brands shown, capped at 3, so the caret
                // sits right after the last brand.
                PlanRightCaretColumn = marketPlanModel.BrandsBeingShown.Count >= 3 ? 3
                    : marketPlanModel.BrandsBeingShown.Count;
                ShouldShowPlanRightCaretColumn = true;

                // One column per shown brand plus one for the caret, at most four.
                int columnCount = marketPlanModel.BrandsBeingShown.Count > 3 ? 4
                    : marketPlanModel.BrandsBeingShown.Count + 1;
                CreatePlanColumns(columnCount);
            }
        }

        /// <summary>
        /// Every column except the last sizes to its content, and the last takes the remaining
        /// width, so the caret or instructions column stretches. For example, 3 gives Auto, Auto,
        /// Star. A count of 0 leaves the grid with no columns.
        /// </summary>
        private void CreatePlanColumns(int columnCount)
        {
            PlanColumnDefinitions.Clear();
            for (var x = 0; x < columnCount; x++)
            {
                var column = new ColumnDefinition();
                column.Width = new GridLength(1d, x + 1 == columnCount ? GridUnitType.Star : GridUnitType.Auto);
                PlanColumnDefinitions.Add(column);
            }
        }

        /// <summary>
        /// Same sizing as CreatePlanColumns, applied to the photo strip. For example, 5 gives four
        /// Auto columns and a Star column for the caret.
        /// </summary>
        private void CreatePhotoColumns(int columnCount)
        {
            PhotoColumnDefinitions.Clear();
            for (var x = 0; x < columnCount; x++)
            {
                var column = new ColumnDefinition();
                column.Width = new GridLength(1d, x + 1 == columnCount ? GridUnitType.Star : GridUnitType.Auto);
                PhotoColumnDefinitions.Add(column);
            }
        }

        /// <summary>
        /// Handles one photo of a visit; an entry without a URI is skipped and not counted. While
        /// fewer than four are counted, it loads a thumbnail and, if one comes back, counts it and
        /// places it. The first three go to columns 1 to 3, and the fourth only turns on the count
        /// overlay at column 3 and dims photo three. A thumbnail that fails to load is not counted.
        /// </summary>
        private async Task ConfigurePhotoColumnsAsync(ShowroomPhotoModel showroomPhoto)
        {
            if (showroomPhoto == null || showroomPhoto.PhotoUri == null)
            {
                return;
            }

            // Example with six photos that all load: the first three fill columns 1 to 3, the
            // fourth turns on the overlay, and the fifth and sixth skip loading and only raise
            // PhotoCount, to 6.
            if (PhotoCount < 4)
            {
                var photo = await photoAlbumService.RetrieveThumbnailPhoto(showroomPhoto.PhotoUri);

                if (photo != null)
                {
                    PhotoCount += 1;

                    if (PhotoCount == 1)
                    {
                        PhotoOne = photo;
                        PhotoOneColumn = 1;
                        ShouldShowPhotoOneColumn = true;
                    }
                    else if (PhotoCount == 2)
                    {
                        PhotoTwo = photo;
                        PhotoTwoColumn = 2;
                        ShouldShowPhotoTwoColumn = true;
                    }
                    else if (PhotoCount == 3)
                    {
                        PhotoThree = photo;
                        PhotoThreeColumn = 3;
                        ShouldShowPhotoThreeColumn = true;
                    }
                    else if (PhotoCount > 3)
                    {
                        PhotoCountColumn = 3;
                        ShouldShowPhotoCountColumn = true;
                        ShouldDimPhotoThree = true;
                    }
                }
            }
            else
            {
                PhotoCount += 1;
            }
        }

        /// <summary>
        /// Applies a visit while holding the semaphore, which is released in finally even if photo
        /// loading throws. The visit is ignored unless it is valid and belongs to the exhibitor
        /// that shows the current Brand, so events for other showrooms have no effect.
        /// Brand.ShownBy must be non-null whenever Brand is set.
        /// </summary>
        private async Task UpdateShowroomVisitAsync(ShowroomInfo showroomVisit)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                if (showroomVisit != null
                    && showroomVisit.IsValidShowroom
                    && Brand != null
                    && Brand.ShownBy.ExhibitorCoreBrandId == showroomVisit.ExhibitorCoreBrandId)
                {
                    // Location and date are set before the thumbnails, so the status text is
                    // current before the slower photo loading awaits.
                    Location = showroomVisit.Location;

                    VisitDate = showroomVisit.VisitedDate;

                    await InitializePhotoControlAsync(showroomVisit);

                    AnalyticsService.TrackScreenShowroomInfo(
                        ScreenContext,
                        BuyerMarket,
                        Brand,
                        showroomVisit);
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Applies a visit update that was held while the page was hidden on Android, then drops
        /// it. When the plan-updated flag is set, it clears the flag before rereading the plan.
        /// </summary>
        protected override async void ViewIsReappearing()
        {
            base.ViewIsReappearing();

            if (updatedShowroomVisit != null)
            {
                await UpdateShowroomVisitAsync(updatedShowroomVisit);
                updatedShowroomVisit = null;
            }

            if (didReceiveMarketPlansUpdated)
            {
                didReceiveMarketPlansUpdated = false;
                OnMarketPlansUpdate();
            }
        }


        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Minimize changes")]
        private async void ShowroomService_MostRecentShowroomVisitUpdated(
          object sender,
          MostRecentShowroomVisitUpdatedEventArgs e)
        {
            // Only delay updating the model when navigating away and returning to this page
            // in android. Immediately update the model when going back to a visible page
            // or when fist shown in android
            if (ViewState == PageViewState.HasDisappeared && DeviceInfo.Platform == DevicePlatform.Android)
            {
                updatedShowroomVisit = e.MostRecentShowroom;
            }
            else
            {
                // Otherwise the update is applied at once. This handler is async void, so the
                // event raiser does not wait for it to finish.
                await UpdateShowroomVisitAsync(e.MostRecentShowroom);
            }
        }

        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Minimize changes")]
        private void ShowroomService_ShowroomNoteUpdated(object sender, ShowroomNoteUpdatedEventArgs e)
        {
            // Applies the note only for the same exhibitor in the same market as the current
            // Brand. e.Brand and both ShownBy values must be non-null.
            if (Brand == null
                || e.Brand.ShownBy.ExhibitorCoreBrandId != Brand.ShownBy.ExhibitorCoreBrandId
                || e.Brand.MarketId != Brand.MarketId)
            {
                return;
            }

            ShowroomNotes = e.UpdatedNote;
        }

        /// <summary>
        /// Rereads the plan for this market and exhibitor and redraws the plan row. Unlike
        /// UpdateMarketPlanStatus, it leaves the plan-action helper as it is.
        /// </summary>
        private void OnMarketPlansUpdate()
        {
            MarketPlan = marketPlanService.GetMarketPlan(BuyerMarket.MarketId, Brand.ShownBy.ExhibitorCoreBrandId);
            ConfigurePlanColumns(MarketPlan);
        }

        public int PhotoCount
        {
            get => photoCount;
            set
            {
                if (photoCount == value)
                {
                    return;
                }

                photoCount = value;
                RaisePropertyChanged(nameof(PhotoCount));
            }
        }

        /// <summary>
        /// Set when a fourth photo is counted, so the third thumbnail can sit under the count
        /// overlay in column 3. It is reset at the start of InitializePhotoControlAsync.
        /// </summary>
        public bool ShouldDimPhotoThree
        {
            get => shouldDimPhotoThree;
            set
            {
                if (shouldDimPhotoThree == value)
                {
                    return;
                }
                shouldDimPhotoThree = value;
                RaisePropertyChanged(nameof(ShouldDimPhotoThree));
            }
        }

        /// <summary>
        /// Layout for a showroom with no visit: the add button at 0 and instructions at 1 over two
        /// columns, with every thumbnail, count and caret hidden. It then marks photos ready so the
        /// section can appear.
        /// </summary>
        private void InitializeEmptyPhotoControl()
        {
            AddPhotoColumn = 0;
            ShouldShowAddPhotoColumn = true;

            PhotoInstructionsColumn = 1;
            ShouldShowPhotoInstructionsColumn = true;
            CreatePhotoColumns(2);

            ShouldShowPhotoOneColumn = false;
            ShouldShowPhotoTwoColumn = false;
            ShouldShowPhotoThreeColumn = false;

            ShouldShowPhotoCountColumn = false;
            ShouldShowPhotoCaretColumn = false;

            PhotosReady = true;
        }

        /// <summary>
        /// Rebuilds the photo strip from a visit. It hides every part, resets the count and
        /// dimming, loads each photo in order, then shows the add button at column 0 and sizes the
        /// grid by the count. Zero photos give instructions and two columns; one gives the caret at
        /// 2 and three columns; two give the caret at 3 and four columns. Three or more give the
        /// caret at 4 and five columns, with the count overlay sharing column 3 from the fourth
        /// photo on.
        /// </summary>
        private async Task InitializePhotoControlAsync(ShowroomInfo showroomInfo)
        {
            ShouldShowPhotoInstructionsColumn = false;

            ShouldShowPhotoOneColumn = false;
            ShouldShowPhotoTwoColumn = false;
            ShouldShowPhotoThreeColumn = false;

            ShouldShowPhotoCountColumn = false;
            ShouldShowPhotoCaretColumn = false;

            PhotoCount = 0;
            ShouldDimPhotoThree = false;
            // Photos are awaited one at a time, so PhotoCount and the column each thumbnail lands
            // in follow the order of ShowroomPhotos, which must be non-null.
            foreach (var showroomPhoto in showroomInfo.ShowroomPhotos)
            {
                await ConfigurePhotoColumnsAsync(showroomPhoto);
            }

            AddPhotoColumn = 0;
            ShouldShowAddPhotoColumn = true;

            if (PhotoCount == NoPhotos)
            {
                PhotoInstructionsColumn = 1;
                ShouldShowPhotoInstructionsColumn = true;
                CreatePhotoColumns(2);
            }
            else if (PhotoCount == OnePhoto)
            {
                PhotoRightCaretColumn = 2;
                ShouldShowPhotoCaretColumn = true;
                CreatePhotoColumns(3);
            }
            else if (PhotoCount == TwoPhotos)
            {
                PhotoRightCaretColumn = 3;
                ShouldShowPhotoCaretColumn = true;
                CreatePhotoColumns(4);
            }
            else if (PhotoCount > TwoPhotos)
            {
                PhotoRightCaretColumn = 4;
                ShouldShowPhotoCaretColumn = true;
                CreatePhotoColumns(5);
            }

            PhotosReady = true;
        }

        private async Task OnShowMarketPlannerAsync()
        {
            await ShowMarketPlanner();
        }

        private async Task OnLocationTappedCommand()
        {
            await ShowMap(MapRequestAction.ShowLocation);
        }

        private async Task OnDirectionsTapped()
        {
            await ShowMap(MapRequestAction.ShowDirections);
        }

        /// <summary>
        /// When the exhibitor has several showrooms, the one with the lowest RoomId is sent, so
        /// location and directions both target the same room. It does nothing without a brand, a
        /// market or at least one showroom, and Brand.ShownBy must be non-null.
        /// </summary>
        private async Task ShowMap(MapRequestAction action)
        {
            if (Brand != null && Brand.ShownBy.Showrooms != null && BuyerMarket != null && Brand.ShownBy.Showrooms.Count > 0)
            {
                List<Showroom> showroomsSortedByMapId = Brand.ShownBy.Showrooms.OrderBy(x => x.RoomId).ToList();
                Showroom showroomToSend = showroomsSortedByMapId[0];

                await mapViewHelper.TryNavigateToMapView(CoreMethods, BuyerMarket, action, showroomToSend);
            }
        }

        /// <summary>
        /// Builds a prefilled text asking for a rep and opens the device SMS composer. A null or
        /// digit-free number returns without composing. The registration fields come from
        /// BuyerMarket.UserRegistration and are left empty in the message when it is null.
        /// </summary>
        private async Task SendSmsForShowroomNotifyAsync()
        {
            try
            {
                if (Brand == null || BuyerMarket == null)
                    return;

                var number = Brand.ShownBy.ContactInfo.SmsNumber;

                if (number is null)
                {
                    return;
                }

                // Keeps only the digits, so "+1 (23) 45" becomes "12345".
                number = Regex.Replace(number, "[^0-9]", "");
                if (number == "")
                {
                    return;
                }

                string exhibitorName = Brand?.Name;

                var buyerMarketRegistration = BuyerMarket.UserRegistration;

                string firstName = buyerMarketRegistration?.FirstName;
                string lastName = buyerMarketRegistration?.LastName;
                int? badgeId = buyerMarketRegistration?.BadgeId;
                string accountName = buyerMarketRegistration?.AccountName;
                string postalCode = buyerMarketRegistration?.PostalCode;
                string state = buyerMarketRegistration?.StateProvince;

                var message = new SmsMessage(
                    $"Hi, {exhibitorName}, I am {firstName} {lastName}" +
                    $" (Buyer Badge#: {badgeId}) from {accountName}" +
                    $" (from {postalCode} in {state}), I am in the showroom, and I would love to speak with a rep.",
                    new[] { number });

                await Sms.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                _ = ex;
                // Xamarin.Essentials raises this exception when the device cannot send SMS, and
                // the user gets an alert instead.
                await CoreMethods.DisplayAlert("Unsupported", "SMS is not supported on this device.", "OK");
            }
            catch (Exception ex)
            {
                // Any other failure, including one from the composer itself, is passed to
                // RecordHandleException.
                RecordHandleException(ex);
            }
        }

        /// <summary>
        /// A deep link lands on this page only if its screen context, market id and exhibitor core
        /// brand id all match this page's. A missing market, brand or ShownBy throws
        /// ArgumentNullException instead of returning false.
        /// </summary>
        protected override bool IsDeepLinkLandingPage(DeepLinkNavigationTarget deepLinkNavigationTarget)
        {
            if (BuyerMarket == null)
            {
                throw new ArgumentNullException(nameof(BuyerMarket));
            }
            if (Brand == null)
            {
                throw new ArgumentNullException(nameof(Brand));
            }
            if (Brand.ShownBy == null)
            {
                throw new ArgumentNullException("Brand.ShownBy");
            }
            return deepLinkNavigationTarget.LandingPageScreenContext == ScreenContext
                   && deepLinkNavigationTarget.MarketId == BuyerMarket.MarketId
                   && deepLinkNavigationTarget.ExhibitorCoreBrandId == Brand.ShownBy.ExhibitorCoreBrandId;
        }
    }
}
