/*
 * Two-value marker telling whether a market plan entry was added or deleted.
 */
namespace PriroNia.DataStorage.Models
{
    public enum MarketPlanStatus
    {
        Added,
        Deleted
    }

}
