/*
 * Carries a URL string and a title for a web view page.
 */
namespace PriroNia.Models
{
    public class SellerWebViewPageArgs
    {
        public string URL { get; set; }

        public string Title { get; set; }
    }
}
