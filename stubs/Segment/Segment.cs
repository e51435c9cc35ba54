// Stand-in for Segment's analytics library (namespaces Segment and Segment.Model): the Segment service can't be
// had here, so the stand-in holds the write key and prints each call as a "[segment] ..." line.
using System;
using System.Collections.Generic;
using System.Linq;
using Segment.Model;

namespace Segment
{
    public static class Analytics
    {
        /// <summary>Null until Initialize.</summary>
        public static Client Client { get; private set; }

        public static void Initialize(string writeKey)
        {
            Client = new Client(writeKey);
            Client.Print("initialize write key '" + writeKey + "'");
        }
    }

    public class Client
    {
        internal Client(string writeKey) { WriteKey = writeKey; }

        public string WriteKey { get; }

        /// <summary>
        /// Identify, Track and Screen here only print the call. The Segment library instead queues
        /// each call for sending to the service, and it rejects a call that gives neither a user id
        /// nor an anonymous id, which this stub does not check.
        /// </summary>
        public void Identify(string userId, IDictionary<string, object> traits, Options options)
        {
            Print("identify user '" + userId + "'" + Format(traits) + Format(options));
        }

        public void Track(string userId, string eventName, IDictionary<string, object> properties, Options options)
        {
            Print("track '" + eventName + "' user '" + userId + "'" + Format(properties) + Format(options));
        }

        public void Screen(string userId, string name, string category, IDictionary<string, object> properties, Options options)
        {
            Print("screen '" + name + "' category '" + category + "' user '" + userId + "'" + Format(properties) + Format(options));
        }

        internal void Print(string line) => Console.WriteLine("[segment] " + line);

        static string Format(IDictionary<string, object> values) =>
            values == null || values.Count == 0
                ? ""
                : " {" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}";

        static string Format(Options options) =>
            options == null ? "" : " (anonymous id '" + options.AnonymousId + "', at " + options.Timestamp?.ToString("o") + ")";
    }
}

namespace Segment.Model
{
    public class Options
    {
        public DateTime? Timestamp { get; private set; }
        public string AnonymousId { get; private set; }

        public Options SetTimestamp(DateTime? timestamp) { Timestamp = timestamp; return this; }
        public Options SetAnonymousId(string anonymousId) { AnonymousId = anonymousId; return this; }
    }
}
