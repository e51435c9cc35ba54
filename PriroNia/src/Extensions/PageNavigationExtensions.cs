/*
 * Navigation helpers that work on the navigation container shown as the detail of the flyout
 * stored under "markets" in the MarketMasterDetailNavigationContainer main page. One pushes a page
 * model and slips a second page beneath it, one removes the page just above a given page model,
 * and one counts the stack. If any link in that lookup fails to match, they do nothing, return
 * null or return zero.
 */
using FreshMvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FreshNavigationContainer = FreshMvvm.FreshNavigationContainer;

namespace PriroNia.Extensions
{
    public static class PageNavigationExtensions
    {
        public static async Task PushPageModelWithPreviousView<T, S>(this IPageModelCoreMethods pageModelCoreMethods, object? tData = null, object? sData = null, bool animate = true)
        where T : FreshBasePageModel
        where S : FreshBasePageModel
        {
            FlyoutPage? flyout = (Application.Current.MainPage as PriroNia.PageModels.MarketMasterDetailNavigationContainer)?.Pages["markets"] as FlyoutPage;
            Page? view = flyout?.Detail;
            FreshNavigationContainer? navigationContainer = view as FreshNavigationContainer;

            // Pushed non-modally through the core methods; T's model is then read back from the
            // container's top page, so T must be on top once the push completes.
            await pageModelCoreMethods.PushPageModel<T>(tData, false, animate);
            T? tModel = (navigationContainer as NavigationPage)?.CurrentPage.BindingContext as T;

            if (tModel != null)
            {
                Page? page = FreshPageModelResolver.ResolvePageModel<S>(sData);
                if (page != null)
                {
                    // Places S's page directly under T's so back navigation goes to S; for
                    // example, [A, T] becomes [A, S, T].
                    navigationContainer?.Navigation.InsertPageBefore(page, tModel.CurrentPage);
                }
            }
        }

        public static Page? RemovePagesAfterPageModel<T>(this IPageModelCoreMethods pageModelCoreMethods)
            where T : FreshBasePageModel
        {
            FlyoutPage? flyout = (Application.Current.MainPage as PriroNia.PageModels.MarketMasterDetailNavigationContainer)?.Pages["markets"] as FlyoutPage;
            Page? view = flyout?.Detail;
            FreshNavigationContainer? navigationContainer = view as FreshNavigationContainer;
            IReadOnlyList<Page>? navigationStack = navigationContainer?.Navigation.NavigationStack;
            // Matches the lowest page in the stack whose binding context is a T.
            Page? page = navigationStack?.Where(x => x.BindingContext as T != null).FirstOrDefault();

            if (page != null && navigationStack != null)
            {
                List<Page>? navList = navigationStack.ToList();
                var pageIndex = navList.IndexOf(page) + 1;
                // Removes only the single page directly above the match; for example, [A, T, B, C]
                // gives a pageIndex of 2, B is removed, and the stack becomes [A, T, C]. The
                // matched page is returned, or null when none is bound to T.
                if (navigationStack.ToList().Count() > pageIndex)
                {
                    navigationContainer?.Navigation.RemovePage(navigationContainer?.Navigation.NavigationStack[pageIndex]);
                }
            }

            return page;
        }

        public static int NavigationStackCount(this IPageModelCoreMethods pageModelCoreMethods)
        {
            FlyoutPage? flyout = (Application.Current.MainPage as PriroNia.PageModels.MarketMasterDetailNavigationContainer)?.Pages["markets"] as FlyoutPage;
            Page? view = flyout?.Detail;
            FreshNavigationContainer? navigationContainer = view as FreshNavigationContainer;
            IReadOnlyList<Page>? navigationStack = navigationContainer?.Navigation.NavigationStack;

            if (navigationStack == null)
            {
                // Zero also covers a main page, flyout or container that doesn't match.
                return 0;
            }

            return navigationStack.Count;
        }
    }
}
