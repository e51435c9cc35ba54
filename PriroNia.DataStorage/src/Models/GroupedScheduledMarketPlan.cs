/*
 * A list of market plans that share one scheduled date, kept as a string label; the constructor
 * copies the given plans into it.
 */
using System.Collections.Generic;
namespace PriroNia.DataStorage.Models
{
    public class GroupedScheduledMarketPlan : List<MarketPlanModel>
    {
        public string ScheduledDate { get; set; }
        public GroupedScheduledMarketPlan(string scheduledDate, List<MarketPlanModel> marketPlans): base(marketPlans)
        {
            ScheduledDate = scheduledDate;
        }
    }
}
