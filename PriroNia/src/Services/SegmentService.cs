/*
 * Forwards identify, track and screen calls to the Segment analytics client. Each call is tagged
 * with the current local time and with the device id as Segment's anonymous id. Track and screen
 * calls also start a named interaction in the external logging service, using a copy of the same
 * properties.
 */
using System;
using System.Collections.Generic;
using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;
using Segment;
using Segment.Model;

namespace PriroNia.Services
{
    public class SegmentService : ISegmentService
    {
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IUserPreferences userPreferences;

        public SegmentService(IExternalLoggingService externalLoggingService, IUserPreferences userPreferences)
        {
            this.externalLoggingService = externalLoggingService;
            this.userPreferences = userPreferences;
        }

        public void Identify(string userId, IDictionary<string, object> traits)
        {
            Analytics.Client.Identify(userId, traits, GetSegmentOptions());
        }

        public void Track(string userId, string eventName, IDictionary<string, object> properties)
        {
            Analytics.Client.Track(userId, eventName, properties, GetSegmentOptions());
            // The logging service gets its own copy of the properties. Null properties make the
            // copy throw after the Segment call has already been made.
            externalLoggingService.StartInteraction(eventName, new Dictionary<string, object>(properties));
        }

        public void Screen(string userId, string name, string category, IDictionary<string, object> properties)
        {
            Analytics.Client.Screen(userId, name, category, properties, GetSegmentOptions());
            externalLoggingService.StartInteraction(name, new Dictionary<string, object>(properties));
        }

        private Options GetSegmentOptions()
        {
            // A fresh Options is built for each call, so the timestamp is the local time of that
            // event.
            return new Options()
                .SetTimestamp(DateTime.Now)
                .SetAnonymousId(userPreferences.DeviceId);
        }
    }
}
