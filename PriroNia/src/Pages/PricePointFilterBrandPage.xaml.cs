/*
 * Code-behind for a BasePopupPage subclass, with its XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PricePointFilterBrandPage : BasePopupPage
    {
        public PricePointFilterBrandPage()
        {
            // Loads the XAML-declared controls before anything uses them.
            InitializeComponent();
        }
    }
}
