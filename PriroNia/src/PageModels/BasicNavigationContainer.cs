/*
 * Adapts a FreshMvvm navigation container to INavigationPage; its current page must implement
 * IBasePage, or the explicit cast throws.
 */
using FreshMvvm;
using PriroNia.Pages;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared;
using Xamarin.Forms;

namespace PriroNia.PageModels
{
    public class BasicNavigationContainer : FreshNavigationContainer, INavigationPage
    {
        IBasePage INavigationPage.CurrentPage => (IBasePage)CurrentPage;

        public BasicNavigationContainer(Page page) : base(page)
        {
        }
    }
}
