/*
 * Contract with a single method that hides the keyboard.
 */
namespace PriroNia.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
