// Stand-in for FreshMvvm's pages and navigation containers (FreshBaseContentPage, FreshNavigationContainer,
// FreshMasterDetailNavigationContainer): the FreshMvvm package is not served here. Plain Xamarin.Forms pages:
// FreshNavigationContainer is a NavigationPage that raises PageWasPopped on the model of each page leaving its
// stack (pop, pop to root, RemovePage); FreshMasterDetailNavigationContainer is a MasterDetailPage whose AddPage
// resolves a page model, wraps its page with CreateContainerPage and shows the first one added as Detail.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshBaseContentPage : ContentPage
    {
    }

    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page) : base(page)
        {
            ChildRemoved += (sender, e) => (e.Element as Page).GetModel()?.RaisePageWasPopped();
        }
    }

    public class FreshMasterDetailNavigationContainer : MasterDetailPage
    {
        /// <summary>The container page made for each page added, by title.</summary>
        public Dictionary<string, Page> Pages { get; } = new Dictionary<string, Page>();

        /// <summary>Builds the menu (Master) page; call before AddPage.</summary>
        public void Init(string menuTitle, string menuIcon = null)
        {
            CreateMenuPage(menuTitle, menuIcon);
        }

        public virtual void AddPage<T>(string title, object data = null) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            var container = CreateContainerPage(page);
            Pages.Add(title, container);
            if (Pages.Count == 1)
                Detail = container;
        }

        protected virtual Page CreateContainerPage(Page page) => new FreshNavigationContainer(page);

        /// <summary>The page a modal push shows: the page itself when it is a container, else CreateContainerPage's.</summary>
        internal Page CreateContainerPageSafe(Page page) =>
            page is NavigationPage || page is MasterDetailPage || page is FlyoutPage || page is TabbedPage ? page : CreateContainerPage(page);

        /// <summary>Default menu: the titles of the added pages; choosing one shows it as Detail.</summary>
        protected virtual void CreateMenuPage(string menuPageTitle, string menuIcon = null)
        {
            var menu = new ListView();
            menu.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem is string title && Pages.TryGetValue(title, out var container))
                {
                    Detail = container;
                    IsPresented = false;
                }
            };
            var menuPage = new ContentPage { Title = menuPageTitle ?? string.Empty, Content = menu };
            if (menuIcon != null)
                menuPage.IconImageSource = menuIcon;
            menuPage.Appearing += (sender, e) => menu.ItemsSource = Pages.Keys.ToList();
            Master = menuPage;
        }
    }
}
