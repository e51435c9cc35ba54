/*
 * Code-behind for a page deriving from BasePopupPage, whose XAML markup is compiled at build time
 * and loaded in the constructor.
 */
using PriroNia.Common.Helpers;
using PriroNia.DataStorage.Models;
using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Converters;
using System.Resources;
using BuyerMarket = PriroNia.DataStorage.Models.BuyerMarket;
using PriroNia.Controls.Gestures;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationSummaryPage : BasePopupPage
    {
        public RegistrationSummaryPage()
        {
            // Builds the elements declared in the XAML; fields for named elements stay null until
            // this call, so any code using them must come after it.
            InitializeComponent();
        }
    }
}
