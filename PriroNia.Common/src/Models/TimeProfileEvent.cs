/*
 * Records one start or end mark of a profiled method call, with its type, method name, arguments
 * and the local time of creation. Each instance gets a fresh Guid, and equality and hashing use
 * only that Id, so a start event and its matching end event, or two events with identical data,
 * are never equal.
 */
using PriroNia.Common.Extensions;
using System;

namespace PriroNia.Common.Models
{
    public class TimeProfileEvent : IEquatable<TimeProfileEvent>
    {
        const string StartIndicator = ">>";
        const string EndIndicator = "<<";
        const string TIME_TICK_FORMAT = "yyyy-MM-dd HH:mm:ss.FFF";

        public Guid Id { get; }
        public DateTime Timestamp { get; }
        public Type Type { get; }
        public string MethodName { get; }

        /// <summary>
        /// Example: a start event for method Load with arguments 3 and "x" gives the type text
        /// followed by ".Load(3, x) &gt;&gt;".
        /// </summary>
        public string Context => Type.ToDebugString() + "." + MethodName + "(" + string.Join(", ", this.Arguments) + ") " + Indicator;

        public bool End { get; }

        public object[] Arguments { get; }

        public string Indicator => !End ? StartIndicator : EndIndicator;

        public TimeProfileEvent(Type type, string methodName, bool end, params object[] arguments)
        {
            Id = Guid.NewGuid();
            Timestamp = DateTime.Now;
            Type = type;
            MethodName = methodName;
            End = end;
            Arguments = arguments;
        }

        public override bool Equals(object? obj)
        {
            return obj is TimeProfileEvent @event && Equals(@event);
        }

        public bool Equals(TimeProfileEvent? other)
        {
            return other != null && other.Id.Equals(Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Timestamp.ToString(TIME_TICK_FORMAT) + " " + Context;
        }

    }
}
