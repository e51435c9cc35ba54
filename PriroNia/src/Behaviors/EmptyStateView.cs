/*
 * A reusable empty-list placeholder that shows an image above a centred title, both taken from its
 * own bindable properties. The constructor builds the child views once and binds them to this
 * view, so setting Title or SupportingImage (in XAML or by binding) updates the shown content
 * straight away.
 */
using Xamarin.Forms;

namespace PriroNia.Behaviors
{
    /// <summary>
    /// Shows SupportingImage above Title when a list has nothing to show (MarketPlannerView.xaml).
    /// </summary>
    public class EmptyStateView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(EmptyStateView));

        public static readonly BindableProperty SupportingImageProperty =
            BindableProperty.Create(nameof(SupportingImage), typeof(ImageSource), typeof(EmptyStateView));

        public EmptyStateView()
        {
            var image = new Image();
            // The binding's source is this view, not the BindingContext, so the image follows
            // SupportingImage whatever data context the view inherits.
            image.SetBinding(Image.SourceProperty, new Binding(nameof(SupportingImage), source: this));
            var title = new Label { HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            // StackLayout stacks vertically by default, which is what puts the image above the
            // title.
            Content = new StackLayout { Children = { image, title } };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource SupportingImage
        {
            get => (ImageSource)GetValue(SupportingImageProperty);
            set => SetValue(SupportingImageProperty, value);
        }
    }
}
