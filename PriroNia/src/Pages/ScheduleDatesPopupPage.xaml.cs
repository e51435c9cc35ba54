/*
 * Popup page deriving from BasePopupPage whose constructor only loads its build-time compiled XAML
 * layout.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleDatesPopupPage : BasePopupPage
    {
        public ScheduleDatesPopupPage()
        {
            InitializeComponent();
        }
    }
}
