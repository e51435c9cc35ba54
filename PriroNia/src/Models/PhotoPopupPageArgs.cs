/*
 * Navigation arguments for a photo popup: the photos, an optional starting index, the exhibitor,
 * the market and the page type navigated from.
 */
namespace PriroNia.Models
{
    using System.Collections.Generic;
    using Common.Models;
    using PriroNia.DataStorage.Models;
    using EvsaVia.OblaDor.Shared.Realm.Brand;

    public class PhotoPopupPageArgs
    {
        public PhotoPopupPageArgs()
        {
            // Starting with an empty list lets callers add photos without a null check.
            this.Photos = new List<Photo>();
        }

        public List<Photo> Photos { get; set; }

        public int? StartingPhotoIndex { get; set; }

        public Brand Exhibitor { get; set; }

        public BuyerMarket BuyerMarket { get; set; }

        public NavigationPageType NavigatedFrom { get; set; }
    }
}
