using PriroNia.Controls;

using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeView : LifecycleContentView
    {
    }
}
