/*
 * Popup page that loads its XAML layout and passes its appearing animation through to the base
 * popup unchanged.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationFilterBrandPage : BasePopupPage
    {
        public LocationFilterBrandPage()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }
    }
}
