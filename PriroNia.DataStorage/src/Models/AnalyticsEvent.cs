/*
 * Carries one analytics event: screen name, event name and free-form properties keyed by name.
 */
using System.Collections.Generic;

namespace PriroNia.DataStorage.Models
{
    public class AnalyticsEvent
    {
        public string ScreenName { get; set; }
        public string EventName { get; set; }
        public Dictionary<string, object> EventProps { get; set; }
    }
}
