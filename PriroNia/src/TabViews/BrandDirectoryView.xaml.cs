/*
 * Hosts the brand directory search screen: it registers itself with the shared IAppStateManager,
 * records whether the search entry has focus, empties the entry when its clear effect fires, and
 * forwards list scrolls to a BrandDirectoryViewModel binding context.
 */
using FreshMvvm;
using PriroNia.Common.Helpers;
using PriroNia.Controls;
using PriroNia.DataStorage.Models;
using PriroNia.Interfaces;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandDirectoryView : LifecycleContentView, IBrandDirectoryView {
        double lastY = 0;
        const double AnimationHeight = 43;
        bool isKeyboardCloseEnabled;

        public BrandDirectoryView() {
            InitializeComponent();

            // Registering after InitializeComponent means SearchEntry already exists when other
            // code calls SetFocusToSearchEntry through the manager.
            var appStateManager = FreshIOC.Container.Resolve<IAppStateManager>();
            appStateManager.BrandDirectoryView = this;
        }

        public void SetFocusToSearchEntry() {
            SearchEntry.Focus();
        }

        void On_FocusChanged(object sender, FocusEventArgs e) {
            // True while the entry is focused, false once it loses focus.
            isKeyboardCloseEnabled = e.IsFocused;
        }

        void On_TextFieldDidClear(object sender, Effects.TextFieldClearedTextEventArgs e) {
            SearchEntry.Text = "";
        }

        void On_ListDidScroll(object sender, ItemsViewScrolledEventArgs e) {
            // Hands the scroll to the view model, which drops its keyboard flag.
            (BindingContext as ViewModels.BrandDirectoryViewModel)?.ListDidScroll?.Execute(null);
        }
    }
}
