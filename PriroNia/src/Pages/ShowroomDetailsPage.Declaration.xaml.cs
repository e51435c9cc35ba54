using Xamarin.Forms.Xaml;

namespace PriroNia.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowroomDetailsPage : BaseContentPage {
    }
}
