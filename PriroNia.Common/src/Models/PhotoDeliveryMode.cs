/*
 * Photo retrieval priority. Quality is value 0 and is also RetrievePhoto's default.
 */
namespace PriroNia.Common.Models
{
    public enum PhotoDeliveryMode
    {
        Quality,
        Speed
    }
}
