/*
 * Code-behind for a popup page whose layout is compiled from XAML.
 */
using PriroNia.Controls.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewPopupPage : BasePopupPage
    {
        public ReviewPopupPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
