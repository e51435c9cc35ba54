/*
 * Event data carrying an optional filter pill and an optional handler for it; either may be null.
 */
using System;
using PriroNia.Controls.FilterPillSearch;
using PriroNia.Interfaces;

namespace PriroNia.Events
{
    public class FilterPillEventArgs : EventArgs
    {
        public IFilterPillHandler? FilterPillHandler { get; set; }

        public FilterPill? FilterPill { get; set; }
    }
}
