/*
 * Code-behind for a popup page built on BasePopupPage, whose layout comes from compiled XAML
 * markup.
 */
using PriroNia.Controls.Gestures;
using PriroNia.PageModels;
using MvvmHelpers.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VelvizaFilterBrandPage : BasePopupPage
    {
        public VelvizaFilterBrandPage()
        {
            // Creates the controls declared in the paired XAML, so the page stays empty without
            // this call.
            InitializeComponent();
        }
    }
}
