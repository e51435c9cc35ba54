/*
 * Creates start and end TimeProfileEvents for profiled methods while enabled, and composes timing
 * text for each from the event pair and the previously recorded event. A lock guards event
 * creation and the shared lastEvent, which holds the newest event created by either Start or Stop,
 * so the "since" text spans calls across different methods.
 */
using System;
using PriroNia.Common.Extensions;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;

namespace PriroNia.Common.Services
{
    public class TimeProfilerService : ITimeProfilerService
    {
        private readonly object lockObj = new object();
        private readonly ITimeProfilerServiceHelper timeProfilerServiceHelper;

        private TimeProfileEvent? lastEvent;
        public TimeProfilerService(ITimeProfilerServiceHelper timeProfilerServiceHelper)
        {
            this.timeProfilerServiceHelper = timeProfilerServiceHelper;
        }

        bool isEnabled;

        public void Enable(bool enable)
        {
            lock (lockObj)
            {
                this.isEnabled = enable;
            }
        }

        public TimeProfileEvent? Start(Type type, string methodName, params object[] methodArguments)
        {

            // Returns null when profiling is off or the helper excludes the type; callers pass
            // that null to Stop, which ignores it.
            if (!isEnabled || !timeProfilerServiceHelper.ShouldBeProfiled(type))
            {
                return null;
            }

            lock (lockObj)
            {
                var timeProfileEvent = new TimeProfileEvent(type, methodName, false, methodArguments);

                WriteToDebugOut(timeProfileEvent);

                lastEvent = timeProfileEvent;
                return timeProfileEvent;
            }
        }

        public void Stop(TimeProfileEvent? startEvent, string? result = null)
        {
            if (!isEnabled || startEvent == null) return;

            lock (lockObj)
            {
                // The end event copies type, method and arguments but gets its own Id and
                // timestamp.
                var endEvent = new TimeProfileEvent(startEvent.Type, startEvent.MethodName, true, startEvent.Arguments);

                // Text is composed before lastEvent is updated, so the "since" part measures from
                // the previous event, not this one.
                WriteToDebugOut(startEvent, endEvent, result);

                lastEvent = endEvent;
            }
        }

        void WriteToDebugOut(TimeProfileEvent startEvent, TimeProfileEvent? endEvent = null, string? result = null)
        {
            if (endEvent == null)
            {
                string message = $"{startEvent} {ConstructElapsedTimeSinceLastEventText(startEvent)}";
            }
            else
            {
                // Example: a start at 10:00:00.250 and an end at 10:00:01.000 give a duration of
                // 0.75 seconds.
                var durationSeconds = CalculateDurationSeconds(startEvent.Timestamp, endEvent.Timestamp);
                string message = $"{endEvent} {durationSeconds} {ConstructElapsedTimeSinceLastEventText(endEvent)}";
            }

            _ = result == null ?
                string.Empty
                : $" (result: {result})";

        }

        string ConstructElapsedTimeSinceLastEventText(TimeProfileEvent profileEvent)
        {
            // Gives empty text when no event has been recorded yet.
            if (lastEvent == null)
            {
                return string.Empty;
            }

            var elapsedSecondsSinceLastEvent = CalculateDurationSeconds(lastEvent.Timestamp, profileEvent.Timestamp);
            return $"(since {lastEvent.Context} {elapsedSecondsSinceLastEvent})";
        }

        static double CalculateDurationSeconds(DateTime start, DateTime stop)
        {
            return stop.Subtract(start).TotalSeconds;
        }
    }
}
