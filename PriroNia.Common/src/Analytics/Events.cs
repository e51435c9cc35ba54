/*
 * Collects the fixed strings that name analytics events, plus a few that read as labels for values
 * rather than actions, such as ShowroomNameEventName or PromptForReviewType. Every member is a
 * public const string on one class, so callers write Events.Name and the compiler copies each
 * value into the calling code. The string value, not the member name, is what a caller passes on.
 * Most values are lowercase phrases, and a handful use PascalCase. Changing a value renames what
 * is passed, and assemblies built against the old value keep using it until they are rebuilt.
 */
namespace PriroNia.Common.Analytics
{
    /// <summary>
    /// The class is not declared static, but it holds only constants, so an instance would carry no
    /// state and every member is reached through the type name.
    /// </summary>
    public class Events
    {
        public const string AppOpened = "app opened";
        public const string SignInPressed = "sign in button pressed";
        public const string ContinueAsGuestButtonPressed = "continue as guest button pressed";
        public const string ActivateAccount = "activate account button pressed";
        public const string SelectMarket = "select a market";
        public const string RegisterToAttendMarket = "register to attend market";
        public const string RefreshingUserToken = "refreshing user token";
        public const string RefreshedUserToken = "refreshed user token";
        /// <summary>
        /// The value spells "sign In" with a capital I, while UserSignedInUnsuccessfully is all
        /// lowercase. Any case-sensitive comparison must use this exact spelling.
        /// </summary>
        public const string UserSignedInSuccessfully = "sign In successful";
        public const string UserSignedInUnsuccessfully = "sign in unsuccessful";
        public const string NavigatedToMarketsPage = "navigated to markets page";
        public const string OblaDorSelveLixComButtonPressed = "obladorselvelix.com button pressed";
        public const string HelpAndSupportButtonPressed = "help & support button pressed";
        public const string GiveFeedbackButtonPressed = "give feedback button pressed";
        public const string ResetTutorialsPressed = "reset tutorials pressed";
        public const string SignOutPressed = "sign out pressed";
        public const string SellerAccessPressed = "seller access pressed";
        public const string UserSignedOut = "user signed out";
        public const string HamburgerMenuClosed = "hamburger menu closed";
        public const string NavigatedToHelpAndSupportOnMarketsPage = "navigated to help & support from markets page";
        public const string QuickSearchPressed = "quick search pressed";
        /// <summary>
        /// Unlike the other values, this one ends with a colon and a space, so it reads as a
        /// prefix. Appending a query such as "lamps" gives "quick search queried for: lamps". An
        /// empty query leaves only the prefix and its trailing space.
        /// </summary>
        public const string QuickSearchQuery = "quick search queried for: ";
        public const string BrandDirectoryButtonPressed = "brand directory button pressed";
        public const string BrandDirectorySearchPressed = "search in brand directory pressed";
        public const string BrandDirectoryLocationFilterPressed = "location filter in brand directory pressed";
        public const string BrandDirectoryCategoryFilterPressed = "category filter in brand directory pressed";
        public const string BrandDirectoryVelvizaFilterPressed = "velviza filter in brand directory pressed";
        public const string BrandDirectoryVisitedFilterPressed = "visited filter in brand directory pressed";
        public const string BrandDirectoryStyleFilterPressed = "style filter is brand directory pressed";
        public const string BrandDirectoryShowroomDetailsFilterPressed = "showroom details filter in brand directory pressed";
        public const string BrandDirectoryPricePointFilterPressed = "price point filter in brand directory pressed";
        public const string BrandDirectoryProductAttributesFilterPressed = "product attributes filter in brand directory pressed";
        public const string FloorMapsButtonPressed = "floor maps button pressed";
        public const string SeeAllShowroomsButtonPressed = "see all showrooms button pressed";
        public const string PreviouslyVisitedShowroomPressed = "previously visited showroom pressed";
        public const string SnapAndScanButtonPressed = "snap & scan button pressed";
        public const string SaveShowroomButtonPressed = "save showroom button pressed";
        public const string SnapPhotoButtonPressed = "snap photo button pressed";
        public const string SnapAndScanExitButtonPressed = "snap & scan exit button pressed";
        public const string BadgeButtonPressed = "badge button pressed";
        public const string ShowroomAddedToVisitedShowroomList = "showroom added to visited showroom list";
        public const string ShowroomScanAddedToRecentVisitedShowroom = "showroom scan added to recently visited showroom";
        public const string ManualShowroomVisitAdded = "manual showroom visit added";
        /// <summary>
        /// Despite the EventName suffix, the value "showroom name" reads as a label for a value
        /// rather than an action, as does ExhibitorCoreBrandId below.
        /// </summary>
        public const string ShowroomNameEventName = "showroom name";
        public const string ExhibitorCoreBrandId = "exhibitor core brand id";
        public const string ViewVistedShowroomDetails = "view visited showroom details";
        public const string BrandLocationFiltering = "brand location filtering";
        public const string BrandCategoryFiltering = "brand category filtering";
        public const string BrandIsVelvizaFiltering = "brand is velviza filtering";
        public const string BrandIsVisitedFiltering = "brand is visited filtering";
        public const string BrandIsNotVisitedFiltering = "brand is not visited filtering";
        public const string BrandClearAllFilters = "brand clear all filters pressed";
        public const string BrandLocationFilterRemoved = "brand location filter removed";
        public const string BrandCategoryFilterRemoved = "brand category filter removed";
        public const string BrandStyleFilterRemoved = "brand style filter removed";
        public const string BrandDirectoryPricePointFilterRemoved = "brand price point filter removed";
        public const string BrandMarketplaceFilterRemoved = "brand marketplace filter removed";
        public const string BrandVisitedShowroomFilterRemoved = "brand visited showroom filter removed";
        public const string BrandTextFilterRemoved = "brand text filter removed";
        public const string BrandSelected = "brand selected";
        public const string ContactInfoClick = "brand contact clicked";
        public const string SwitchToScan = "switch to scan";
        public const string SwitchToSnap = "switch to snap";
        public const string TakePhoto = "take photo";
        public const string ChangeShowroom = "change showroom";
        public const string ShowroomQrNotRecognized = "showroom qr not recognized";
        public const string MarketPlannerTapped = "market planner tapped";
        public const string SeeMarketPastActivityPressed = "market past activity pressed";
        public const string BrandAddedToMarketPlan = "brand added to market plan";
        /// <summary>
        /// This value differs from ExhibitorCoreBrandId only by a leading "brand ", so the two
        /// strings stay distinct when both appear.
        /// </summary>
        public const string BrandExhibitorCoreBrandId = "brand exhibitor core brand id";
        public const string ShowroomVisitAddedToMarketPlanItem = "showroom visit added to market plan item";
        public const string StartAddingBrandsButtonPressed = "start adding brands button pressed";
        public const string SearchForBrandsButtonPressed = "search for brands button pressed";
        public const string BrandAddedToExistingMarketPlanItem = "brand added to existing market plan item";
        public const string BrandRemovedFromExistingMarketPlanItem = "brand removed from existing market plan item";
        public const string MarketPlanItemRemoved = "market plan item removed";
        public const string BrandDetailsAddBrandToMarketPlan = "brand details add brand to market plan";
        public const string BrandDetailsSetShowroomToVisited = "brand details set showroom to visited";
        public const string BrandDetailsShowLocation = "brand details show location";
        public const string BrandDetailsShowDirections = "brand details show directions";
        public const string BrandDetailsShowCamera = "brand details show camera";
        public const string ShowroomDetailsPhotoControlTappedToOpenGallery = "showroom details photo control tapped to open gallery";
        public const string ShowroomDetailsContactInformationTapped = "showroom details contact information tapped";
        public const string ShowroomDetailsShopOnVelvizaTapped = "showroom details shop on velviza tapped";
        public const string ShowroomDetailsShowAllBrandsTapped = "showroom details show all brands tapped";
        public const string ShowroomDetailsNotifyTapped = "showroom details notify tapped";
        public const string PhotoGalleryPhotoTapped = "photo gallery photo tapped";
        public const string PhotoPopupBeginEditingNotes = "photo popup begin editing notes";
        public const string PhotoPopupDeletePhotoButtonPressed = "photo popup delete photo button pressed";
        /// <summary>
        /// The member name mentions a popup button, but the string describes a photo detail control
        /// tapped to open the gallery. Search recorded data by this string, not by the member name.
        /// </summary>
        public const string PhotoPopupShowGalleryButtonPressed = "photo detail control tapped to open gallery";
        public const string ShopButtonPressed = "shop button pressed";
        public const string CameraThumbnailTapped = "camera thumbnail tapped";
        /// <summary>
        /// This value uses PascalCase, like the application lifecycle names below, instead of the
        /// lowercase phrases above, so a lowercase text match will not find it.
        /// </summary>
        public const string ViewIsAppearingEvent = "ViewIsAppearing";
        public const string QuickSearchScanButtonPress = "quick search scan button pressed";
        /// <summary>
        /// These four lifecycle values pair an -ing form with an -ed form for pausing and for
        /// resuming, and all are written without spaces.
        /// </summary>
        public const string ApplicationPausing = "ApplicationPausing";
        public const string ApplicationPaused = "ApplicationPaused";
        public const string ApplicationResuming = "ApplicationResuming";
        public const string ApplicationResumed = "ApplicationResumed";

        /// <summary>
        /// The two crash values use different styles: the tap is a lowercase phrase, while the
        /// crash itself is a single PascalCase word.
        /// </summary>
        public const string CrashApplicationTapped = "crash application tapped";
        public const string DevelopmentInitiatedCrash = "DevelopmentInitiatedCrash";

        public const string ShowroomDetailsLogInLinkTapped = "showroom details login link tapped";

        public const string MarketHomePageLogInLinkTapped = "market home page login link tapped";

        /// <summary>
        /// In this pair, the PropertyName value is PascalCase and plural, while the event value is
        /// a lowercase phrase. Keep the two separate when adding registered market data.
        /// </summary>
        public const string RegisteredMarketPropertyName = "RegisteredMarketProperties";
        public const string RegisteredMarketsEvent = "registered markets";

        /// <summary>
        /// This value is run together with no spaces, unlike the "prompt type" value that follows
        /// it.
        /// </summary>
        public const string PromptForReview = "appreviewprompt";
        public const string PromptForReviewType = "prompt type";

        public const string ShowroomQrWithAdScanned = "showroom qr with ad scanned";

        public const string AlreadySignedIn = "already signed in on startup";

        /// <summary>
        /// This value is a lowercase phrase, even though RegisteredMarketPropertyName, which shares
        /// the PropertyName suffix, is PascalCase.
        /// </summary>
        public const string AppUserIdPropertyName = "app user id";

        /// <summary>
        /// These removal values begin with "brand" rather than "brand directory", matching
        /// BrandDirectoryPricePointFilterRemoved instead of the pressed values above.
        /// </summary>
        public const string BrandDirectoryShowroomDetailsFilterRemoved = "brand showroom details filter removed";
        public const string BrandDirectoryProductAttributesFilterRemoved = "brand product attributes filter removed";
        public const string BrandDirectoryShowroomSpecialsFilterRemoved = "brand showroom special filter removed";
        public const string BrandDirectoryShowroomIsNewFilterRemoved = "brand is new filter removed";
    }
}
