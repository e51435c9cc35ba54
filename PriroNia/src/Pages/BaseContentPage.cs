/*
 * Exposes a content page's binding context as a BasePageModel, through a direct cast.
 */
using PriroNia.PageModels;
using FreshMvvm;
using Xamarin.Forms;

namespace PriroNia.Pages
{
    public class BaseContentPage : FreshBaseContentPage, IBasePage
    {
        public BaseContentPage()
        {
        }

        /// <summary>
        /// Throws InvalidCastException if BindingContext holds any other type; a null context
        /// returns null.
        /// </summary>
        public BasePageModel BasePageModel => (BasePageModel)BindingContext;
    }
}
