using System.Linq;
using PriroNia.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Headless;

namespace PriroNia.Droid.Renderers
{
    public class DroidKeyboardHelper : IKeyboardHelper
    {
        /// <summary>
        /// The soft keyboard belongs to the focused view, so taking the focus away hides it.
        /// </summary>
        public void HideKeyboard()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var focused = (Screen.CurrentPage as Element)?.Descendants()
                    .OfType<VisualElement>()
                    .FirstOrDefault(view => view.IsFocused);
                focused?.Unfocus();
            });
        }
    }
}
