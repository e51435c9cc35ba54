/*
 * A Grid control whose child content is declared in its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIndicatorOverlay : Grid
    {
        public ActivityIndicatorOverlay()
        {
            // Creates the children declared in XAML; they do not exist until this call.
            InitializeComponent();
        }
    }
}
