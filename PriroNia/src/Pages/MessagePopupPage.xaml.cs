/*
 * Code-behind for a popup page whose XAML layout is compiled at build time.
 */
using PriroNia.PageModels;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePopupPage : BasePopupPage {
        public MessagePopupPage() {
            // Creates the XAML-declared elements, which don't exist before this call.
            InitializeComponent();
        }
    }
}
