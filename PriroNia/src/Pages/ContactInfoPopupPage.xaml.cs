/*
 * Shows a popup page with two bindable layouts, one for brand categories and one for share
 * options, whose item views are built in code rather than in XAML. The constructor gives each
 * layout a DataTemplate backed by a nested template class. Each category becomes a label bound to
 * its name. Each share option becomes an image button that runs a command taken from the page's
 * own binding context.
 */
using PriroNia.Controls;
using PriroNia.Models;
using PriroNia.PageModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using static Rg.Plugins.Popup.Services.PopupNavigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactInfoPopupPage : BasePopupPage
    {

        public ContactInfoPopupPage()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(CategoriesLayout, new DataTemplate(new BrandCategoryTemplate().LoadDataTemplate));
            // root is set to this page so that the button bindings can reach the page's binding
            // context and not only the item's.
            BindableLayout.SetItemTemplate(ShareOptionsLayout, new DataTemplate(new ShareOptionTemplate { root = this }.LoadDataTemplate));
        }

        private sealed partial class BrandCategoryTemplate
        {
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Padding = new Thickness(0, 0, 12, 0),
                    CornerRadius = 0f,
                    HasShadow = false
                };

                var grid = new Grid();
                // A dynamic resource is used so the background follows the "CategoryBackground"
                // resource and updates if that resource is replaced.
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "CategoryBackground");

                var label = new Label
                {
                    Margin = new Thickness(8, 2, 8, 2),
                    FontFamily = "SelvelixBold",
                    FontSize = 12,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(label, 0);
                label.SetBinding(Label.TextProperty, new Binding(nameof(BrandCategory.Name)));

                grid.Children.Add(label);
                frame.Content = grid;
                return frame;
            }
        }

        private sealed class ShareOptionTemplate
        {
            internal ContactInfoPopupPage root;

            internal object LoadDataTemplate()
            {
                var button = new ImageButton
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.White
                };

                // With the page as the binding source, the path resolves against the page's
                // BindingContext. Each button therefore shares the page-level ShareSelectedCommand
                // instead of looking for it on the ShareOption item.
                button.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ShareSelectedCommand", source: root));
                // The "." path passes the whole bound ShareOption item to the command as its
                // parameter.
                button.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                button.SetBinding(ImageButton.SourceProperty, new Binding(nameof(ShareOption.Logo)));
                return button;
            }
        }
    }
}
