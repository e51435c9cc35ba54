/*
 * Names the keys used to look up feature flags and remote settings, such as storage thresholds,
 * photo dimensions for web and startup text. Only the key strings are held here, with no values or
 * defaults.
 */
namespace PriroNia.Constants
{
    public static class FeatureFlags
    {
        /// <summary>
        /// A lookup matches the key text, not the field name. Renaming a field changes nothing, but
        /// editing a string changes which flag is read.
        /// </summary>
        public static readonly string SelveLixBranding              = "display-andmore-branding";
        public static readonly string MenuOptions                   = "menu-options";
        public static readonly string BetaSellerFunctionality       = "beta-seller-functionality";
        public static readonly string ForceAppUpdate                = "force-app-update";
        public static readonly string StartupText                   = "startup-text";
        public static readonly string MinimumStorageBytes            = "minimum-storage-bytes";
        public static readonly string LowStorageBytes                = "low-storage-bytes";
        public static readonly string PhotoHeightPixelsForWeb        = "photo-height-pixels-for-web";
        public static readonly string PhotoWidthPixelsForWeb         = "photo-width-pixels-for-web";
    }
}
