/*
 * Sets up a page whose XAML-defined SpecialsLayout is filled from a bound item list. The
 * constructor attaches a template built in code, and for each item that template builds a vertical
 * stack of two word-wrapping labels bound to the item's LineName and Description.
 */
using EvsaVia.OblaDor.Realm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ShowroomDetailsPage : BaseContentPage
{
	public ShowroomDetailsPage()
	{
		InitializeComponent();
		// This must come after InitializeComponent, which assigns the named SpecialsLayout; the
		// DataTemplate calls LoadDataTemplate once per item, so each item gets its own views.
		BindableLayout.SetItemTemplate(SpecialsLayout, new DataTemplate(new SpecialInfoTemplate().LoadDataTemplate));
	}

        private sealed partial class SpecialInfoTemplate {

            internal object LoadDataTemplate() {
                var layout = new StackLayout {
                    Margin = new Thickness(0, 0, 0, 20),
                    Orientation = StackOrientation.Vertical
                };

                var lineNameLabel = new Label {
                    FontFamily = "SelvelixBold",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // The binding path resolves against each item, which the bindable layout sets as
                // the label's binding context.
                lineNameLabel.SetBinding(Label.TextProperty, nameof(ShowSpecialInfo.LineName));
                layout.Children.Add(lineNameLabel);

                var descriptionLabel = new Label {
                    FontFamily = "SelvelixBook",
                    FontSize = 12,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = new Color(0.19607843458652496, 0.19607843458652496, 0.19607843458652496, 1)
                };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(ShowSpecialInfo.Description));
                layout.Children.Add(descriptionLabel);

                return layout;
            }
        }
}
