/*
 * Builds the app's master-detail shell: each container page is a FlyoutPage whose Detail wraps the
 * given page in a navigation container and whose flyout is the app flyout page model's page. It
 * registers itself with the app state manager as the flyout container whenever it builds a page or
 * the menu. It also lets callers open, close and query the flyout that is on screen, and it
 * recomputes that flyout's swipe gesture whenever the Detail gains or loses a child.
 */
using System.Linq;
using FreshMvvm;
using PriroNia.Controls;
using PriroNia.DataStorage.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Pages;
using PriroNia.ViewModels;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class MarketMasterDetailNavigationContainer : FreshMasterDetailNavigationContainer, IFlyoutContainer, INavigationPage
    {
        /// <summary>The flyout page on screen: the top modal one, else the root's (Detail).</summary>
        private FlyoutPage flyoutPage => Navigation.ModalStack.OfType<FlyoutPage>().LastOrDefault() ?? Detail as FlyoutPage;

        /// <summary>
        /// Assumes the visible flyout's Detail implements INavigationPage, as the
        /// BasicNavigationContainer built here does.
        /// </summary>
        public IBasePage CurrentPage => ((INavigationPage)flyoutPage.Detail).CurrentPage;

        protected override Page CreateContainerPage(Page page)
        {
            SetFlyoutContainer();
            var flyoutPage = new FlyoutPage();
            flyoutPage.Detail = new BasicNavigationContainer(page);
            flyoutPage.Flyout = FreshPageModelResolver.ResolvePageModel<AppFlyoutPageModel>();
            // Child changes on the Detail drive ChildrenChanged, which turns the swipe gesture on
            // or off.
            flyoutPage.Detail.ChildAdded += OnChildAdded;
            flyoutPage.Detail.ChildRemoved += OnChildRemoved;
            return flyoutPage;
        }

        protected override void CreateMenuPage(string menuPageTitle, string menuIcon = null)
        {
            SetFlyoutContainer();

            // THIS PAGE IS REQUIRED OR FLYOUT WILL NOT WORK
            // THE CONTENT ITSELF IS NOT SHOWN THOUGH
            Master = new NavigationPage(new ContentPage())
            {
                Title = menuPageTitle
            };
        }

        private void SetFlyoutContainer()
        {
            var appStateManager = FreshIOC.Container.Resolve<IAppStateManager>();
            appStateManager.FlyoutContainer = this;
        }

        public bool IsFlyoutOpen => flyoutPage.IsPresented;

        public void OpenFlyout()
        {
            if (flyoutPage != null)
            {
                flyoutPage.IsPresented = true;
                // The analytics event is recorded only when a flyout page was found and opened.
                FreshIOC.Container.Resolve<IAnalyticsService>().TrackScreenNavigation("hamburger menu");
            }
        }

        public void CloseFlyout()
        {
            // Clears the container's own presented flag as well as that of the flyout on screen.
            IsPresented = false;

            if (flyoutPage != null)
            {
                flyoutPage.IsPresented = false;
            }
        }

        void OnChildAdded(object sender, ElementEventArgs e)
        {
            ChildrenChanged();
        }

        void OnChildRemoved(object sender, ElementEventArgs e)
        {
            ChildrenChanged();
        }

        void ChildrenChanged()
        {
            if (flyoutPage != null)
            {
                // The gesture is on only when the Detail holds exactly one page and that page is a
                // MarketsPage; deeper stacks or other root pages turn it off. The flyout is looked
                // up again here, so it may be a modal one rather than the one whose Detail raised
                // the event.
                if (flyoutPage.Detail?.Navigation.NavigationStack.Count == 1)
                {
                    flyoutPage.IsGestureEnabled = flyoutPage.Detail?.Navigation.NavigationStack[0] is MarketsPage;
                }
                else
                {
                    flyoutPage.IsGestureEnabled = false;
                }
            }
        }
    }
}
