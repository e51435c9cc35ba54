/*
 * Code-behind for a compiled XAML page derived from BaseContentPage, whose constructor just builds
 * its markup-declared content.
 */
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Pages;
using Xamarin.Forms;
using PriroNia.PageModels;
using Xamarin.Forms.Xaml;
using PriroNia.Common.Models;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowroomGalleryPage : BaseContentPage
    {
        public ShowroomGalleryPage()
        {
            // Creates the XAML-declared controls, so named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
