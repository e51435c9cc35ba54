/*
 * Minimal exhibitor identity: the market it belongs to plus a MongoDB ObjectId.
 */
using MongoDB.Bson;

namespace PriroNia.DataStorage.Models
{
    public interface IExhibitorInfo
    {
        int MarketId { get; }
        ObjectId ExhibitorId { get; }
    }
}
