/*
 * Page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketsPage : BaseContentPage
{
    public MarketsPage()
    {
        // Builds the controls declared in this page's XAML.
        InitializeComponent();
    }
}
