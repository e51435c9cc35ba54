using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInfoPopupPage : BasePopupPage
    {

        /// <summary>
        /// Partial class; members and layout come from the compiled XAML counterpart.
        /// </summary>
        public ContactInfoPopupPage()
        {
            // Must run first so XAML-named elements exist before any use.
            InitializeComponent();
        }
    }
}
