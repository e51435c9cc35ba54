/*
 * Records a registered market's channel short name, event code and optional end date. The
 * constructor sets all three, and they stay writable afterwards.
 */
namespace PriroNia.Models
{
    using System;

    public class RegisteredMarketProperties
    {
        public RegisteredMarketProperties(string channelShortName, string eventCode, DateTimeOffset? toDate)
        {
            this.ChannelShortName = channelShortName;
            this.EventCode = eventCode;
            this.ToDate = toDate;
        }

        public string ChannelShortName { get; set; }

        public string EventCode { get; set; }

        public DateTimeOffset? ToDate { get; set; }
    }
}
