using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroNia.DataStorage.Models;
using PriroNia.Models.MarketsPageItems;
using PriroNia.Services.UI.UIMessageService;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppFlyoutPage : BaseContentPage
    {
    }
}
