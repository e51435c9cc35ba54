/*
 * Data handed to the placemark popup: the chosen brand and showroom, plus the helper that opened
 * the popup.
 */
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Interfaces;

namespace PriroNia.Models
{
    public class PlacemarkSelectionData
    {
        public IShowroomPresentationHelper ShowroomPresentationHelper { get; set; }

        public Brand Brand { get; set; }

        public Showroom Showroom { get; set; }

    }
}
