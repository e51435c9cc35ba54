/*
 * Pairs a market plan entry, exposed as Brand, with a list of dates.
 */
namespace PriroNia.Models
{
    using System;
    using System.Collections.Generic;
    using DataStorage.Models;

    public class SelectDateForBrandModel
    {
        public MarketPlanModel Brand { get; set; }

        public List<DateTime> DateTimes { get; set; }
    }
}
