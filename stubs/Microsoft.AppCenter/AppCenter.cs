// Stand-in for the Microsoft.AppCenter SDK (Microsoft.AppCenter, .Analytics and .Crashes in one assembly): the
// App Center service can't be had here, so the stand-in holds what it is given and prints each call as an
// "[appcenter] ..." line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static string UserId { get; private set; }
        public static IReadOnlyList<Type> Services { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services ?? new Type[0];
            Print("start (" + string.Join(", ", Services.Select(t => t.Name)) + ")");
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Print("user id '" + userId + "'");
        }

        internal static void Print(string line) => Console.WriteLine("[appcenter] " + line);

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0
                ? ""
                : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // Prints the event whether or not Start was given the Analytics type, unlike the SDK,
            // which drops events from a service that was not started.
            AppCenter.Print("event '" + name + "'" + AppCenter.Format(properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Print("error " + exception?.GetType().FullName + ": " + exception?.Message + AppCenter.Format(properties));
        }
    }
}
