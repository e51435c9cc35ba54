/*
 * Maps lowercase screen names to a fixed set of analytics category labels, so events from many
 * screens are grouped under a few reporting buckets. The category strings are declared as
 * constants, and one lookup method returns one of them for a given screen name. General is the
 * fallback.
 */
namespace PriroNia.Constants
{
    public static class AnalyticsCategories
    {
        /// <summary>
        /// Declared const, so each value is copied into calling code at compile time, and changing
        /// one means rebuilding its callers.
        /// </summary>
        public const string SignIn = "Sign In";
        public const string AppHome = "App Home";
        public const string MarketHome = "Market Home";
        public const string Directory = "Directory";
        public const string Maps = "Maps";
        public const string MarketPlan = "Market Plan";
        public const string BrandsAndShowrooms = "Brands & Showrooms";
        public const string MarketRegistration = "Market Registration";
        public const string ScanAndSnap = "Scan & Snap";
        public const string General = "General";

        /// <summary>
        /// Matching is exact and case-sensitive, so "Landing Page" or a name with a trailing space
        /// falls through to General. A null screenName also reaches the default branch. Several
        /// screens share a category: "camera page", "scan &amp; snap popup" and "scan complete
        /// popup" all yield "Scan &amp; Snap".
        /// </summary>
        public static string GetCategoryFromScreenName(string screenName)
        {
            switch (screenName)
            {
                case "landing page":
                    return SignIn;
                case "hamburger menu":
                    return AppHome;
                case "markets page":
                    return AppHome;
                case "market home view":
                    return MarketHome;
                case "brand detail popup":
                    return BrandsAndShowrooms;
                case "visited showrooms page":
                    return MarketPlan;
                case "showroom details page":
                    return BrandsAndShowrooms;
                case "scan & snap popup":
                    return ScanAndSnap;
                case "scan complete popup":
                    return ScanAndSnap;
                case "brand directory view":
                    return Directory;
                case "registration summary page":
                    return MarketRegistration;
                case "register now page":
                    return MarketRegistration;
                case "floor maps page":
                    return Maps;
                case "camera page":
                    return ScanAndSnap;
                case "category filter brand page":
                    return BrandsAndShowrooms;
                case "contact info popup":
                    return BrandsAndShowrooms;
                case "velviza filter brand page":
                    return BrandsAndShowrooms;
                case "location filter brand page":
                    return BrandsAndShowrooms;
                case "visited filter brand page":
                    return BrandsAndShowrooms;
                // Listed explicitly even though the default branch returns the same value.
                case "message popup page":
                    return General;
                case "photo popup page":
                    return BrandsAndShowrooms;
                default:
                    return General;
            }
        }
    }
}
