using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class BrandDetailPopupPage : BasePopupPage
    {
        /// <summary>
        /// Popup page for one brand's details, built on BasePopupPage.
        /// </summary>
        public BrandDetailPopupPage()
        {
            // Builds the layout declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
