/*
 * Shows alerts through the shared BasePageModel.Instance when one exists, and otherwise shows
 * nothing.
 */
using PriroNia.Common.Interfaces;
using PriroNia.PageModels;
using System.Threading.Tasks;

namespace PriroNia.Services
{
    public class DialogService : IDialogService
    {
        public async Task DisplayAlert(string title, string message, string cancel)
        {
            if (BasePageModel.Instance != null)
            {
                await BasePageModel.Instance.DisplayAlert(title, message, cancel);
            }
        }
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            // Without a page model the confirmation counts as declined and returns false with no
            // prompt shown.
            if (BasePageModel.Instance == null)
                return await Task.FromResult(false);

            return await BasePageModel.Instance.DisplayAlert(title, message, accept, cancel);
        }
    }
}
