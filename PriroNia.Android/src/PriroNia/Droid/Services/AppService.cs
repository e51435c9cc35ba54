using PriroNia.Common.Interfaces;

namespace PriroNia.Droid.Services
{
    public class AppService : IAppServices
    {
        /// <summary>
        /// Finishes the app's activity; as the task's root it ends the app.
        /// </summary>
        public void CloseApplication()
        {
            Xamarin.Essentials.Platform.CurrentActivity?.Finish();
        }
    }
}
