/*
 * Contract for per-device preferences. It covers first sign-in, the device id, tutorial dismissal,
 * per-user market load marks, the notification prompt, and counters and timestamps used to decide
 * when to prompt for a rating.
 */
using PriroNia.Common.Models;
using System;

namespace PriroNia.Common.Interfaces
{
    public interface IUserPreferences
    {
        void Initialize();
        bool IsInitialized { get; }
        bool IsFirstSignIn { get; }
        void SetFirstSignIn(bool isSignedIn);
        string DeviceId { get; }
        void DismissTutorial(TutorialType tutorialType);
        bool IsTutorialDismissed(TutorialType tutorialType);
        void EnableTutorial(TutorialType tutorialType);
        /// <summary>
        /// Load marks are keyed by both userId and marketId, and ClearAllMarketsLoaded clears them
        /// for one user only.
        /// </summary>
        bool IsMarketLoaded(string userId, int marketId);
        void SetMarketLoaded(string userId, int marketId);
        void ClearAllMarketsLoaded(string userId);

        bool HasNotificationPromptBeenShown();

        void SetNotificationPromptBeenShown();

        //Prompt For Rating Helpers

        int PhotoUsageCount { get; set; }

        int MarketPlanUsageCount { get; set; }

        int SearchUsageCount { get; set; }

        int EnjoyingAppCountPerDay { get; set; }

        int ReviewPromptCountPerYear { get; set; }

        /// <summary>
        /// These timestamps are named as UTC, so any comparison with them should use UTC times.
        /// </summary>
        DateTime EnjoyingAppPromptDateTimeUtc { get; set; }

        DateTime ReviewPromptDateTimeUtc { get; set; }
    }
}
