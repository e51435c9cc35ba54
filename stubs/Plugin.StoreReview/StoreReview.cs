// Stand-in for Plugin.StoreReview: there is no store here, so a review request is printed as a
// "[storereview] ..." line and counted.
using System;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewStandIn();
    }

    public class StoreReviewStandIn : IStoreReview
    {
        public int RequestCount { get; private set; }

        public void RequestReview(bool testMode)
        {
            RequestCount++;
            Console.WriteLine("[storereview] review requested (testMode: " + testMode + ")");
        }
    }
}
