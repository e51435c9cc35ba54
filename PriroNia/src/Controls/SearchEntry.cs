/*
 * Entry subclass adding no behaviour of its own, so it can be targeted as a distinct control type.
 */
using Xamarin.Forms;

namespace PriroNia.Controls
{
    public class SearchEntry : Entry
    {
        public SearchEntry() : base()
        {
        }
    }
}
