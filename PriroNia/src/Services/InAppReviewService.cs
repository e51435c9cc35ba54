/*
 * Decides whether to show a store review prompt. It counts uses of a feature in persisted user
 * preferences, then applies a daily limit, a yearly limit and a per-feature use cycle.
 * ShouldPromptForReview both records the use and makes the decision, so it should be called once
 * per feature use. It shows nothing itself. RequestReview is the separate call that hands the
 * request to the StoreReview plugin.
 */
using System;
using PriroNia.Common.Interfaces;
using PriroNia.Interfaces;
using PriroNia.Models;
using Plugin.StoreReview;

namespace PriroNia.Services
{
    public class InAppReviewService : IInAppReviewService
    {
        private readonly IUserPreferences userPreferences;

        public InAppReviewService(IUserPreferences userPreferences)
        {
            this.userPreferences = userPreferences;
        }

        /// <summary>
        /// Increments the counter for the given feature before any check, so every call changes the
        /// counts, even one that returns false. An unknown prompt type throws before anything is
        /// written.
        /// </summary>
        public bool ShouldPromptForReview(ReviewPromptType reviewPromptType)
        {
            switch (reviewPromptType)
            {
                case ReviewPromptType.MarketPlanUsage:
                    userPreferences.MarketPlanUsageCount += 1;
                    break;
                case ReviewPromptType.PhotoUsage:
                    userPreferences.PhotoUsageCount += 1;
                    break;
                case ReviewPromptType.SearchUsage:
                    userPreferences.SearchUsageCount += 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(reviewPromptType));
            }

            // After 24 hours from the stored window start, the daily counter is cleared and a new
            // window starts now.
            if ((DateTime.UtcNow - userPreferences.EnjoyingAppPromptDateTimeUtc).TotalHours >= 24)
            {
                userPreferences.EnjoyingAppCountPerDay = 0;
                userPreferences.EnjoyingAppPromptDateTimeUtc = DateTime.UtcNow;
            }

            // The prompt is blocked if the yearly count is above 3 or if one prompt was already
            // granted in the current 24-hour window.
            if (userPreferences.ReviewPromptCountPerYear > 3 || userPreferences.EnjoyingAppCountPerDay > 0)
            {
                return false;
            }

            // Photo prompts pass only on every 10th use: counts 10 and 20 continue, while 11
            // returns false.
            if (reviewPromptType == ReviewPromptType.PhotoUsage &&
                userPreferences.PhotoUsageCount != 0 && userPreferences.PhotoUsageCount % 10 != 0)
            {
                return false;
            }

            // Market plan prompts pass on every 5th use (5, 10, 15, and so on).
            if (reviewPromptType == ReviewPromptType.MarketPlanUsage &&
                userPreferences.MarketPlanUsageCount != 0 && userPreferences.MarketPlanUsageCount % 5 != 0)
            {
                return false;
            }

            // Search prompts use the same 5-use cycle as market plans, with their own counter.
            if (reviewPromptType == ReviewPromptType.SearchUsage &&
                userPreferences.SearchUsageCount != 0 && userPreferences.SearchUsageCount % 5 != 0)
            {
                return false;
            }

            // Recording the grant makes later calls return false until the 24-hour window resets.
            userPreferences.EnjoyingAppCountPerDay++;
            return true;
        }

        /// <summary>
        /// Kept separate from ShouldPromptForReview, so the caller decides whether to act on a true
        /// result.
        /// </summary>
        public void RequestReview()
        {
            CrossStoreReview.Current.RequestReview(false);
        }
    }
}
