using PriroNia.DataStorage.Models;
using PriroNia.Models;
using FreshMvvm;
using EvsaVia.OblaDor.Realm;
using System;
using System.Threading.Tasks;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// Both methods take the calling page's IPageModelCoreMethods because navigation to MapViewPage
    /// runs through them. Pass the current page's instance, not IAppStateManager.NavCoreMethods,
    /// which may refer to a page that is no longer on top.
    /// </summary>
    public interface IMapViewHelper
    {
        /// <summary>
        /// The bool result tells the caller whether setup finished. Check it before relying on the
        /// map.
        /// </summary>
        Task<bool> SetupMapView(IPageModelCoreMethods coreMethods);

        /// <summary>
        /// This function is used to launch the <see cref="MapViewPage"/>.
        /// Because of how the <see cref="IAppStateManager"/> page offline content system works, this function will immediately attempt to navigate
        /// to the map view if a market is already set for the json repository in <see cref="AppStateManager.MapPageUrl"/>. If there is no current URL stored
        /// and we do have the <see cref="MarketInfoJson"/> then we seed the page content by setting <see cref="AppStateManager.MapPageUrl"/> but do not
        /// actually navigate.
        /// If there is no <see cref="MarketInfoJson"/> then we call <see cref="IDbContentConsumer.NavigateOrQueueAsync(string,MapRequestAction,EvsaVia.OblaDor.Realm.Showroom,Func{System.Threading.Tasks.Task})"/>
        /// and launch the <see cref="MapViewPage"/> with any jsonObject that was returned - in the case where there is a json object result available.
        /// </summary>
        /// <param name="coreMethods">The <see cref="IPageModelCoreMethods"/> for the current page so we can navigate to  the <see cref="MapViewPage"/>.</param>
        /// <param name="buyerMarket">The <see cref="BuyerMarket"/> of the current market.</param>
        /// <param name="action">The <see cref="MapRequestAction"/> for the map request.</param>
        /// <param name="showroom">The <see cref="Showroom"/> for the current showroom. This is only relevant if <see cref="action"/> is set to
        /// <see cref="MapRequestAction.CurrentEvent"/> action.</param>
        /// <param name="preNavigationTask">A function to execute before navigation occurs.</param>
        Task TryNavigateToMapView(IPageModelCoreMethods coreMethods, BuyerMarket buyerMarket, MapRequestAction action, Showroom showroom = null, Func<Task> preNavigationTask = null);
    }
}
