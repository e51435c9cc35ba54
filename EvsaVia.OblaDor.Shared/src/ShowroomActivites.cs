/*
 * Five string constants name the activity kinds; because they are const, their values are compiled
 * into every caller.
 */
namespace EvsaVia.OblaDor
{
    public static class ShowroomActivites
    {
        public const string Photo = "photo";
        public const string BadgeScan = "badge-scan";
        public const string ProductScan = "product-scan";
        public const string ShowroomScan = "showroom-scan";
        public const string ManualCheckIn = "manual-checkin";
    }
}
