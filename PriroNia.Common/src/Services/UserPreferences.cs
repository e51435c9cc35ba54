/*
 * Persists per-device and per-user flags, counters and dates in the Xamarin.Essentials Preferences
 * store, each under a fixed string key. The device ID is created on first read and kept, tutorial
 * flags use the tutorial enum's name as key, and each user's loaded markets are one pipe-delimited
 * string under a key suffixed with the user ID.
 */
using PriroNia.Common.Interfaces;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using PriroNia.Common.Models;

namespace PriroNia.Common.Services
{
    public class UserPreferences : IUserPreferences
    {
        private const string LoadedMarketsListKey = nameof(LoadedMarketsListKey);
        private const string NotificationPromptShownKey = nameof(NotificationPromptShownKey);

        private readonly char[] LOADED_MARKETS_LIST_DELIMITER_CHARS = new char[] {'|'};

        public void Initialize()
        {
            // Reading DeviceId is enough to create and store one, which makes IsInitialized true
            // afterwards.
            var deviceId = DeviceId;
        }

        /// <summary>
        /// Checks the stored value directly instead of reading DeviceId, so asking does not create
        /// an ID.
        /// </summary>
        public bool IsInitialized => !string.IsNullOrWhiteSpace(Preferences.Get(nameof(DeviceId), string.Empty));

        /// <summary>
        /// Reports true until SetFirstSignIn stores another value.
        /// </summary>
        public bool IsFirstSignIn => Preferences.Get(nameof(IsFirstSignIn), true);

        public void SetFirstSignIn(bool isSignedIn)
        {
            Preferences.Set(nameof(IsFirstSignIn), isSignedIn);
        }

        public string DeviceId
        {
            get
            {
                var deviceId = Preferences.Get(nameof(DeviceId), string.Empty);
                // A missing or blank stored value is replaced by a new Guid string and saved, so
                // later reads return that same ID.
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    deviceId = System.Guid.NewGuid().ToString();
                    Preferences.Set(nameof(DeviceId), deviceId);
                }

                return deviceId;
            }
        }

        public void DismissTutorial(TutorialType tutorialType)
        {
            // Flags are keyed by the enum value's name, so renaming a TutorialType member loses
            // its stored flag; absent flags read as not dismissed.
            Preferences.Set(tutorialType.ToString(), true);
        }

        public bool IsTutorialDismissed(TutorialType tutorialType)
        {
            return Preferences.Get(tutorialType.ToString(), false);
        }

        public void EnableTutorial(TutorialType tutorialType)
        {
            Preferences.Set(tutorialType.ToString(), false);
        }

        public bool IsMarketLoaded(string userId, int marketId)
        {
            var marketIdString = marketId.ToString();
            var loadedMarkets = Preferences.Get(GetLoadedMarketsListKey(userId), (string) null);
            // Splits the stored list and matches whole entries, so market 3 is not found in
            // "30|12"; a user with nothing stored gets false.
            return loadedMarkets != null && new List<string>(loadedMarkets.Split(LOADED_MARKETS_LIST_DELIMITER_CHARS)).Contains(marketIdString);
        }
        
        public void SetMarketLoaded(string userId, int marketId)
        {
            var marketIdString     = marketId.ToString();
            var loadedMarketsKey    = GetLoadedMarketsListKey(userId);
            var loadedMarkets      = Preferences.Get(loadedMarketsKey, (string) null);

            // A user's first market is stored alone, with no delimiter.
            if (loadedMarkets == null)
            {
                Preferences.Set(loadedMarketsKey, marketIdString);
            }
            else
            {
                var list = new List<string>(loadedMarkets.Split(LOADED_MARKETS_LIST_DELIMITER_CHARS));
                // Appends only new IDs: "12|7" plus 30 becomes "12|7|30", while adding 7 again
                // leaves it unchanged.
                if (!list.Contains(marketIdString))
                {
                    var updatedLoadedMarkets = $"{loadedMarkets}{LOADED_MARKETS_LIST_DELIMITER_CHARS[0]}{marketIdString}";
                    Preferences.Set(loadedMarketsKey, updatedLoadedMarkets);
                }
            }
        }

        public void ClearAllMarketsLoaded(string userId)
        {
            var loadedMarketsKey = GetLoadedMarketsListKey(userId);
            Preferences.Remove(loadedMarketsKey);
        }

        string GetLoadedMarketsListKey(string userId)
        {
            // Example: user "u1" gives the key "LoadedMarketsListKey_u1", since the constant holds
            // its own name.
            return $"{LoadedMarketsListKey}_{userId}";
        }
        
        public bool HasNotificationPromptBeenShown()
        {
            return Preferences.Get(NotificationPromptShownKey, false);
        }

        public void SetNotificationPromptBeenShown()
        {
            Preferences.Set(NotificationPromptShownKey, true);
        }

        #region Review Strategy

        public int PhotoUsageCount
        {
            // Counters read as 0 when never stored.
            get => Preferences.Get(nameof(PhotoUsageCount), 0);
            set => Preferences.Set(nameof(PhotoUsageCount), value);
        }

        public int MarketPlanUsageCount
        {
            get => Preferences.Get(nameof(MarketPlanUsageCount), 0);
            set => Preferences.Set(nameof(MarketPlanUsageCount), value);
        }

        public int SearchUsageCount
        {
            get => Preferences.Get(nameof(SearchUsageCount), 0);
            set => Preferences.Set(nameof(SearchUsageCount), value);
        }

        public int EnjoyingAppCountPerDay
        {
            get => Preferences.Get(nameof(EnjoyingAppCountPerDay), 0);
            set => Preferences.Set(nameof(EnjoyingAppCountPerDay), value);
        }

        public int ReviewPromptCountPerYear
        {
            get => Preferences.Get(nameof(ReviewPromptCountPerYear), 0);
            set => Preferences.Set(nameof(ReviewPromptCountPerYear), value);
        }

        public DateTime EnjoyingAppPromptDateTimeUtc
        {
            // Dates read as DateTime.MinValue, from new DateTime(), when nothing has been stored.
            get => Preferences.Get(nameof(EnjoyingAppPromptDateTimeUtc), new DateTime());
            set => Preferences.Set(nameof(EnjoyingAppPromptDateTimeUtc), value);
        }

        public DateTime ReviewPromptDateTimeUtc
        {
            get => Preferences.Get(nameof(ReviewPromptDateTimeUtc), new DateTime());
            set => Preferences.Set(nameof(ReviewPromptDateTimeUtc), value);
        }

        #endregion

    }
}
