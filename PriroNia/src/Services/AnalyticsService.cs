/*
 * Sends user identity, events and screen views to the segment service, each enriched with a shared
 * set of context properties. Every send starts from GetBaseProps, which adds the app session id
 * and, for logged-in users, the current market from app state. Each tracking method then adds
 * screen, market, brand or showroom details before calling segmentService. TrackUserIdentity
 * stores CurrentUser, and every later call reads its AppUserId through GetUserId. Market details
 * go through AddMarketTracking, which also decides for several methods whether anything is sent at
 * all.
 */
using System;
using System.Collections.Generic;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Constants;
using PriroNia.Constants;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using PriroNia.Models;
using AppSettings = PriroNia.Common.Interfaces.IAppSettings;
using User = PriroNia.Common.Models.User;

namespace PriroNia.Services {
    /// <summary>
    /// Implements IAnalyticsService by building property dictionaries and passing them to the
    /// segment service; CurrentUser is its only mutable state.
    /// </summary>
    public class AnalyticsService : PriroNia.DataStorage.Interfaces.IAnalyticsService {

        /// <summary>
        /// Last user sent through TrackUserIdentity; null until the first call, and while null
        /// GetUserId falls back to AnalyticsConstants.NotSetUserId.
        /// </summary>
        public User CurrentUser { get; private set; }
        /// <summary>
        /// Used in place of a null user in TrackUserIdentity, so clearing the user identifies with
        /// an empty AppUserId and empty traits, and later events carry an empty user id instead of
        /// the not-set id.
        /// </summary>
        private readonly User AnonymousUserWithoutId = new User {
            AppUserId = string.Empty,
            FirstName = string.Empty,
            LastName = string.Empty,
            Email = string.Empty,
            IsAnonymous = true,
            AutoLogin = false
        };

        private readonly IAppStateManager appStateManager;
        private readonly AppSettings appSettings;
        private readonly IDataService dataService;
        private readonly ISegmentService segmentService;

        public AnalyticsService(IAppStateManager appStateManager, AppSettings appSettings, ISegmentService segmentService, IDataService dataService) {
            this.appStateManager = appStateManager;
            this.appSettings = appSettings;
            this.segmentService = segmentService;
            this.dataService = dataService;
        }

        /// <summary>
        /// Sends an identify call only when the given user differs from CurrentUser according to
        /// User.Equals, so repeating the same user sends nothing; a null user is replaced by the
        /// anonymous user above.
        /// </summary>
        public void TrackUserIdentity(User user) {
            if (user == null) user = AnonymousUserWithoutId;

            if (!user.Equals(CurrentUser)) {
                // Traits start from the base props, so they also carry the session id and, when
                // logged in, the current market.
                var traits = GetBaseProps();
                traits.Add(AnalyticsUserPropNames.AppId, appSettings.AppId);
                traits.Add(AnalyticsUserPropNames.AppVersion, appStateManager.AppVersion);
                traits.Add(AnalyticsUserPropNames.Platform, appStateManager.PlatformName);
                traits.Add(AnalyticsUserPropNames.PlatformName, appStateManager.PlatformVersion);
                traits.Add(AnalyticsUserPropNames.AppUserId, user.AppUserId);
                traits.Add(AnalyticsUserPropNames.FirstName, user.FirstName);
                traits.Add(AnalyticsUserPropNames.LastName, user.LastName);
                traits.Add(AnalyticsUserPropNames.Email, user.Email);
                traits.Add(AnalyticsUserPropNames.AutoLogin, user.AutoLogin);
                // CurrentUser is updated before Identify, and from here on GetUserId returns this
                // user's AppUserId for every event.
                CurrentUser = user;
                segmentService.Identify(CurrentUser.AppUserId, traits);
            }
        }

        /// <summary>
        /// Sends one registered markets event holding, for each channel, the event code of the
        /// registered market with the latest ToDate. For example, two markets on channel A with
        /// ToDate 10 and 20 yield the property A set to the second market's event code; nothing is
        /// sent when no market qualifies.
        /// </summary>
        public void TrackUserMarketRegistrations(string screenContext, IList<BuyerMarket> registeredMarkets) {
            var registeredMarketPropertiesByChannelName = new Dictionary<string, RegisteredMarketProperties>();
            foreach (var buyerMarket in registeredMarkets) {
                // Entries without a user registration, a market, a channel short name or an event
                // code are skipped, since the channel name becomes the key and the event code the
                // sent value.
                if (buyerMarket.UserRegistration != null && buyerMarket.Market != null
                    && buyerMarket.Market.ChannelShortName != null && buyerMarket.Market.EventCode != null) {
                    var registrationProps = new RegisteredMarketProperties(
                        buyerMarket.Market.ChannelShortName,
                        buyerMarket.Market.EventCode,
                        buyerMarket.Market.ToDate);

                    if (registeredMarketPropertiesByChannelName.ContainsKey(buyerMarket.Market.ChannelShortName)) {
                        var existingProps = registeredMarketPropertiesByChannelName[buyerMarket.Market.ChannelShortName];
                        // The comparison uses >=, so on an equal ToDate the market later in the
                        // list replaces the earlier one.
                        if (buyerMarket.Market.ToDate >= existingProps.ToDate) {
                            registeredMarketPropertiesByChannelName[buyerMarket.Market.ChannelShortName] =
                                registrationProps;
                        }
                    }
                    else {
                        registeredMarketPropertiesByChannelName.Add(buyerMarket.Market.ChannelShortName, registrationProps);
                    }
                }
            }

            if (registeredMarketPropertiesByChannelName.Count > 0) {
                var props = new Dictionary<string, object>();
                foreach (var registeredMarketProps in registeredMarketPropertiesByChannelName) {
                    // Each channel short name becomes a property key; TrackEvent merges these into
                    // the base props with Dictionary.Add, so a channel name equal to a base prop
                    // key throws ArgumentException.
                    props.Add(registeredMarketProps.Value.ChannelShortName, registeredMarketProps.Value.EventCode);
                }

                const string eventName = "registered markets";
                TrackEvent(screenContext, eventName, props);
            }
        }

        /// <summary>
        /// Unlike the two-string overload below, the first argument here is the event name and no
        /// screen property is added; Add throws if eventPropName matches a base prop key.
        /// </summary>
        public void TrackEvent(string eventName, string eventPropName, string eventPropValue) {
            var dict = GetBaseProps();
            dict.Add(eventPropName, eventPropValue);
            segmentService.Track(GetUserId(), eventName, dict);
        }

        public void TrackEvent(string eventName) {
            segmentService.Track(GetUserId(), eventName, GetBaseProps());
        }

        /// <summary>
        /// The screen name is added as the Screen property only when it is not null.
        /// </summary>
        public void TrackEvent(string screenName, string eventName) {
            segmentService.Track(GetUserId(), eventName, GetBaseProps(AnalyticsUserPropNames.Screen, screenName));
        }

        /// <summary>
        /// Caller props are merged into the base and screen props; a key already present, such as
        /// the session id or a market key, makes Dictionary.Add throw.
        /// </summary>
        public void TrackEvent(string screenName, string eventName, Dictionary<string, object> eventProps) {
            var contextProps = GetBaseProps(AnalyticsUserPropNames.Screen, screenName);
            if (eventProps != null) {
                foreach (var prop in eventProps) {
                    contextProps.Add(prop.Key, prop.Value);
                }
            }

            segmentService.Track(GetUserId(), eventName, contextProps);
        }

        public void TrackEvent(string screenName, string eventName, string eventPropName, string eventPropValue) {
            var dict = GetBaseProps(AnalyticsUserPropNames.Screen, screenName);
            dict.Add(eventPropName, eventPropValue);
            segmentService.Track(GetUserId(), eventName, dict);
        }

        /// <summary>
        /// Events missing either name are dropped without sending; the props overload is used only
        /// when EventProps is set.
        /// </summary>
        public void TrackEvent(AnalyticsEvent analyticsEvent) {
            if (analyticsEvent.EventName == null || analyticsEvent.ScreenName == null)
                return;

            if (analyticsEvent.EventProps != null)
                TrackEvent(analyticsEvent.ScreenName, analyticsEvent.EventName, analyticsEvent.EventProps);
            else
                TrackEvent(analyticsEvent.ScreenName, analyticsEvent.EventName);
        }

        /// <summary>
        /// Sent only when AddMarketTracking accepts the buyer's market, that is when logged in and
        /// the market has a name and channel. If app state already put a current market into the
        /// base props, those keys are kept and the buyer market's values are not written.
        /// </summary>
        public void TrackMarketEvent(string screenName, string eventName, BuyerMarket buyerMarket) {
            var contextProps = GetBaseProps(AnalyticsUserPropNames.Screen, screenName);
            if (AddMarketTracking(contextProps, buyerMarket.Market)) {
                segmentService.Track(GetUserId(), eventName, contextProps);
            }
        }

        /// <summary>
        /// The category comes from the screen name, and the props carry only the base session and
        /// current market details.
        /// </summary>
        public void TrackScreenNavigation(string screenName) {
            var category = AnalyticsCategories.GetCategoryFromScreenName(screenName);
            segmentService.Screen(GetUserId(), screenName, category, GetBaseProps());
        }

        /// <summary>
        /// A null buyer market, a logged-out user or a market without name or channel results in no
        /// screen call.
        /// </summary>
        public void TrackScreenMarketInfo(string screenName, BuyerMarket buyerMarket) {
            if (buyerMarket == null) return;

            var marketTracking = GetBaseProps();
            if (AddMarketTracking(marketTracking, buyerMarket.Market)) {
                var category = AnalyticsCategories.GetCategoryFromScreenName(screenName);
                segmentService.Screen(GetUserId(), screenName, category, marketTracking);
            }
        }

        /// <summary>
        /// Nothing is sent for logged-out users; a null brand still sends the screen with base
        /// props only.
        /// </summary>
        public void TrackBrandScreenNavigation(string screenName, Brand brand) {
            if (!dataService.IsLoggedIn())
                return;

            var contextProps = GetBaseProps();
            if (brand != null) {
                contextProps.Add("brand name", brand.Name);
                // A brand shown by another brand reports the status of ShownBy.MainBrand instead
                // of its own.
                if (brand.ShownBy != null) {
                    contextProps.Add("velviza status", brand.ShownBy.MainBrand.IsVelvizaMarket);
                }
                else {
                    contextProps.Add("velviza status", brand.IsVelvizaMarket);
                }
            }

            var category = AnalyticsCategories.GetCategoryFromScreenName(screenName);
            segmentService.Screen(GetUserId(), screenName, category, contextProps);
        }

        /// <summary>
        /// Delegates with the buyer's Market; a null buyer market sends nothing.
        /// </summary>
        public void TrackScreenShowroomInfo(string screenName, BuyerMarket buyerMarket, Brand brand, ShowroomInfo showroom) {
            if (buyerMarket != null) {
                TrackScreenShowroomInfo(screenName, buyerMarket.Market, brand, showroom);
            }
        }

        /// <summary>
        /// Returns without sending when logged out or when the market lacks a name or channel; as
        /// in TrackMarketEvent, a current market already in the base props is not replaced.
        /// </summary>
        public void TrackScreenShowroomInfo(string screenName, Market market, Brand brand, ShowroomInfo showroom) {
            if (!dataService.IsLoggedIn())
                return;

            var showroomTracking = GetBaseProps();
            if (!AddMarketTracking(showroomTracking, market))
                return;

            if (brand != null) {
                showroomTracking.Add("brand name", brand.Name);
                if (brand.ShownBy != null) {
                    showroomTracking.Add("velviza status", brand.ShownBy.MainBrand.IsVelvizaMarket);
                }
                else {
                    showroomTracking.Add("velviza status", brand.IsVelvizaMarket);
                }
            }

            if (showroom != null) {
                // A null name or location is sent as an empty string, while corebrandid is left
                // out when null.
                showroomTracking.Add("showroom name", showroom.Name ?? "");
                if (showroom.ExhibitorCoreBrandId != null) {
                    showroomTracking.Add("corebrandid", showroom.ExhibitorCoreBrandId);
                }

                showroomTracking.Add("velvizabrandid", showroom.VelvizaBrandId);
                showroomTracking.Add("location", showroom.Location ?? "");
                showroomTracking.Add("photo snap count", showroom.PhotoCount);
                showroomTracking.Add("products scanned count", 0); // not yet supported
            }

            var category = AnalyticsCategories.GetCategoryFromScreenName(screenName);
            segmentService.Screen(GetUserId(), screenName, category, showroomTracking);
        }

        /// <summary>
        /// Falls back to AnalyticsConstants.NotSetUserId only before the first TrackUserIdentity;
        /// after a null user has been tracked it yields an empty string.
        /// </summary>
        private string GetUserId() {
            return CurrentUser != null ? CurrentUser.AppUserId : AnalyticsConstants.NotSetUserId;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so callers can add to it; the session id is always
        /// included and the app state's current market only when AddMarketTracking accepts it.
        /// </summary>
        private IDictionary<string, object> GetBaseProps() {

            var dict = new Dictionary<string, object>
            {
                {
                    AnalyticsUserPropNames.SessionId, appStateManager.SessionId
                }
            };

            AddMarketTracking(dict, appStateManager.CurrentMarketName, appStateManager.CurrentMarketChannelName);
            return dict;
        }

        /// <summary>
        /// A null value is not added at all, so the key is absent instead of mapped to null.
        /// </summary>
        private IDictionary<string, object> GetBaseProps(string key, object value) {
            var dict = GetBaseProps();

            if (value != null)
                dict.Add(key, value);

            return dict;
        }

        private bool AddMarketTracking(IDictionary<string, object> props, Market market) {
            if (market == null)
                return false;
            return AddMarketTracking(props, market.Name, market.ChannelName);
        }

        /// <summary>
        /// Returns false and leaves props unchanged when logged out or either name is null. Keys
        /// already present are kept, so the first market written into a dictionary wins, and the
        /// method still returns true in that case.
        /// </summary>
        private bool AddMarketTracking(IDictionary<string, object> props, string currentMarketName, string currentMarketChannelName) {
            if (!dataService.IsLoggedIn() || currentMarketName == null || currentMarketChannelName == null)
                return false;

            if (!props.ContainsKey("Market Name")) {
                props.Add("Market Name", currentMarketName);
            }

            if (!props.ContainsKey("Market Channel")) {
                props.Add("Market Channel", currentMarketChannelName);
            }

            return true;
        }
    }
}
