// Stand-in for FreshMvvm's IPageModelCoreMethods / PageModelCoreMethods: the FreshMvvm package is not served here.
// Navigation goes through plain Xamarin.Forms:
// - a push or pop that is not modal uses the NavigationPage that holds the page model's page; a page held by none
//   (a popup, the flyout menu, a page already removed) uses the navigation the user sees: the top modal page that
//   is or holds a NavigationPage, else Application.Current.MainPage, looking through MasterDetail/Flyout details
//   and the current tab;
// - modal pushes and pops go through Application.Current.MainPage.Navigation; a modal page is wrapped in its own
//   FreshNavigationContainer (under a master-detail root, in the page the root's CreateContainerPage makes, as
//   FreshMvvm's FreshMasterDetailNavigationContainer.PushPage does), so pushes from it stay in it;
// - alerts are shown through the page model's page (Page.DisplayAlert), so the platform answers them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate);
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        private readonly Page currentPage;
        private readonly FreshBasePageModel currentPageModel;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            this.currentPage = currentPage ?? throw new ArgumentNullException(nameof(currentPage));
            currentPageModel = pageModel;
        }

        public Task DisplayAlert(string title, string message, string cancel) =>
            currentPage.DisplayAlert(title, message, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            currentPage.DisplayAlert(title, message, accept, cancel);

        public async Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            var page = FreshPageModelResolver.ResolvePageModel(data, pageModel, currentPageModel);
            if (modal)
            {
                var container = page is NavigationPage || page is MasterDetailPage || page is FlyoutPage || page is TabbedPage
                    ? page
                    : Application.Current?.MainPage is FreshMasterDetailNavigationContainer root
                        ? root.CreateContainerPageSafe(page)
                        : new FreshNavigationContainer(page);
                await AppNavigation().PushModalAsync(container, animate);
            }
            else
            {
                await Navigation().PushAsync(page, animate);
            }
        }

        public async Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
            {
                var popped = await AppNavigation().PopModalAsync(animate);
                var pages = popped is NavigationPage stack ? stack.Navigation.NavigationStack.ToList() : new List<Page> { popped };
                foreach (var page in pages)
                    page.GetModel()?.RaisePageWasPopped();
                return;
            }

            var navigation = Navigation();
            var poppedPage = await navigation.PopAsync(animate);
            if (!(navigation is FreshNavigationContainer))
                poppedPage.GetModel()?.RaisePageWasPopped();
        }

        public async Task PopToRoot(bool animate)
        {
            var navigation = Navigation();
            var removed = navigation.Navigation.NavigationStack.Skip(1).ToList();
            await navigation.PopToRootAsync(animate);
            if (!(navigation is FreshNavigationContainer))
                foreach (var page in removed)
                    page.GetModel()?.RaisePageWasPopped();
        }

        private static INavigation AppNavigation() =>
            Application.Current?.MainPage?.Navigation
            ?? throw new InvalidOperationException("There is no Application.Current.MainPage to navigate from.");

        private NavigationPage Navigation()
        {
            for (var element = currentPage.Parent; element != null; element = element.Parent)
                if (element is NavigationPage holder)
                    return holder;

            var mainPage = Application.Current?.MainPage;
            var shown = mainPage == null
                ? null
                : mainPage.Navigation.ModalStack.Reverse().Select(ShownNavigationIn).FirstOrDefault(n => n != null)
                  ?? ShownNavigationIn(mainPage);
            return shown ?? throw new InvalidOperationException(
                $"No NavigationPage holds {currentPage.GetType().Name} and none is shown.");
        }

        private static NavigationPage ShownNavigationIn(Page page)
        {
            while (page != null)
            {
                switch (page)
                {
                    case NavigationPage navigationPage:
                        return navigationPage;
                    case MasterDetailPage masterDetail:
                        page = masterDetail.Detail;
                        break;
                    case FlyoutPage flyout:
                        page = flyout.Detail;
                        break;
                    case TabbedPage tabbed:
                        page = tabbed.CurrentPage;
                        break;
                    default:
                        return null;
                }
            }
            return null;
        }
    }
}
