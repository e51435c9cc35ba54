/*
 * Three-state marker of where a brand stands relative to the market plan, from absent to on the
 * plan and visited.
 */
namespace PriroNia.DataStorage.Models
{
    public enum BrandMarketPlanStatus
    {
        NotOnPlan,
        OnPlan,
        OnPlanAndVisited
    }

}
