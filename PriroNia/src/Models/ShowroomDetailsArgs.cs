/*
 * Passes an exhibitor brand and a buyer market to a showroom details page.
 */
namespace PriroNia.Models
{
    using PriroNia.DataStorage.Models;
    using EvsaVia.OblaDor.Shared.Realm.Brand;

    public class ShowroomDetailsArgs
    {
        public Brand Exhibitor { get; set; }

        public BuyerMarket BuyerMarket { get; set; }
    }
}
