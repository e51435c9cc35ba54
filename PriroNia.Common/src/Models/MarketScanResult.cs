/*
 * Carries brand IDs, a URL, market ID, location and display fields with their query parameters.
 * IsValid depends only on CoreBrandId being non-blank, so the other members may still be null.
 */
using System.Collections.Specialized;

namespace PriroNia.Common.Models
{
    public class MarketScanResult
    {
        public string CoreBrandId { get; set; }
        public string Url { get; set; }
        public int MarketId { get; set; }
        public string VelvizaBrandId { get; set; }
        public string UniversalBrandId { get; set; }
        public string Location { get; set; }
        public string ShowroomName { get; set; }
        public string BrandName { get; set; }
        public string BrandLogo { get; set; }
        public bool IsValid => !string.IsNullOrWhiteSpace(CoreBrandId);
        public NameValueCollection QueryParameters { get; set; }
    }
}
