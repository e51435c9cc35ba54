/*
 * Picks the cell template for each Photo in a gallery list: normal photos get NormalTemplate and
 * the add-photo placeholder gets EmptyTemplate.
 */
using System;
using Xamarin.Forms;
using PriroNia.Common.Models;

namespace PriroNia.PageModels
{
    public class PhotoItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EmptyTemplate { get; set; }
        
        public DataTemplate NormalTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Anything that isn't a Photo, including null, throws rather than falling back to a
            // template.
            if (!(item is Photo photo))
            {
                throw new ArgumentException(nameof(item));
            }

            switch (photo.Type)
            {
                case PhotoType.Normal:
                    return NormalTemplate;
                case PhotoType.AddButton:
                    return EmptyTemplate;
                default:
                    throw new ArgumentException($"Unknown {nameof(PhotoType)}: {photo.Type}");
            }
        }
    }
}
