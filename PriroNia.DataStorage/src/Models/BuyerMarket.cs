/*
 * Wraps a Market record to derive buyer-facing values: a channel name, registration state, whether
 * a formal or casual market runs alongside it, and which logo glyph to show. Every name test is a
 * case-insensitive comparison under the current culture against the constants below or fixed
 * channel names. Most members read through Market without a null check, so a null Market only
 * works with DoesRequireRegistration and the registration members.
 */
using System;
using System.Globalization;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using Realms;

namespace PriroNia.DataStorage.Models
{
    public class BuyerMarket
    {
        /// <summary>
        /// These are the three names HasConcurrentMarket accepts for a concurrent market; the first
        /// two also pick their own channel name and logo.
        /// </summary>
        public const string FormalMarketName = "Formal Markets";
        public const string CasualMarketName = "Casual Market Atlanta";
        public const string LegacyFormalMarketName = "vowaug2023";

        public BuyerMarket(Market market) 
        { 
            Market = market;
        }

        public Market Market { get; set; }
        public int MarketId => Market.MarketId;
        public string Name => Market.Name;
        /// <summary>
        /// Formal and casual markets report the constant itself as channel name, so a market named
        /// "formal markets" yields "Formal Markets"; any other market passes Market.ChannelName
        /// through unchanged.
        /// </summary>
        public string ChannelName 
        { 
            get {
                if (String.Compare(Name, BuyerMarket.FormalMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return BuyerMarket.FormalMarketName;
                }
                if (String.Compare(Name, BuyerMarket.CasualMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return BuyerMarket.CasualMarketName;
                }
               return Market.ChannelName; 
            }
        }
        public int ChannelId => Market.ChannelId;

        /// <summary>
        /// A null IsSelvelixRegistration counts as requiring registration; only an explicit false
        /// on a non-null Market turns it off.
        /// </summary>
        public bool DoesRequireRegistration => Market != null && (Market.IsSelvelixRegistration ?? true);

        public UserRegistration UserRegistration { get; set; }

        public bool IsUserRegistered => UserRegistration != null;

        /// <summary>
        /// True only when a concurrent market exists and its name matches one of the three
        /// constants; a concurrent market under any other name counts as none.
        /// </summary>
        public bool HasConcurrentMarket
        {
            get {
                if (Market.ConcurrentMarket == null) { return false; }

                if (String.Compare(Market.ConcurrentMarket.Name, BuyerMarket.LegacyFormalMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return true;
                }
                if (String.Compare(Market.ConcurrentMarket.Name, BuyerMarket.FormalMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return true;
                }
                if (String.Compare(Market.ConcurrentMarket.Name, BuyerMarket.CasualMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return true;
                }
                return false; 
            }
        }

        /// <summary>
        /// Name is tested first for the formal and casual markets, then ChannelName against fixed
        /// lowercase channel names; any channel that matches none of them exactly falls to the
        /// default glyph.
        /// </summary>
        public string LogoGlyphName 
        {
            get {
                if (String.Compare(Name, BuyerMarket.FormalMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9D1"; // formal markets
                }
                if (String.Compare(Name, BuyerMarket.CasualMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9CC"; // casual market atlanta
                }
                if (String.Compare(ChannelName, "las vegas market", true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9B5"; // las vegas market
                }
                if (String.Compare(ChannelName, "las vegas apparel", true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9BC"; // las vegas apparel
                }
                if (String.Compare(ChannelName, "atlanta market", true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9B4"; // atlanta market
                }
                if (String.Compare(ChannelName, "atlanta apparel", true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9BE"; // atlanta apparel
                }
                if (String.Compare(ChannelName, "high point market", true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9C2"; // high point market
                }
                return "\uE91D"; // default logo
            }
        }

        /// <summary>
        /// A casual concurrent market gets a different glyph from the one LogoGlyphName shows for a
        /// casual market itself, while the legacy name maps to the formal glyph.
        /// </summary>
        public string ConcurrentLogoGlyphName 
        { 
            get {
                if (Market.ConcurrentMarket == null) {
                    return "\uE91D"; // default logo
                }

                if (String.Compare(Market.ConcurrentMarket.Name, BuyerMarket.FormalMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9D1"; // formal markets
                }
                if (String.Compare(Market.ConcurrentMarket.Name, BuyerMarket.CasualMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return "\uEA18"; // casual market
                }
                // VOW was used before VOW became Formal
                if (String.Compare(Market.ConcurrentMarket.Name, BuyerMarket.LegacyFormalMarketName, true, CultureInfo.CurrentCulture) == 0) {
                    return "\uE9D1"; // formal markets
                }

                return "\uE91D"; // default logo
            }
        }

        /// <summary>
        /// With a concurrent market the channel glyph is swapped for a themed one: a las vegas
        /// apparel market with a concurrent formal market first resolves to the las vegas apparel
        /// glyph, then returns the formal las vegas themed glyph.
        /// </summary>
        public string MarketHomeLogoGlyphName
        {
            get {
                if (!HasConcurrentMarket) { // concurrent basically means formal/casual market
                    return LogoGlyphName;
                }

                var glyphName = LogoGlyphName;

                switch (glyphName) {
                    case "\uE9B5": // las vegas market
                    case "\uE9BC": // las vegas apparel
                        return "\uE9C1"; // formal market logo, las vegas theme
                    case "\uE9B4": // atlanta market
                        return "\uE9CC"; // casual market logo atlanta
                    case "\uE9BE": // atlanta apparel
                        return "\uE9C0"; // formal market logo, atlanta theme
                    case "\uE9CC": // casual market atlanta
                        return "\uE9CC"; // casual market logo atlanta
                    // High point, formal and unmatched glyphs land here, so they show the default
                    // logo whenever a concurrent market exists.
                    default:
                        return "\uE91D"; // default logo
                }
            }
        }
    }
}
