/*
 * Tutorials that IUserPreferences can dismiss, check or enable again.
 */
namespace PriroNia.Common.Models
{
    public enum TutorialType
    {
        Camera,
        MarketPlan,
        BrandDirectory,
        ShowroomDetails,
        Home
    }
}
