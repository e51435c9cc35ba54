/*
 * Declares the analytics surface: callers report who the user is, which screens they open and
 * which named events occur, optionally tagged with a brand, market or showroom. CurrentUser
 * exposes the user side of that tracking.
 */
using System.Collections.Generic;
using PriroNia.DataStorage.Models;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Models;
using EvsaVia.OblaDor.Realm;

namespace PriroNia.DataStorage.Interfaces
{
    public interface IAnalyticsService
    {
        /// <summary>
        /// Gets the current user.
        /// </summary>
        /// <value>The current user.</value>
        User CurrentUser { get; }

        /// <summary>
        /// Tracks the user identity.
        /// </summary>
        /// <param name="user">User.</param>
        void TrackUserIdentity(User user);

        void TrackScreenNavigation(string screenName);

        void TrackBrandScreenNavigation(string screenName, Brand brand);

        void TrackUserMarketRegistrations(string screenContext, IList<BuyerMarket> registeredMarkets);

        /// <summary>
        /// The TrackEvent overloads differ only in how much context goes with the event name: a
        /// screen name, one property name and value pair, a property dictionary, or a ready-built
        /// AnalyticsEvent.
        /// </summary>
        void TrackEvent(string eventName, string eventPropName, string eventPropValue);

		void TrackEvent(string eventName);

		void TrackEvent(AnalyticsEvent analyticsEvent);

        void TrackEvent(string screenName, string eventName);

		void TrackEvent(string screenName, string eventName, Dictionary<string, object> eventProps);

		void TrackEvent(string screenName, string eventName, string eventPropName, string eventPropValue);

        void TrackScreenMarketInfo(string screenName, BuyerMarket userMarket);

        void TrackMarketEvent(string screenName, string eventName, BuyerMarket userMarket);

        /// <summary>
        /// The two overloads take the same brand and showroom, so a caller can pass either a
        /// BuyerMarket or a Market.
        /// </summary>
        void TrackScreenShowroomInfo(string screenName, BuyerMarket buyerMarket, Brand brand, ShowroomInfo showroom);
        
        void TrackScreenShowroomInfo(string screenName, Market userMarket, Brand brand, ShowroomInfo showroom);
    }
}
