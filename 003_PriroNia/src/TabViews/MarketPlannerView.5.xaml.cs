using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace PriroNia.TabViews
{
    public partial class MarketPlannerView : Controls.LifecycleContentView
    {
        private DataTemplate CreateBrandTemplate()
        {
            // The factory runs once per item, so each card gets its own Border, views and binding.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                var normalBorder = new Border
                {
                    Thickness = 2,
                    Color = LookupColor("ExtraLightGray")
                };

                Xamarin.Forms.PancakeView.PancakeView pancakeView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(14, 0, 14, 12),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 4,
                    Border = normalBorder
                };

                Frame frame = new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    CornerRadius = 0,
                    HasShadow = false
                };

                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } },
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
                };

                Label brandName = new Label
                {
                    Margin = new Thickness(20, 14, 0, 14),
                    FontFamily = "SelvelixBook",
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = LookupColor("TextColorDark"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(brandName, 0);
                // Resolves against each item's BindingContext; an item without Name leaves the
                // label blank.
                brandName.SetBinding(Label.TextProperty, new Binding("Name"));
                grid.Children.Add(brandName);

                pancakeView.Content = grid;
                frame.Content = pancakeView;

                return frame;
            });

            return dataTemplate;
        }

        private Color LookupColor(string key)
        {
            // A key in this view's own Resources overrides the application-wide one; Resources may
            // be null when the view defines none.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (Color)value;
            }

            // Throws if the key is missing, and the cast throws if the resource is not a Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
