/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using PriroNia.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontIconsPage : BaseContentPage
    {
        public FontIconsPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
