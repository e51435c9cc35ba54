using System.Threading.Tasks;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// This interface is used to take new install specific push notification actions.
    /// </summary>
    public interface INotificationConfigService
    {
        /// <summary>
        /// Initializes the propmt for push notification. This should be called at app start up and only once.
        /// </summary>
        /// <param name="appId">OneSignal App Id.</param>
        void Initialize(string appId);

        /// <summary>
        /// Prompts the user for push notifications.
        /// </summary>
        Task PromptForNotificationsAsync();
    }
}
