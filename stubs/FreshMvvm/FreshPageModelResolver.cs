// Stand-in for FreshMvvm's FreshPageModelResolver: the FreshMvvm package is not served here. The page for a page
// model is found by name: the page model's full type name with "PageModel" replaced by "Page", looked up in the page
// model's assembly (PriroNia.PageModels.MarketsPageModel -> PriroNia.Pages.MarketsPage). Page models and pages are
// built through FreshIOC.Container (constructor injection).
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>() where T : FreshBasePageModel => ResolvePageModel<T>(null);

        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel =>
            ResolvePageModel(initData, FreshIOC.Container.Resolve<T>(), null);

        /// <summary>
        /// Builds the page for the page model and binds them: CurrentPage, CoreMethods and PreviousPageModel are set,
        /// Appearing/Disappearing are hooked, Init(initData) runs, then the page's BindingContext becomes the model.
        /// </summary>
        internal static Page ResolvePageModel(object initData, FreshBasePageModel pageModel, FreshBasePageModel previousPageModel)
        {
            var modelType = pageModel.GetType();
            var pageTypeName = modelType.FullName.Replace("PageModel", "Page");
            var pageType = modelType.Assembly.GetType(pageTypeName)
                ?? throw new InvalidOperationException(
                    $"No page {pageTypeName} in {modelType.Assembly.GetName().Name} for page model {modelType.FullName}.");
            if (!typeof(Page).IsAssignableFrom(pageType))
                throw new InvalidOperationException($"{pageTypeName} is not a Xamarin.Forms Page.");

            var page = (Page)FreshIOC.Container.Resolve(pageType);

            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.PreviousPageModel = previousPageModel;
            pageModel.WireEvents(page);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }
    }
}
