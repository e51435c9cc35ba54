/*
 * Pairs a market id with an exhibitor core brand id.
 */
namespace PriroNia.DataStorage.Models
{
    public class MarketAndExhibitor
    {
        public int MarketId { get; set; }
        public string ExhibitorCoreBrandId { get; set; }
    }
}
