/*
 * Contract for an external monitoring sink. It covers setup, tracing, named interactions, HTTP
 * request traces, the user id, handled exceptions and custom events. Initialize takes an optional
 * untyped context.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace PriroNia.Common.Interfaces
{
    public interface IExternalLoggingService
    {
        void Initialize(object context = null);
        void StartTracing(object name);
        void StopTracing();
        void StartInteraction(string interaction);
        void StartInteraction(string interaction, Dictionary<string, object> attributes);
        void StopInteraction(string interaction);
        /// <summary>
        /// startTimeMs and endTimeMs default to 0, so callers that omit them pass zero timings
        /// along with the request data.
        /// </summary>
        void TraceHttpRequest(string url, string httpMethod, Dictionary<string, IEnumerable<string>> requestHeaders, HttpStatusCode statusCode, int bytesSent, int bytesReceived, string responseData, Dictionary<string, string> additionalParameters, long startTimeMs = 0, long endTimeMs = 0);
        void SetUserId(string userId);
        void RecordHandledException(Exception ex, Dictionary<string, string> attributes = null);
        void RecordCustomEvent(string eventType, IDictionary<string, string> attributes = null);

    }
}
