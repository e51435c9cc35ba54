/*
 * Implements IAppServices without any user interface. Alerts complete at once and show nothing,
 * the two-button alert always returns false, and CloseApplication has no effect.
 */
using System.Threading.Tasks;
using PriroNia.Common.Interfaces;

namespace PriroNia.Services
{
    public class PlaceholderAppService : IAppServices
    {
        public Task DisplayAlert(string title, string message, string cancel)
        {
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return Task.FromResult(false);
        }

        public void CloseApplication()
        {
            // intentionally empty
        }
    }
}
