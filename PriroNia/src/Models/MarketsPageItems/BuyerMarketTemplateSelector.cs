/*
 * Chooses the row template for the markets list from the item's type and its market's registration
 * state. Market items pick among three templates, and header items and anything else get the
 * header template.
 */
using Xamarin.Forms;

namespace PriroNia.Models.MarketsPageItems
{
    public class BuyerMarketTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotRegisteredTemplate { get; set; }

        public DataTemplate RegisteredTemplate { get; set; }

        public DataTemplate HeaderTemplate { get; set; }

        public DataTemplate NoRegistrationTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is HeaderBuyerMarketItem)
            {
                return HeaderTemplate;
            }
            else if (item is BuyerMarketItem)
            {
                var marketItem = (BuyerMarketItem)item;

                // Traced: registration required and user registered gives RegisteredTemplate.
                // Required but not registered gives NotRegisteredTemplate. Not required gives
                // NoRegistrationTemplate, whatever IsUserRegistered holds.
                if (marketItem.BuyerMarket.DoesRequireRegistration)
                {
                    if (marketItem.BuyerMarket.IsUserRegistered)
                    {
                        return RegisteredTemplate;
                    }
                    else
                    {
                        return NotRegisteredTemplate;
                    }
                }
                else
                {
                    return NoRegistrationTemplate;
                }
            }
            else
            {
                // Any other item, null included since neither type test matches null, falls back
                // to the header template.
                return HeaderTemplate;
            }
        }
        
    }
}
