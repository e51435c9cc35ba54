/*
 * Page whose layout is defined entirely in XAML compiled at build time; the constructor only loads
 * it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductAttributesFilterBrandPage : BasePopupPage
    {
        public ProductAttributesFilterBrandPage()
        {
            // Builds the XAML-declared elements, which stay null until this runs.
            InitializeComponent();
        }
    }
}
