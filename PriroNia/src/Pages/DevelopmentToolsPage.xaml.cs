/*
 * Code-behind for a Xamarin.Forms page built from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevelopmentToolsPage : BaseContentPage
    {
        public DevelopmentToolsPage()
        {
            // Creates the XAML-declared controls, which must exist before anything uses them.
            InitializeComponent();
        }
    }
}
