/*
 * Forwards app logging calls to App Center: analytics events through Analytics.TrackEvent, handled
 * exceptions through Crashes.TrackError and the user id through AppCenter.SetUserId. Initialize
 * starts App Center with the per-platform secrets from app settings and enables the Crashes and
 * Analytics modules, which the other calls rely on. Stop calls have no App Center counterpart and
 * throw NotSupportedException. HTTP request details are flattened into one event with
 * string-valued properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using PriroNia.Common.Constants;
using PriroNia.Common.Interfaces;

namespace PriroNia.Services
{
    public class AppCenterService : IExternalLoggingService
    {
        private readonly IAppSettings appSettings;

        public AppCenterService(IAppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        /// <summary>
        /// Builds the App Center secret string in the form ios=...;android=...; from app settings
        /// and enables crash reporting and analytics.
        /// </summary>
        public void Initialize(object context = null)
        {
            AppCenter.Start("ios=" + appSettings.iOSSecret + ";android=" + appSettings.AndroidSecret + ";",
                typeof(Crashes), typeof(Analytics));
        }

        /// <summary>
        /// Records the name's ToString text as an analytics event, passing null when no name is
        /// given.
        /// </summary>
        public void StartTracing(object name)
        {
            Analytics.TrackEvent(name != null ? name.ToString() : null);
        }

        public void StopTracing()
        {
            // AppCenter does not have this behavior
            throw new NotSupportedException();
        }

        public void StartInteraction(string interaction)
        {
            Analytics.TrackEvent(interaction);
        }

        public void StartInteraction(string interaction, Dictionary<string, object> attributes)
        {
            // Null or empty attributes fall back to the plain event without properties.
            if (attributes == null || attributes.Count == 0)
            {
                StartInteraction(interaction);
                return;
            }

            // Appcenter requires Dictionary<string, string>, convert attributes
            var properties = attributes.ToDictionary(k => k.Key, v => v.Value.ToString());
            Analytics.TrackEvent(interaction, properties);
        }

        public void StopInteraction(string interaction)
        {
            // AppCenter does not have this behavior
            throw new NotSupportedException();
        }

        /// <summary>
        /// Flattens the request into string properties: url, method, response and additional
        /// parameters only when non-null, each request header under its own name, and status, byte
        /// counts and start and end times always, with times defaulting to 0. Dictionary.Add throws
        /// if a header or extra parameter name equals one of these keys, or if a header and an
        /// extra parameter share a name.
        /// </summary>
        public void TraceHttpRequest(string url, string httpMethod, Dictionary<string, IEnumerable<string>> requestHeaders,
            HttpStatusCode statusCode, int bytesSent, int bytesReceived, string responseData,
            Dictionary<string, string> additionalParameters, long startTimeMs = 0, long endTimeMs = 0)
        {
            var parameters = new Dictionary<string, string>();
            if (url != null)
            {
                parameters.Add("url", url);
            }

            if (httpMethod != null)
            {
                parameters.Add("method", httpMethod);
            }

            if (requestHeaders != null)
            {
                foreach (var key in requestHeaders.Keys)
                {
                    parameters.Add(key, requestHeaders[key].ToString());
                }
            }

            // The status code is sent as its enum name text, so 200 is sent as OK.
            parameters.Add("statusCode", statusCode.ToString());
            parameters.Add("bytesSent", bytesSent.ToString());
            parameters.Add("bytesReceived", bytesReceived.ToString());
            if (responseData != null)
            {
                parameters.Add("response", responseData);
            }

            if (additionalParameters != null)
            {
                foreach (var key in additionalParameters.Keys)
                {
                    parameters.Add(key, additionalParameters[key]);
                }
            }
            parameters.Add("startTimeMs", startTimeMs.ToString());
            parameters.Add("endTimeMs", endTimeMs.ToString());

            // Every request is logged under one fixed event name from ExternalLoggingConstants.
            Analytics.TrackEvent(ExternalLoggingConstants.AppVersionCompatibilityHttpRequest, parameters);
        }

        public void SetUserId(string userId)
        {
            AppCenter.SetUserId(userId);
        }

        /// <summary>
        /// Reported to App Center Crashes as a handled error, with optional string properties.
        /// </summary>
        public void RecordHandledException(Exception ex, Dictionary<string, string> attributes = null)
        {
            Crashes.TrackError(ex, attributes);
        }

        public void RecordCustomEvent(string eventType, IDictionary<string, string> attributes = null)
        {
            Analytics.TrackEvent(eventType, attributes);
        }
    }
}
