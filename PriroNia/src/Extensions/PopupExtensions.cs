using FreshMvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Threading.Tasks;

namespace PriroNia.Extensions
{
    /// <summary>
    /// Popup navigation for page models: the page is resolved by FreshMvvm's naming convention and
    /// shown on Rg.Plugins.Popup's popup stack. A popped popup's page model gets PageWasPopped, as
    /// a popped page does.
    /// </summary>
    public static class PopupExtensions
    {
        /// <summary>
        /// Resolves T's page with data passed to Init and pushes it onto the popup stack.
        /// </summary>
        public static async Task PushPopupPageModel<T>(this IPageModelCoreMethods pageModelCoreMethods, object data = null, bool animate = true)
            where T : FreshBasePageModel
        {
            var page = (PopupPage)FreshPageModelResolver.ResolvePageModel<T>(data);

            await PopupNavigation.Instance.PushAsync(page, animate);
        }

        /// <summary>
        /// Pops the top popup. An empty popup stack throws RGPopupStackInvalidException.
        /// </summary>
        public static async Task PopPopupPageModel(this IPageModelCoreMethods pageModelCoreMethods, bool isAnimated = true)
        {
            var page = PopupNavigation.Instance.PopupStack.LastOrDefault();

            await PopupNavigation.Instance.PopAsync(isAnimated);

            (page?.BindingContext as FreshBasePageModel)?.RaisePageWasPopped();
        }

        /// <summary>
        /// True while the page model's page is on the popup stack.
        /// </summary>
        public static bool HasPopupPageOpen(this IPageModelCoreMethods pageModelCoreMethods, FreshBasePageModel pageModel)
        {
            return PopupNavigation.Instance.PopupStack.Any(page => page.BindingContext == pageModel);
        }

        /// <summary>
        /// Pops every popup. An empty popup stack throws RGPopupStackInvalidException.
        /// </summary>
        public static async Task PopAllPopups(this IPageModelCoreMethods pageModelCoreMethods)
        {
            var pages = PopupNavigation.Instance.PopupStack.ToList();

            await PopupNavigation.Instance.PopAllAsync();

            foreach (var page in pages)
                (page.BindingContext as FreshBasePageModel)?.RaisePageWasPopped();
        }
    }
}
