/*
 * Code-behind for a page compiled from XAML, adding no behaviour of its own beyond loading its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using PriroNia.PageModels;
using PriroNia.Common.Helpers;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPastActivityPage : BaseContentPage
    {        
        public MarketPastActivityPage()
        {
            // Builds the controls declared in the XAML before the page is used.
            InitializeComponent();
        }     
    }
}
