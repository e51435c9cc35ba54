/*
 * Wraps a BuyerMarket as a list row and derives from it whether the row shows a concurrent-market
 * layout or a single timeline. It also holds the grid rows for the two logos and a loading flag.
 * Each setter returns early on an unchanged value, so bindings are notified only on real changes.
 */
using PriroNia.DataStorage.Models;

namespace PriroNia.Models.MarketsPageItems
{
    public class BuyerMarketItem : BaseBuyerMarketItem
    {
        BuyerMarket buyerMarket;

        public BuyerMarket BuyerMarket 
        { 
            get
            {
                return buyerMarket;
            }
            set
            {
                // Object.Equals handles null on either side and uses the market's own Equals.
                // Setting the same market again raises nothing.
                if (object.Equals(buyerMarket, value))
                {
                    return;
                }

                buyerMarket = value;
                // The two flags below have no setters and read HasConcurrentMarket, so they must
                // be announced here, or bound views keep showing the old layout.
                OnPropertyChanged(nameof(ShouldShowConcurrentMarket));
                OnPropertyChanged(nameof(ShouldShowSingleMarketTimeline));
                OnPropertyChanged(nameof(BuyerMarket));
            }
        }

        /// <summary>
        /// Reads through BuyerMarket, so BuyerMarket must be set before any binding asks for it.
        /// </summary>
        public bool ShouldShowConcurrentMarket => this.BuyerMarket.HasConcurrentMarket;

        public bool ShouldShowSingleMarketTimeline => !this.ShouldShowConcurrentMarket;

        int marketLogoRow;

        public int MarketLogoRow
        {
            get
            {
                return marketLogoRow;
            }
            set
            {
                if (marketLogoRow == value)
                {
                    return;
                }

                marketLogoRow = value;
                OnPropertyChanged(nameof(this.MarketLogoRow));
            }
        }

        int concurrentMarketLogoRow;

        public int ConcurrentMarketLogoRow
        {
            get
            {
                return concurrentMarketLogoRow;
            }
            set
            {
                if (concurrentMarketLogoRow == value)
                {
                    return;
                }

                concurrentMarketLogoRow = value;
                OnPropertyChanged(nameof(this.ConcurrentMarketLogoRow));
            }
        }
         
        bool isLoading;

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                if (isLoading == value)
                {
                    return;
                }

                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public BuyerMarketItem(BuyerMarket buyerMarket)
        {
            // The market must be assigned first, because the next line reads
            // ShouldShowConcurrentMarket from it.
            this.BuyerMarket = buyerMarket;
            // With a concurrent market the main logo goes to row 1, leaving row 2 for the
            // concurrent logo. Without one it takes row 2 itself.
            this.MarketLogoRow = ShouldShowConcurrentMarket ? 1 : 2;
            this.ConcurrentMarketLogoRow = 2;
        }
    }
}
