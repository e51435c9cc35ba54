/*
 * Formats a Realm sync Subscription as one log-friendly line with its name, creation and update
 * times, object type and query text.
 */
using Realms.Sync;

namespace PriroNia.DataStorage.RealmData.Extensions
{
    public static class SubscriptionExtensions
    {
        public static string ToDebugString(this Subscription subscription)
        {
            return $"{nameof(Subscription)}: [{subscription.Name} CreatedAt: {subscription.CreatedAt} UpdatedAt: {subscription.UpdatedAt} ObjectType: {subscription.ObjectType} Query: {subscription.Query}]";
        }
    }
}
