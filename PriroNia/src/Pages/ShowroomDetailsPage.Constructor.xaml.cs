/*
 * Constructs the showroom details page, whose layout comes from XAML that the XamlCompilation
 * attribute compiles at build time.
 */
using FreshMvvm;
using PriroNia.PageModels;
using MvvmHelpers.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvsaVia.OblaDor.Realm;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowroomDetailsPage : BaseContentPage
    {
        public ShowroomDetailsPage()
        {
            // Loads the XAML layout; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
