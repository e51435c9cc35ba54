/*
 * Market name, display date text and an optional start date. The
 * AddINotifyPropertyChangedInterface weaving attribute makes each setter raise change
 * notifications.
 */
using System;
using PropertyChanged;

namespace PriroNia.Models
{
    [AddINotifyPropertyChangedInterface]
    public class MarketActivity
    {
        public string MarketName { get; set; }

        public string ActivityDate { get; set; }

        public DateTimeOffset? FromDate { get; set; }
    }
}
