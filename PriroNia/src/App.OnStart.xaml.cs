/*
 * Builds the root UI at start: a tab gateway navigation container around a fading navigation page,
 * shown through a TabGatewayPage that becomes MainPage.
 */
using FreshMvvm;
using PriroNia.PageModels;
using Xamarin.Forms;

namespace PriroNia
{
    public partial class App : Application
    {
        protected override void OnStart()
        {
            var navContainer =
                new TabGatewayNavigationContainer<TabGatewayPageModel>(new FadeContainerNavigationPage());
            var mainPage = new TabGatewayPage(navContainer);
            MainPage = mainPage;
        }
    }
}
