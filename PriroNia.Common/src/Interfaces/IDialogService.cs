/*
 * Alert contract: the three-argument form only awaits dismissal, while the four-argument form
 * returns the user's accept or cancel choice as a bool.
 */
using System.Threading.Tasks;

namespace PriroNia.Common.Interfaces
{
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string cancel);

        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }
}
