/*
 * Groups the string constants used as analytics property names. The values are exact,
 * case-sensitive literals: the three market keys use title case with spaces, and the rest are
 * lower case.
 */
namespace PriroNia.Constants
{
    public static class BrandAnalyticsPropNames
    {
        public const string MarketName = "Market Name";
        public const string MarketChannel = "Market Channel";
        public const string MarketCode = "Market Code";
        public const string BrandName = "brand name";
        public const string ShowroomName = "showroom name";
        public const string VelvizaStatus = "velviza status";
        public const string PhotoSnapCount = "photo snap count";
        public const string ProductsScannedCount = "products scanned count";
        /// <summary>
        /// This is the same text as FilterPillConstants.LocationFilterPillName. The two stay equal
        /// only while both literals are kept identical.
        /// </summary>
        public const string Location = "location";
        public const string Building = "building";
        public const string Floor = "floor";
        public const string Space = "space";
        public const string CoreBrandId = "corebrandid";
        public const string VelvizaBrandId = "velvizabrandid";
        public const string ScanShowroomQrCode = "qr code";
    }
}
