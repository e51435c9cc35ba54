/*
 * Carries where a deep link should land: the source URI, market id, landing tab, exhibitor brand
 * id and screen context. The constructor sets every value, and all of them stay settable
 * afterwards.
 */
using System;

namespace PriroNia.Models
{
    public class DeepLinkNavigationTarget
    {
        public Uri Uri { get; set; }
        public int MarketId { get; set; }
        public TabbedViewIndices LandingPageTabIndex { get; set; }
        public string ExhibitorCoreBrandId { get; set; }
        public string LandingPageScreenContext { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: the screen context comes second and
        /// the tab index fourth.
        /// </summary>
        public DeepLinkNavigationTarget(Uri uri,  string landingPageScreenContext, int marketId, TabbedViewIndices landingPageTabIndex, string exhibitorCoreBrandId)
        {
            Uri = uri;
            LandingPageScreenContext = landingPageScreenContext;
            MarketId = marketId;
            ExhibitorCoreBrandId = exhibitorCoreBrandId;
            LandingPageTabIndex = landingPageTabIndex;
        }

        public override string ToString()
        {
            // Renders each property as name:value inside brackets after the type name.
            return string.Format("{0}: [{1}:{2}, {3}:{4}, {5}:{6}, {7}:{8}, {9}:{10}]", nameof(DeepLinkNavigationTarget), nameof(Uri), Uri, nameof(LandingPageScreenContext), LandingPageScreenContext, nameof(MarketId), MarketId, nameof(ExhibitorCoreBrandId), ExhibitorCoreBrandId, nameof(LandingPageTabIndex), LandingPageTabIndex);
        }
    }
}
