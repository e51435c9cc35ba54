/*
 * Code-behind for the startup page, whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartupPage : BaseContentPage
    {
        /// <summary>
        /// constructor
        /// </summary>
        public StartupPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
