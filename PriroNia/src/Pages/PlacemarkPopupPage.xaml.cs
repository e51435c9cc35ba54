/*
 * Code-behind for a popup page whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    public partial class PlacemarkPopupPage : BasePopupPage
    {
        public PlacemarkPopupPage()
        {
            // Builds the XAML-declared elements; anything using them must come after this call.
            InitializeComponent();
        }
    }
}
