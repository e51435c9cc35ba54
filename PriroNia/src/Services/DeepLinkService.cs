using System;
using PriroNia.Common.Constants;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using PriroNia.Models;

namespace PriroNia.Services
{
    /// <inheritdoc />
    public class DeepLinkService : IDeepLinkService
    {
        
        /// <summary>
        /// Compared case-sensitively with uri.Scheme, which System.Uri always reports in lowercase,
        /// so this value must stay lowercase to ever match.
        /// </summary>
        private readonly string DEEP_LINK_SCHEME = "oblador";
        /// <summary>
        /// Matched against uri.Host by exact string equality in ParseDeepLink; IsUrlSchemeSupported
        /// never looks at the host.
        /// </summary>
        private readonly string DEEP_LINK_HOST = WebConstants.MobileAppDomain;

        // segment[0]
        private readonly string DEEP_LINK_SEGMENT_ZERO = "/";
        // segment[1]
        private readonly string DEEP_LINK_SEGMENT_ONE = "markets/";
        // segment[3]
        private readonly string DEEP_LINK_SEGMENT_THREE = "brands/";

        /// <inheritdoc />
        public bool IsUrlSchemeSupported(string launchUrl)
        {
            Uri uri = null;
            // Relative strings and null both make this throw, and catch (Exception) rewraps every
            // such failure so callers only handle InvalidDeepLinkException.
            try { uri = new Uri(launchUrl, UriKind.Absolute); }
            catch (Exception e)
            {
                throw new InvalidDeepLinkException("could not parse url", e);
            }

            // Rejects strings that parse but would need escaping, such as one containing a space.
            if (!uri.IsWellFormedOriginalString())
            {
                throw new InvalidDeepLinkException("url is not well-formed: " + launchUrl);
            }

            // Another well-formed absolute URL, e.g. an https one, returns false here rather than
            // throwing.
            return DEEP_LINK_SCHEME.Equals(uri.Scheme);
        }
        
        /// <inheritdoc />
        public DeepLinkNavigationTarget ParseDeepLink(string launchUrl)
        {
            Uri uri = null;
            try { uri = new Uri(launchUrl, UriKind.Absolute); }
            catch (Exception e)
            {
                throw new InvalidDeepLinkException("could not parse url", e);
            }

            if (!uri.IsWellFormedOriginalString())
            {
                throw new InvalidDeepLinkException("url is not well-formed: " + launchUrl);
            }

            // URI should look like: "oblador://[mobileAppDomain]/markets/[marketId]/brands/[exhibitorCoreBrandName]"
            if (uri.Scheme != DEEP_LINK_SCHEME)
            {
                throw new InvalidDeepLinkException("scheme not supported: " + uri.Scheme);
            }

            if (uri.Host != DEEP_LINK_HOST)
            {
                throw new InvalidDeepLinkException("invalid host: " + uri.Host);
            }

            // The root "/" counts as a segment, so 3 means market only and 5 means market plus
            // brand; for "/markets/7/brands/acme" Segments is ["/", "markets/", "7/", "brands/",
            // "acme"], and a trailing slash after the last part adds no segment.
            if (uri.Segments.Length != 3 && uri.Segments.Length != 5)
            {
                throw new InvalidDeepLinkException($"invalid number of segments: {uri.Segments.Length}");
            }
            
            // uri.Segments contain: [ "/", "markets/", "[marketId]/", "brands/", "[exhibitorCoreBrandName]/"]
            if (uri.Segments[0] != DEEP_LINK_SEGMENT_ZERO)
            {
                throw new InvalidDeepLinkException("bad segment0 name: " + uri.Segments[0]);
            }

            // With 3 or more segments this one always carries its trailing slash, so only the
            // exact lowercase "markets/" passes.
            if (uri.Segments[1] != DEEP_LINK_SEGMENT_ONE)
            {
                throw new InvalidDeepLinkException("bad segment1 name: " + uri.Segments[1]);
            }
            
            // SEGMENT TWO CONTAINS THE MARKET ID, WITH SOME CHANCE OF A TRAILING SLASH
            var segmentTwoTrimmed = uri.Segments[2].Trim('/');
            // Catches a path such as "/markets//", whose third segment is just "/" and trims to
            // nothing.
            if (segmentTwoTrimmed.Length == 0)
            {
                throw new InvalidDeepLinkException("empty marketId");
            }
            // Int32.TryParse accepts a sign, so "-3" gives marketId -3, while digits beyond the
            // int range fail here.
            if (!Int32.TryParse(segmentTwoTrimmed, out var marketId))
            {
                throw new InvalidDeepLinkException("could not parse segment 2 into a marketId integer: " + segmentTwoTrimmed);
            }
            
            // Both returned targets use the market home tab; a null brand name is what marks this
            // market-only result.
            if (uri.Segments.Length == 3)
            {
                // thus, we only have the market id... redirect them to the tab with all the showroom data
                var target = new DeepLinkNavigationTarget(
                    uri,
                    "market home view",
                    marketId,
                    TabbedViewIndices.MarketHomeViewIndex,
                    null
                    );
                return target;
            }

            if (uri.Segments[3] != DEEP_LINK_SEGMENT_THREE)
            {
                throw new InvalidDeepLinkException("bad segment3 name: " + uri.Segments[3]);
            }

            // Trimming turns "acme/" into "acme"; the name is passed on as text, with no numeric
            // check.
            var exhibitorCoreBrandIdTrimmed = uri.Segments[4].Trim('/');
            if (exhibitorCoreBrandIdTrimmed.Length == 0)
            {
                throw new InvalidDeepLinkException("empty exhibitorCoreBrandId");
            }

            var exhibitorCoreBrandIdTarget = new DeepLinkNavigationTarget(
                uri,
                "showroom details page",
                marketId,
                TabbedViewIndices.MarketHomeViewIndex,
                exhibitorCoreBrandIdTrimmed
                ); 
            return exhibitorCoreBrandIdTarget;
        }
    }
}
