/*
 * Collects the fixed strings used as analytics screen names, one public const string for each
 * page, view or popup. The values are lowercase phrases. Because they are constants, the compiler
 * copies them into calling code, so a changed value reaches callers only after they are rebuilt.
 */
namespace PriroNia.Common.Analytics
{
    public class Screens
    {
        public const string StartupPage = "startup page";
        public const string ResumePage = "resume page";
        public const string NotSignedIn = "not signed in";
        public const string LandingPage = "landing page";
        public const string HamburgerMenu = "hamburger menu";
        public const string MarketsPage = "markets page";
        public const string MarketHomeView = "market home view";
        public const string BrandDetailPopupPage = "brand detail popup";
        public const string VisitedShowroomsPage = "visited showrooms page";
        /// <summary>
        /// This value equals ShowroomDetailsPage's value, so both constants give the same screen
        /// name and cannot be told apart once recorded.
        /// </summary>
        public const string ShowroomFilterDetailsPage = "showroom details page";
        public const string ShowroomBrandsPage = "showroom brands page";
        public const string SelectShowroomPage = "select showroom page";
        public const string ScanAndSnapPopupPage = "scan & snap popup";
        public const string ScanQrCodePage = "scan qr code page";
        public const string ScanCompletePopupPage = "scan complete popup";
        public const string BrandDirectoryView = "brand directory view";
        public const string RegistrationPage = "registration page";
        public const string RegistrationSummaryPage = "registration summary page";
        public const string RegisterNowPage = "register now page";
        /// <summary>
        /// The page and view forms of floor maps each have their own value, so they report as
        /// separate screens.
        /// </summary>
        public const string FloorMapsPage = "floor maps page";
        public const string FloorMapsView = "floor maps view";
        public const string CameraPage = "camera page";
        public const string CategoryFilterBrandPage = "category filter brand page";
        public const string ContactInfoPopupPage = "contact info popup";
        public const string VelvizaFilterBrandPage = "velviza filter brand page";
        public const string LocationFilterBrandPage = "location filter brand page";
        public const string VisitedFilterBrandPage = "visited filter brand page";
        public const string MessagePopupPage = "message popup page";
        public const string PhotoPopupPage = "photo popup page";
        /// <summary>
        /// FontIconsPage and FontIconPage differ only by the plural s, both in the member name and
        /// in the value.
        /// </summary>
        public const string FontIconsPage = "font icons page";
        public const string FontIconPage = "font icon page";
        public const string MarketPlannerView = "market planner view";
        public const string PastMarketsPage = "past markets page";
        public const string ShowroomGalleryPage = "showroom gallery page";
        public const string ShowroomNotesEditorPage = "showroom notes editor page";
        public const string DevelopmentToolsPage = "development tools page";
        public const string SellerWebViewPage = "seller web view page";
        public const string TutorialPopupPage = "tutorial popup page";
        public const string RequestReviewPage = "request review page";
        public const string PricePointFilterBrandPage = "price point filter brand page";
        public const string StyleFilterBrandPage = "style filter brand page";
        public const string ProductAttributesFilterBrandPage = "product attributes filter brand page";
        public const string ShowroomDetailsPage = "showroom details page";
}
}
