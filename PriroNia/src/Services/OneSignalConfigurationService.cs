/*
 * Connects the app to OneSignal push notifications. Initialize starts the SDK and subscribes to
 * its display and open events. Each opened notification with a supported launch URL is parsed into
 * a deep link and passed to the app state manager. The constructor also hooks the auth service's
 * sync event, so each synchronized user's id becomes the OneSignal external user id. Both
 * initialization and notification handling are timed through the time profiler.
 */
using System.Threading.Tasks;
using PriroNia.Common.Extensions;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.Exceptions;
using PriroNia.Interfaces;
using OneSignalSDK.Xamarin;
using OneSignalSDK.Xamarin.Core;

namespace PriroNia.Services
{
    public class OneSignalConfigurationService : INotificationConfigService
    {
        private readonly IAppStateManager appStateManager;
        private readonly ITimeProfilerService timeProfilerService;
        private readonly IExternalLoggingService externalLoggingService;
        private readonly IDeepLinkService deepLinkService;

        public OneSignalConfigurationService(
            IAuthService authService,
            IAppStateManager appStateManager,
            ITimeProfilerService timeProfilerService,
            IExternalLoggingService externalLoggingService,
            IDeepLinkService deepLinkService)
        {
            // The handler uses only the OneSignal singleton, so subscribing before the fields are
            // assigned is harmless.
            authService.OnUserDataSynchronized += AuthService_OnUserDataSynchronized;
            this.appStateManager = appStateManager;
            this.timeProfilerService = timeProfilerService;
            this.externalLoggingService = externalLoggingService;
            this.deepLinkService = deepLinkService;
        }

        private void AuthService_OnUserDataSynchronized(object sender, Events.SignedInEventArgs args)
        {
            OneSignal.Default.SetExternalUserId(args.User.AppUserId);
        }

        public void Initialize(string appId)
        {
            var profileEvent = timeProfilerService.Start(typeof(OneSignalConfigurationService), nameof(Initialize));

            // The try/finally stops the profiler even if the SDK throws, and the exception still
            // reaches the caller.
            try
            {
                OneSignal.Default.SetLaunchURLsInApp(false);
                OneSignal.Default.Initialize(appId);

                OneSignal.Default.NotificationWillShow += OneSignal_NotificationWillShow;
                OneSignal.Default.NotificationOpened += OneSignal_NotificationOpened;
            }
            finally
            {
                timeProfilerService.Stop(profileEvent);
            }
        }

        /// <summary>
        /// The notification is returned unchanged, so nothing here alters how it is shown.
        /// </summary>
        private Notification OneSignal_NotificationWillShow(Notification notification)
        {
            return notification;
        }

        private void OneSignal_NotificationOpened(NotificationOpenedResult result)
        {
            // The launch URL is attached when profiling starts. The finally block attaches
            // deepLinkValue when it stops: the parsed target's text on success, the exception's
            // debug string on failure, or null when the URL was empty or unsupported.
            var profileEvent = timeProfilerService.Start(typeof(OneSignalConfigurationService), nameof(OneSignal_NotificationOpened), result.notification.launchUrl);
            string deepLinkValue = null;

            try
            {
                // Empty or unsupported launch URLs are passed over, so a notification without a
                // deep link only gets profiled.
                if (!string.IsNullOrEmpty(result.notification.launchUrl) && deepLinkService.IsUrlSchemeSupported(result.notification.launchUrl))
                {
                    var target = deepLinkService.ParseDeepLink(result.notification.launchUrl);
                    // The returned task is not awaited, so the handler returns without waiting for
                    // the deep link to be applied.
                    appStateManager.SetDeepLinkAsync(target);
                    deepLinkValue = target.ToString();
                }
            }
            catch (InvalidDeepLinkException invalidDeepLinkException)
            {
                deepLinkValue = invalidDeepLinkException.ToDebugString();
                externalLoggingService.RecordHandledException(invalidDeepLinkException);

                // The alert is skipped when NavCoreMethods is null, but the exception is still
                // logged. The alert task itself is not awaited.
                if (appStateManager.NavCoreMethods != null)
                    appStateManager.NavCoreMethods.DisplayAlert("Invalid Deep Link", invalidDeepLinkException.Message, "OK");
            }
            catch (System.Exception ex)
            {
                // Any other exception is logged and its text recorded, with no alert.
                deepLinkValue = ex.ToDebugString();
                externalLoggingService.RecordHandledException(ex);
            }
            finally
            {
                timeProfilerService.Stop(profileEvent, deepLinkValue);
            }
        }

        public async Task PromptForNotificationsAsync()
        {
            // The user's answer to the prompt is awaited and then discarded.
            await OneSignal.Default.PromptForPushNotificationsWithUserResponse(false);
        }
    }
}
