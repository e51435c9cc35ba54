using EvsaVia.OblaDor.Realm;
using PriroNia.Common.Constants;
using PriroNia.Common.DeviceServices;
using PriroNia.Common.Models;
using PriroNia.Common.Utility.VelvizaEndpointService;
using PriroNia.Controls;
using PriroNia.DataStorage.Models;
using PriroNia.Services;
using PriroNia.Services.Analytics;
using PriroNia.ViewModels;
using MvvmHelpers.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews
{
    /// <summary>
    /// Represents the market home page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeView : LifecycleContentView
    {
        /// <summary>
        /// Builds one plan card by hand instead of from XAML. The binding context of the returned
        /// view is the plan item, so the plain paths below ("Logo", "BrandName", "DateLastVisited")
        /// resolve against the plan.
        /// </summary>
        internal object LoadDataTemplate()
        {
            {
                var theFrame = new ContentView { Padding = 5 };
                // Gives the card its own name scope, so names inside one card cannot clash with
                // names in other cards or on the page.
                Xamarin.Forms.Internals.NameScope.SetNameScope(theFrame, new Xamarin.Forms.Internals.NameScope());

                var border = new Xamarin.Forms.PancakeView.PancakeView
                    { Padding = 8, BackgroundColor = Color.White, CornerRadius = 4, WidthRequest = 158 };
                {
                    var dropShadow = new Xamarin.Forms.PancakeView.DropShadow();
                    dropShadow.BlurRadius = 4f;
                    dropShadow.Opacity = 0.1f;
                    dropShadow.Offset = new Point(1, 3);
                    dropShadow.Color = Color.Black;
                    border.Shadow = dropShadow;
                    // The command lives on the page's view model, not on the plan, so it is bound
                    // through the named page's BindingContext. If no element named
                    // "TheMarketHomePage" is found, source is null and the binding falls back to
                    // the card's own context.
                    var source = this.FindByName<object>("TheMarketHomePage");
                    var path = "BindingContext.PlanItemTappedCommand";
                    var bindingBase = new Binding(path, source: source);

                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, bindingBase);
                    // "." binds the whole plan item, so the command receives the tapped plan as
                    // its parameter.
                    var bindingBase1 = new Binding(".");

                    tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, bindingBase1);

                    // The recognizer sits on the bordered view, so a tap anywhere on the card
                    // fires the command.
                    border.GestureRecognizers.Add(tapGestureRecognizer);

                    // Three Auto rows hold the icon, logo and name. The last Star row takes the
                    // remaining height for the location text.
                    var subGrid = new Grid
                    {
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Star }
                        },
                        RowSpacing = 0
                    };

                    {
                        var image = new Image
                        {
                            Margin = new Thickness(0.0, 3.0, 0.0, 0.0), HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.Center, WidthRequest = 19,
                        };
                        Grid.SetRow(image, 0);
                        var fontImageSource = new FontImageSource();
                        fontImageSource.FontFamily = "VelvizaIcons";
                        fontImageSource.Glyph = "\ue9ac";
                        fontImageSource.Color = (Color)FindTemplateResource("AppDarkGreen");
                        image.Source = fontImageSource;

                        {
                            // Swaps the icon once the plan has been visited. The converter turns
                            // DateLastVisited into a value, and the trigger fires only when that
                            // value equals the string "True". The converter therefore has to yield
                            // that exact string for the visited state.
                            var dataTrigger = new DataTrigger(typeof(Image));
                            var source2 = FindTemplateResource("VisibilityOneWayConverter");
                            var str2 = "DateLastVisited";
                            var bindingBase2 = new Binding(str2, converter: (IValueConverter)source2);
                            dataTrigger.Binding = bindingBase2;
                            dataTrigger.Value = (object)"True";
                            // The visited glyph is drawn 17 wide with no margin, against 19 wide
                            // with a top margin of 3 by default. When the trigger stops matching,
                            // the trigger restores these defaults.
                            dataTrigger.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 17d });
                            dataTrigger.Setters.Add(new Setter
                            {
                                Property = View.MarginProperty,
                                Value = new Thickness(0)
                            });
                            var fontImageSource1 = new FontImageSource();
                            fontImageSource1.FontFamily = "VelvizaIcons";
                            fontImageSource1.Glyph = "\ue9b7";
                            fontImageSource1.Color = (Color)FindTemplateResource("AppDarkGreen");
                            var setter = new Setter();
                            // The trigger replaces the Source. The original font image is kept and
                            // comes back once the condition no longer holds.
                            var trigger = Image.SourceProperty;
                            setter.Property = trigger;
                            setter.Value = (object)fontImageSource1;
                            dataTrigger.Setters.Add(setter);
                            image.Triggers.Add(dataTrigger);
                        }
                        subGrid.Children.Add(image);
                    }
                    {
                        var brandImage = new Components.BrandImage
                        {
                            Margin = new Thickness(0.0, 0.0, 0.0, 5.0)
                        };
                        Grid.SetRow(brandImage, 1);
                        var bindingBase2 = new Binding("Logo");
                        brandImage.SetBinding(Components.BrandImage.BrandLogoProperty, bindingBase2);
                        brandImage.VerticalOptions = LayoutOptions.Center;
                        subGrid.Children.Add(brandImage);
                    }
                    {
                        var label = new Label
                        {
                            Margin = new Thickness(10.0, 0.0, 10.0, 0.0), FontFamily = "AndmoreBold",
                            FontSize = 14,
                            HorizontalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 1,
                        };
                        Grid.SetRow(label, 2);
                        var bindingBase2 = new Binding("BrandName");
                        label.SetBinding(Label.TextProperty, bindingBase2);
                        label.TextColor = (Color)FindTemplateResource("TextColorDark");
                        label.VerticalTextAlignment = TextAlignment.Center;
                        subGrid.Children.Add(label);
                    }
                    {
                        var label = new Label
                        {
                            Margin = new Thickness(10.0, 5.0, 10.0, 0.0), FontFamily = "AndmoreBold",
                            FontSize = 12,
                            HorizontalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.TailTruncation,
                        };
                        Grid.SetRow(label, 3);
                        var bindingBase2 = new Binding("FormattedLocation");
                        label.SetBinding(Label.TextProperty, bindingBase2);
                        label.TextColor = (Color)FindTemplateResource("AppDarkGreen");
                        label.VerticalOptions = LayoutOptions.Start;
                        subGrid.Children.Add(label);
                    }
                    border.Content = subGrid;
                }
                theFrame.Content = border;
                return theFrame;
            }
        }

        /// <summary>
        /// Looks up a resource starting at this view and walking up the parent chain. The nearest
        /// visual element that holds the key wins, and application resources are used last.
        /// Application.Current.Resources[key] throws when the key is missing everywhere. The casts
        /// at the call sites assume each key holds a value of the expected type.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement && visualElement.Resources != null
                    && visualElement.Resources.TryGetValue(key, out var value))
                    return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
