/*
 * Builds this popup page's layout from its XAML, which the attribute below compiles at build time
 * into the partial class.
 */
using EvsaVia.OblaDor.Shared.Constants;
using PriroNia.Common.Configuration;
using PriroNia.Extensions;
using PriroNia.PageModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInfoPopupPage : BasePopupPage
    {
        public ContactInfoPopupPage()
        {
            // Loads the XAML-defined controls; fields for named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
