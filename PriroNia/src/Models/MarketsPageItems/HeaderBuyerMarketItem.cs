/*
 * A section heading row in the markets list whose text notifies bindings when it changes.
 */
namespace PriroNia.Models.MarketsPageItems
{
    using System;

    public class HeaderBuyerMarketItem : BaseBuyerMarketItem
    {
        string headerText;

        public string HeaderText
        {
            get => headerText;
            set
            {
                // The comparison is ordinal, so a change in letter case alone still raises the
                // event. Null to null does nothing.
                if (string.Equals(this.headerText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        public HeaderBuyerMarketItem(string headerText)
        {
            this.HeaderText = headerText;
        }
    }
}
