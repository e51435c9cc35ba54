/*
 * Holds app-wide state that pages and services share: the signed-in user and its change
 * notification, the current market, navigation hooks for the flyout, tabs and page models, a
 * session id, and app and device version strings. Deep links are handed straight to the top page's
 * model when one exists. Otherwise they are stored until TryPopDeepLink takes them. A request to
 * focus the brand directory search works the same way: if the view has not registered yet, the
 * request is remembered and carried out when the BrandDirectoryView setter receives a view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using PriroNia.Models;
using PriroNia.Controls.MapView;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.PageModels;
using PriroNia.Pages;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
using FreshMvvm;

namespace PriroNia.Services
{
    /// <summary>
    /// A class for top-level app state like the user that is signed in.
    /// </summary>
    public class AppStateManager : IAppStateManager
    {
        /// <summary>
        /// Guards the read-and-clear in TryPopDeepLink so one pending deep link is handed out at
        /// most once.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Pending focus request. NavigateToBrandDirectory sets it while no view is registered, and
        /// the BrandDirectoryView setter consumes it.
        /// </summary>
        private bool shouldNavigateToBrandDirectoryWithSearch = false;
        private IBrandDirectoryView brandDirectoryView = null;
        /// <summary>
        /// Stays null until SessionId is first read, then keeps that value for the life of this
        /// instance.
        /// </summary>
        private string sessionId;

        /// <summary>
        /// Only one deep link is held at a time. A later SetDeepLinkAsync that also cannot deliver
        /// overwrites an earlier one.
        /// </summary>
        private DeepLinkNavigationTarget deepLinkNavigationTarget;

        public User CurrentSignedInUser { get; private set; }

        public AsyncEventHandler<User> CurrentSignedInUserChanged { get; set; }

        public AsyncEventHandler<bool> UserDeauthenticatingAsync { get; set; }
        /// <summary>
        /// Passes true as the event argument and does nothing when no handler is assigned.
        /// </summary>
        public async Task InvokeUserDeauthenticatingAsync()
        {
            if (UserDeauthenticatingAsync != null)
            {
                await UserDeauthenticatingAsync(this, true);
            }
        }

        public IFlyoutContainer FlyoutContainer { get; set; }

        public ITabbedViewManager TabbedViewManager { get; set; }

        public IPageModelCoreMethods NavCoreMethods { get; set; }

        public IBrandDirectoryView BrandDirectoryView
        {
            get => brandDirectoryView;
            // The deferred focus is applied only when a non-null view arrives. Assigning null
            // stores null and leaves the request pending.
            set
            {
                brandDirectoryView = value;
                if (shouldNavigateToBrandDirectoryWithSearch)
                {
                    if (brandDirectoryView != null)
                    {
                        // The flag is cleared before focusing, so assigning the view again later
                        // does not refocus the search entry.
                        shouldNavigateToBrandDirectoryWithSearch = false;
                        brandDirectoryView.SetFocusToSearchEntry();
                    }
                }
            }
        }

        public void NavigateToBrandDirectory(bool shouldLaunchWithSearch)
        {
            // Switches tabs first. When TabbedViewManager is not set, the tab switch is skipped
            // but the focus logic below still runs.
            TabbedViewManager?.SetSelectedTabIndex(TabbedViewIndices.BrandDirectoryViewIndex);

            // With no view yet, the latest request overwrites any pending one. Calling with false
            // cancels an earlier pending search focus.
            if (BrandDirectoryView == null)
            {
                shouldNavigateToBrandDirectoryWithSearch = shouldLaunchWithSearch;
            }
            
            if (BrandDirectoryView != null && shouldLaunchWithSearch)
            {
                BrandDirectoryView.SetFocusToSearchEntry();
            }
        }

        public MapControl MapControl { get; set; }

        /// <summary>
        /// A non-null market copies its name and channel, plus season and dates from its Market.
        /// Null clears all five values together.
        /// </summary>
        public void SetCurrentMarket(BuyerMarket buyerMarket)
        {
            if (buyerMarket != null)
            {
                CurrentMarketName = buyerMarket.Name;
                CurrentMarketChannelName = buyerMarket.ChannelName;
                CurrentMarketSeason = buyerMarket.Market.Season;
                CurrentMarketFromDate = buyerMarket.Market.FromDate;
                CurrentMarketToDate = buyerMarket.Market.ToDate;
            }
            else
            {
                CurrentMarketName = null;
                CurrentMarketChannelName = null;
                CurrentMarketSeason = null;
                CurrentMarketFromDate = null;
                CurrentMarketToDate = null;
            }
        }

        public string CurrentMarketName { get; private set; }

        public string CurrentMarketChannelName { get; private set; }

        public string CurrentMarketSeason { get; private set; }

        public DateTimeOffset? CurrentMarketFromDate { get; private set; }

        public DateTimeOffset? CurrentMarketToDate { get; private set; }

        public List<BasePageModel> CurrentShowroomDetailsNavigation { get; set; }

        /// <summary>
        /// Gets the session ID.
        /// </summary>
        /// <value>An alphanumeric string 8 characters long ([A-Za-z0-9]{8}) that is created the first time this value is requested in the lifetime of the app.</value>
        public string SessionId
        {
            // Generated on the first read and then reused, so every caller sees the same
            // 8-character id.
            get
            {
                if (sessionId == null)
                {
                    sessionId = StringHelper.GetRandomAlphaNumericString(8);
                }
                return sessionId;
            }
        }

        public string AppVersion
        {
            get
            {
                //e.g., "v4.5.0.1864";
                var version = VersionTracking.CurrentVersion;
                var build = VersionTracking.CurrentBuild;
                // For example, version "4.5.0" with build "1864" gives "v4.5.0.1864".
                return $"v{version}.{build}";
            }
        }

        public string PlatformName
        {
            get => $"{DeviceInfo.Platform}";  // e.g., "iOS"
        }

        public string PlatformVersion
        {
            get => DeviceInfo.VersionString;  // e.g., "9.97.10188.9000"
        }

        public int ScreenHeight { get; set; }

        public int ScreenWidth { get; set; }

        /// <summary>
        /// Gets or sets whether to simulate the location of the currently logged in user.
        /// </summary>
        public bool? SimulateUserLocation { get; set; } = null;

        public bool HasDiskSpaceLowAlertBeenAcknowledged { get; set; }

        /// <summary>
        /// Set the particular user that we are currently signed into our app.
        /// </summary>
        /// <param name="newSignedInUser">The User object for the user that is signing into our app, or null if there is no user.</param>
        public async Task SetCurrentSignedInUserAsync(User newSignedInUser)
        {
            // No change when both users are null or the new user Equals the current one, so
            // signing in the same user twice raises CurrentSignedInUserChanged only once.
            if (CurrentSignedInUser == null && newSignedInUser == null || (newSignedInUser != null && CurrentSignedInUser != null && newSignedInUser.Equals(CurrentSignedInUser)))
            {
                return;
            }

            CurrentSignedInUser = newSignedInUser;

            if (CurrentSignedInUserChanged != null)
            {
                await CurrentSignedInUserChanged(this, CurrentSignedInUser);
            }
        }

        /// <summary>
        /// Casts the main page, so a MainPage that does not implement INavigationPage throws
        /// InvalidCastException from here and from CurrentTopPage.
        /// </summary>
        private INavigationPage NavigationPage => (INavigationPage)Application.Current.MainPage;

        public IBasePage CurrentTopPage => NavigationPage.CurrentPage;

        /// <summary>
        /// A null link, or a call made before NavCoreMethods is set, returns without storing
        /// anything, so that link is dropped.
        /// </summary>
        public async Task SetDeepLinkAsync(DeepLinkNavigationTarget deepLink)
        {
            if (deepLink == null)
            {
                return;
            }

            if (NavCoreMethods == null)
            {
                return;
            }

            if (Application.Current.MainPage != null)
            {
                var topPage = CurrentTopPage;

                if (topPage != null)
                {
                    // Delivered to the top page's model right away and not stored.
                    await topPage.BasePageModel.TryDeepLinkNavigationAsync(deepLink);
                }
                else
                {
                    // With no top page, the link is kept for a later TryPopDeepLink.
                    deepLinkNavigationTarget = deepLink;
                }
            }
            else
            {
                deepLinkNavigationTarget = deepLink;
            }
        }

        /// <summary>
        /// Returns the pending link, or null if none is pending, and clears it so each stored link
        /// is consumed once.
        /// </summary>
        public DeepLinkNavigationTarget TryPopDeepLink()
        {
            lock (lockObject)
            {
                var deepLink = deepLinkNavigationTarget;
                deepLinkNavigationTarget = null;
                return deepLink;
            }
        }
    }
}
