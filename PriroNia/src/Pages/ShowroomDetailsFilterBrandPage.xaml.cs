/*
 * Page class that derives from BasePopupPage and whose layout comes from its XAML, compiled at
 * build time.
 */
using PriroNia.Common.Helpers;
using PriroNia.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowroomDetailsFilterBrandPage : BasePopupPage
    {
        public ShowroomDetailsFilterBrandPage()
        {
            // Builds the controls declared in XAML, so named elements exist before any later code
            // touches them.
            InitializeComponent();
        }
    }
}
