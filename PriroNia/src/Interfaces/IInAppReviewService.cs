/*
 * Contract for deciding whether to prompt for a review type and for requesting a review.
 */
using PriroNia.Models;

namespace PriroNia.Interfaces
{
    public interface IInAppReviewService
    {
        bool ShouldPromptForReview(ReviewPromptType reviewPromptType);

        void RequestReview();
    }
}
