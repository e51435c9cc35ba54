// Stand-in for OneSignal's Xamarin SDK (OneSignalSDK.Xamarin, with the OneSignalSDK.Xamarin.Core types): the push
// service can't be had here, so the stand-in holds what it is given and prints each call as a "[onesignal] ..."
// line. The permission prompt answers as on a device not asked before where the user does not allow it (false),
// then keeps that answer. SimulateNotificationOpened does what the push service does when a notification is tapped.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OneSignalSDK.Xamarin.Core;

namespace OneSignalSDK.Xamarin.Core
{
    public class Notification
    {
        public string notificationId;
        public string title;
        public string body;
        public string launchUrl;
    }

    public class NotificationOpenedResult
    {
        public Notification notification;
    }

    public delegate Notification NotificationWillShowDelegate(Notification notification);
    public delegate void NotificationOpenedDelegate(NotificationOpenedResult result);
}

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        readonly object gate = new object();
        readonly List<NotificationOpenedResult> unopened = new List<NotificationOpenedResult>();
        NotificationOpenedDelegate notificationOpened;
        bool? permission;

        public string AppId { get; private set; }
        public string ExternalUserId { get; private set; }
        public bool LaunchURLsInApp { get; private set; } = true;

        /// <summary>What the user answers at the first permission prompt (the device was not asked before).</summary>
        public bool PermissionPromptAnswer { get; set; }

        public event NotificationWillShowDelegate NotificationWillShow;

        /// <summary>
        /// Opens that come before any handler is attached (a cold start from the tap) are kept and handed to
        /// the first handler attached, as the SDK does.
        /// </summary>
        public event NotificationOpenedDelegate NotificationOpened
        {
            add
            {
                NotificationOpenedResult[] pending;
                lock (gate)
                {
                    notificationOpened += value;
                    pending = unopened.ToArray();
                    unopened.Clear();
                }
                foreach (var result in pending)
                    value?.Invoke(result);
            }
            remove { lock (gate) notificationOpened -= value; }
        }

        public void Initialize(string appId)
        {
            AppId = appId;
            Print("initialize app id '" + appId + "'");
        }

        public void SetExternalUserId(string externalId)
        {
            ExternalUserId = externalId;
            Print("external user id '" + externalId + "'");
        }

        public void SetLaunchURLsInApp(bool launchInApp)
        {
            LaunchURLsInApp = launchInApp;
            Print("launch URLs in app: " + launchInApp);
        }

        public Task<bool> PromptForPushNotificationsWithUserResponse(bool fallbackToSettings)
        {
            bool answer;
            lock (gate)
            {
                if (permission == null)
                {
                    permission = PermissionPromptAnswer;
                    Print("push permission prompt shown (fallbackToSettings: " + fallbackToSettings + "), answer: "
                          + (permission.Value ? "allowed" : "not allowed"));
                }
                else
                {
                    Print("push permission asked before, answer: " + (permission.Value ? "allowed" : "not allowed"));
                }
                answer = permission.Value;
            }
            return Task.FromResult(answer);
        }

        /// <summary>
        /// Does what the push service does when the user taps a notification carrying launchUrl: runs the
        /// NotificationOpened handlers on the calling thread, or keeps the open for the first handler attached.
        /// </summary>
        public void SimulateNotificationOpened(string launchUrl)
        {
            var result = new NotificationOpenedResult
            {
                notification = new Notification { notificationId = Guid.NewGuid().ToString(), launchUrl = launchUrl }
            };
            NotificationOpenedDelegate handlers;
            lock (gate)
            {
                handlers = notificationOpened;
                if (handlers == null)
                    unopened.Add(result);
            }
            Print("notification opened, launch URL '" + launchUrl + "'" + (handlers == null ? " (kept until a handler is attached)" : ""));
            handlers?.Invoke(result);
        }

        static void Print(string line) => Console.WriteLine("[onesignal] " + line);
    }
}
