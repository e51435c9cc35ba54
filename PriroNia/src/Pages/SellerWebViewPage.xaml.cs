/*
 * Code-behind page whose constructor only loads its XAML-declared layout.
 */
using PriroNia.PageModels;
using Xamarin.Forms;

namespace PriroNia.Pages
{
    public partial class SellerWebViewPage : BaseContentPage
    {
        public SellerWebViewPage()
        {
            InitializeComponent();
        }
    }
}
