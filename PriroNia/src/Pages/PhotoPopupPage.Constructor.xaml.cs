/*
 * Declares the page as a popup page that implements INotesEditor, and gives it a constructor that
 * only loads its XAML layout.
 */
using System.Runtime.CompilerServices;
using PriroNia.Common.Helpers;
using PriroNia.Common.Models;
using PriroNia.Components;
using PriroNia.Controls;
using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoPopupPage : BasePopupPage, INotesEditor
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the page's XAML, so named elements
        /// stay null until this call runs.
        /// </summary>
        public PhotoPopupPage() => InitializeComponent();
    }
}
