using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
using PriroNia.Controls.MapView;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Models;
using PriroNia.PageModels;
using PriroNia.Pages;

namespace PriroNia.Interfaces
{
    /// <summary>
    /// This interface is used to track global application state.
    /// </summary>
    public interface IAppStateManager
    {
        /// <summary>
        /// Gets the current signed in user, this user *must* match the user on Portal Core or device sync 
        /// and anything else that requires authentication will go sideways.
        /// </summary>
        User CurrentSignedInUser { get; }

        /// <summary>
        /// This event is raised when the <see cref="CurrentSignedInUser"/> has changed.
        /// </summary>
        AsyncEventHandler<User> CurrentSignedInUserChanged { get; set; }

        /// <summary>
        /// This property is used to communicate open/close requests for the flyout view at the app level.
        /// Checkout the link below for background on the implementation:
        /// https://www.sharpnado.com/sharp-flyup-flyout-drawer-accoridan-view/
        /// </summary>
        IFlyoutContainer FlyoutContainer { get; set; }

        /// <summary>
        /// The tabbed view manager, allows hiding/showing certain pages in the nav bar.
        /// </summary>
        ITabbedViewManager TabbedViewManager { get; set; }

        /// <summary>
        /// This property can be used to get the current <see cref="FreshMvvm.IPageModelCoreMethods"/>, it is likely to
        /// be out of date since it is a reference to the page when the page was created.
        /// </summary>
        FreshMvvm.IPageModelCoreMethods NavCoreMethods { get; set; }

        /// <summary>
        /// May be unset when no directory page exists yet. NavigateToBrandDirectory's comment
        /// covers that case.
        /// </summary>
        IBrandDirectoryView BrandDirectoryView { get; set; }

        /// <summary>
        /// Sets up the <see cref="BrandDirectoryView"/> with the initial search filter, assumes the directory page exists.
        /// If this does not exist, that is likely because we do not have the market info yet (i.e. no location or business event ID).
        /// We then set initial market info by sending the <see cref="ShouldLaunchInSearchModeEvent"/> event with the
        /// boolean value.
        /// </summary>
        /// <param name="shouldLaunchWithSearch"></param>
        void NavigateToBrandDirectory(bool shouldLaunchWithSearch);

        /// <summary>
        /// The MapControl that is by the MapViewPage, the widget  rendering the market map. This is consumed by the control factories
        /// to construct LocationOne controls and render them on the MapViewPage.
        /// </summary>
		MapControl MapControl { get; set; }

        #region Market Info

        /// <summary>
        /// The current market name, this is cached for ease of access to support analytics scenarios where we only
        /// need the one piece of data and not the entire <see cref="BuyerMarket"/>.
        /// </summary>
        string CurrentMarketName { get; }

        /// <summary>
        /// The current market channel name, this is cached for ease of access to support analytics scenarios where we only
        /// need the one piece of data and not the entire <see cref="BuyerMarket"/>.
        /// </summary>
        string CurrentMarketChannelName { get; }

        /// <summary>
        /// The current market season, this is cached for ease of access to support analytics scenarios where we only
        /// need the one piece of data and not the entire <see cref="BuyerMarket"/>.
        /// </summary>
        string CurrentMarketSeason { get; }

        /// <summary>
        /// The current market from date, this is cached for ease of access to present market info within the app.
        /// </summary>
        DateTimeOffset? CurrentMarketFromDate { get; }

		/// <summary>
		/// The current market to date, this is cached for ease of access to present market info within the app.
		/// </summary>
		DateTimeOffset? CurrentMarketToDate { get; }

		/// <summary>
		/// Used to set basic market info on application state manager to support analytics and other scenarios without having
		/// to query for the full buyer market record. If a <see cref="BuyerMarket"/> currently set is different from the
		/// <see cref="buyerMarket"/>, then the info here will overwrite that.
		/// </summary>
		/// <param name="buyerMarket"><see cref="BuyerMarket"/>The market info with <see cref="BuyerMarket"/> linked entities.</param>
		void SetCurrentMarket(BuyerMarket buyerMarket);

		#endregion
		/// <summary>
		/// The current navigation stack, this is set when a user clicks the brand tile in the <see cref="ShowroomDetailsPage"/>.
		/// This is used within the <see cref="RelatedBrandShowroomPageModel"/> to pop the related brand navigation when swiping
		/// horizontally in the carousel to view different showrooms.
		/// </summary>
		List<BasePageModel> CurrentShowroomDetailsNavigation { get; set; }

		/// <summary>
		/// The version of the running app as a string. This interface fixes no format, so parse it
		/// only where the implementation's format is known.
		/// </summary>
		string AppVersion { get; }

		/// <summary>
		/// The platform name as a string. Compare it with the exact text the implementation
		/// produces.
		/// </summary>
		string PlatformName { get; }

		/// <summary>
		/// The operating system version as a string. It is read-only here, like AppVersion and
		/// PlatformName.
		/// </summary>
		string PlatformVersion { get; }

        /// <summary>
        /// The analytics session ID
        /// </summary>
        string SessionId { get; }

        /// <summary>
        /// The current screen height in dips
        /// </summary>
        int ScreenHeight { get; set; }

        /// <summary>
        /// The current screen width in dips
        /// </summary>
        int ScreenWidth { get; set; }

        /// <summary>
        /// If not null, the app should use a simulated external gps coordinate for locating the user on an equipped velviza
        /// event.
        /// </summary>
        bool? SimulateUserLocation { get; set; }

        /// <summary>
        /// Indicates whether or not the user has acknowledged the low disk space alert.
        /// </summary>
        bool HasDiskSpaceLowAlertBeenAcknowledged { get; set; }

        /// <summary>
        /// This function is used to set the <see cref="CurrentSignedInUser"/>.
        /// In addition to setting the authenticated user property, this function will _also_ take the actions being taken within the
        /// <see cref="AppStateManager"/>'s <see cref="CurrentSignedInUserChanged"/> event handler
        /// so that any consumers should _not_ expect to have other things set for them beyond the authenticated user value.
        /// </summary>
        /// <param name="user">The user to set as the current user, this would be the result of authentication in all regards.</param>
        Task SetCurrentSignedInUserAsync(User user);

        /// <summary>
        /// Get-only and typed as IBasePage, so only pages that implement IBasePage can be returned.
        /// Unlike NavCoreMethods, callers cannot set it.
        /// </summary>
        IBasePage CurrentTopPage { get; }

		/// <summary>
		/// We can execute an app link when the app is closed down. This method is used to set the deep link that will eventually be executed
		/// once the app is authenticated. This method does _not_ execute the deep link, it simply queues it up to be executed with a call to
		/// <see cref="TryPopDeepLink"/> when the authentication completes.
		/// </summary>
		/// <param name="deepLinkNavigationTarget">The <see cref="DeepLinkNavigationTarget"/> to set for later execution.</param>
		/// <returns>An awaitable task.</returns>
		Task SetDeepLinkAsync(DeepLinkNavigationTarget deepLinkNavigationTarget);

		/// <summary>
		/// We can execute an app link when the app is closed down. This method is used to try to pop a deep link to navigate to
		/// _after_ authentication has completed.
		/// </summary>
		/// <returns>Any stored <see cref="DeepLinkNavigationTarget"/>, or <c>null</c> if no deep link was previously set.</returns>
		DeepLinkNavigationTarget TryPopDeepLink();

        /// <summary>
        /// This is a settable delegate property, not an event. Assigning with = replaces every
        /// handler already attached; use += to add one. The same holds for
        /// CurrentSignedInUserChanged.
        /// </summary>
        AsyncEventHandler<bool> UserDeauthenticatingAsync { get; set; }

        /// <summary>
        /// Returns a Task so callers can await the deauthentication handlers before going on with
        /// sign-out.
        /// </summary>
        Task InvokeUserDeauthenticatingAsync();
    }
}
