/*
 * Builds the brand detail popup's whole view tree in code. A bottom-anchored stack wraps a
 * pan-gesture container, which wraps a frame. The frame's seven-row, two-column grid stacks the
 * header, separators, brand section, "shown by" section and action buttons. Every changing text,
 * image, visibility flag and tap command is a binding path resolved against the page's
 * BindingContext. Static helpers place views in grid cells and build themed icons, labels and
 * buttons from application-wide resources.
 */
using EvsaVia.OblaDor.Realm;
using PriroNia.Controls.Gestures;
using PriroNia.Converters;
using PriroNia.PageModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class BrandDetailPopupPage : BasePopupPage
    {
        public BrandDetailPopupPage()
        {
            // Builds the tree and assigns PopupMainView and Container, so neither field is set
            // until this call returns.
            InitializeComponent();
        }

        private StackLayout PopupMainView;
        private PanGestureContainer Container;

        private void InitializeComponent()
        {
            var brandShowroomOneWayConverter = new BrandShowroomOneWayConverter();
            Resources = new ResourceDictionary
            {
                { "InverseBooleanConverter", new InverseBooleanConverter() },
                { "brandShowroomOneWayConverter", brandShowroomOneWayConverter }
            };

            // Header: showroom location and close button
            var locationIcon = Place(new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Source = IconSource("\uE91A", "AppDarkGreen")
            }, 0, 0);

            var locationLabel = Place(new Label
            {
                Margin = new Thickness(8, 0, 0, 0),
                FontFamily = "SelvelixBlack",
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = StaticResource<Color>("AppDarkGreen")
            }, 0, 1);
            locationLabel.SetBinding(Label.TextProperty, new Binding("Brand.ShownBy.Showrooms", converter: brandShowroomOneWayConverter));
            locationLabel.GestureRecognizers.Add(CommandTap("LocationTappedCommand"));

            var locationGrid = Place(new Grid
            {
                Margin = new Thickness(0, 0, 0, 8),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                Children = { locationIcon, locationLabel }
            }, 0, 0);

            var closeIcon = new Image
            {
                Margin = new Thickness(0, 0, 0, 16),
                HeightRequest = 15,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Source = IconSource("\uE90C", "TextColorDark")
            };
            closeIcon.GestureRecognizers.Add(CommandTap("CloseButtonTappedCommand"));

            var closeStack = Place(new StackLayout
            {
                Padding = new Thickness(12, 6, 24, 0),
                Children = { closeIcon }
            }, 0, 1);
            closeStack.GestureRecognizers.Add(CommandTap("CloseButtonTappedCommand"));

            var headerGrid = Place(new Grid
            {
                Padding = new Thickness(24, 24, 0, 0),
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                Children = { locationGrid, closeStack }
            }, 0, 0, 2);

            var topSeparator = Place(new BoxView
            {
                Margin = new Thickness(0, 4, 0, 0),
                BackgroundColor = StaticResource<Color>("ExtraLightGray"),
                HeightRequest = 1
            }, 1, 0, 2);

            var marketPlanStatusLabel = Place(new Label
            {
                Margin = new Thickness(0, 19, 24, 0),
                FontFamily = "SelvelixBold",
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = StaticResource<Style>("BrandTilesLabelStyle"),
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            }, 2, 0, 2);
            marketPlanStatusLabel.SetBinding(Label.TextProperty, "MarketPlanStatusText");

            // Brand being shown
            var brandLogo = new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 84,
                WidthRequest = 84,
                HorizontalOptions = LayoutOptions.Center
            };
            brandLogo.SetBinding(VisualElement.IsVisibleProperty, "IsBrandLogoAvailable");
            brandLogo.SetBinding(Image.SourceProperty, "Brand.Logo");

            var brandNameLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 8),
                FontFamily = "SelvelixBold",
                FontSize = 18,
                TextColor = StaticResource<Color>("TextColorDark")
            };
            brandNameLabel.SetBinding(Label.TextProperty, "Brand.Name");

            var brandNameStack = new StackLayout
            {
                Margin = new Thickness(24, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Children = { brandNameLabel }
            };

            var brandSection = Place(new StackLayout
            {
                Margin = new Thickness(24, 16, 24, 24),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children = { brandLogo, brandNameStack }
            }, 3, 0, 2);
            brandSection.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowBrandBeingShownSection");

            var brandSeparator = Place(new BoxView
            {
                Margin = new Thickness(20, 0, 20, 0),
                BackgroundColor = StaticResource<Color>("ExtraLightGray"),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center
            }, 4, 0, 2);
            brandSeparator.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowBrandBeingShownSection");

            // Company that shows the brand
            var primaryLogo = Place(new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 84,
                WidthRequest = 84,
                HorizontalOptions = LayoutOptions.Center
            }, 0, 0);
            primaryLogo.SetBinding(VisualElement.IsVisibleProperty, "IsPrimaryLogoAvailable");
            primaryLogo.SetBinding(Image.SourceProperty, "PrimaryLogo");

            var shownByLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 4),
                FontFamily = "SelvelixBlack",
                FontSize = 12,
                Text = "Shown by",
                TextColor = StaticResource<Color>("TextColorSemiDark")
            };
            shownByLabel.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowBrandBeingShownSection");

            var primaryBrandNameLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 8),
                FontFamily = "SelvelixBold",
                FontSize = 18,
                TextColor = StaticResource<Color>("TextColorDark")
            };
            primaryBrandNameLabel.SetBinding(Label.TextProperty, "PrimaryBrandName");

            var primaryBrandStack = Place(new StackLayout
            {
                Margin = new Thickness(24, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Children = { shownByLabel, primaryBrandNameLabel }
            }, 0, 1);

            var showroomArrow = Place(new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 15,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = IconSource("\uE927", "TextColorDark")
            }, 0, 2);

            var shownByGrid = Place(new Grid
            {
                Margin = new Thickness(20, 12, 20, 0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                Children = { primaryLogo, primaryBrandStack, showroomArrow }
            }, 5, 0, 2);
            shownByGrid.GestureRecognizers.Add(CommandTap("ShowroomDetailsCommand"));

            // Action buttons
            var marketPlanIconSource = new FontImageSource { FontFamily = "BrinoZa" };
            marketPlanIconSource.SetBinding(FontImageSource.GlyphProperty, "MarketPlanStatusHelperFont");
            marketPlanIconSource.SetBinding(FontImageSource.ColorProperty, "MarketPlanStatusHelperFontColor");

            var marketPlanLabel = ActionLabel(null);
            marketPlanLabel.SetBinding(Label.TextProperty, "MarketPlanActionText");
            marketPlanLabel.SetBinding(Label.TextColorProperty, "MarketPlanStatusTextColor");

            var marketPlanButton = Place(ActionButton(ActionIcon(marketPlanIconSource), marketPlanLabel, "MarketPlanActionCommand"), 0, 0);
            marketPlanButton.SetBinding(VisualElement.BackgroundColorProperty, "MarketPlanStatusBackgroundColor");

            var directionsButton = Place(ActionButton(ActionIcon(IconSource("\uE91A", "AppDarkGreen")), ActionLabel("directions"), "DirectionsTappedCommand"), 0, 1);

            var cameraButton = Place(ActionButton(ActionIcon(IconSource("\uE982", "AppDarkGreen")), ActionLabel("camera"), "CameraTappedCommand"), 0, 2);

            var actionButtonsGrid = Place(new Grid
            {
                Padding = new Thickness(20, 40, 20, 40),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { marketPlanButton, directionsButton, cameraButton }
            }, 6, 0, 2);
            actionButtonsGrid.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowActionButtonSection", BindingMode.OneWay);

            var bottomPadding = Place(new Grid
            {
                Padding = new Thickness(0, 0, 0, 40)
            }, 6, 0, 2);
            bottomPadding.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowPaddingBelowShownBySection", BindingMode.OneWay);

            var unregisteredDirectionsButton = Place(ActionButton(ActionIcon(IconSource("\uE91A", "AppDarkerGreen")), ActionLabel("directions"), "DirectionsTappedCommand"), 0, 0);
            unregisteredDirectionsButton.Border = new Border
            {
                Thickness = 1,
                Color = Color.FromRgb(214, 226, 223)
            };

            var unregisteredDirectionsGrid = Place(new Grid
            {
                Padding = new Thickness(20, 40, 20, 40),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                Children = { unregisteredDirectionsButton }
            }, 6, 0, 2);
            unregisteredDirectionsGrid.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowUnregisteredDirectionsButton", BindingMode.OneWay);

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(108) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            for (var i = 0; i < 7; i++)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            mainGrid.Children.Add(headerGrid);
            mainGrid.Children.Add(topSeparator);
            mainGrid.Children.Add(marketPlanStatusLabel);
            mainGrid.Children.Add(brandSection);
            mainGrid.Children.Add(brandSeparator);
            mainGrid.Children.Add(shownByGrid);
            mainGrid.Children.Add(actionButtonsGrid);
            mainGrid.Children.Add(bottomPadding);
            mainGrid.Children.Add(unregisteredDirectionsGrid);

            var frame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mainGrid
            };

            Container = new PanGestureContainer
            {
                Content = frame
            };

            PopupMainView = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children = { Container }
            };

            Content = PopupMainView;
        }

        private static T StaticResource<T>(string key)
        {
            // The cast throws if the key is missing from the application resources or holds a
            // different type.
            return (T)Application.Current.Resources[key];
        }

        private static T Place<T>(T view, int row, int column, int columnSpan = 1) where T : View
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            // A span of one is the grid default, so it is only set when larger.
            if (columnSpan > 1)
            {
                Grid.SetColumnSpan(view, columnSpan);
            }
            return view;
        }

        private static FontImageSource IconSource(string glyph, string colorKey)
        {
            return new FontImageSource
            {
                FontFamily = "BrinoZa",
                Glyph = glyph,
                Color = StaticResource<Color>(colorKey)
            };
        }

        private static TapGestureRecognizer CommandTap(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The path is resolved against the BindingContext the recognizer inherits from its
            // view.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        private static Image ActionIcon(ImageSource source)
        {
            return new Image
            {
                Style = StaticResource<Style>("BrandDetailActionButtonIconStyle"),
                Source = source
            };
        }

        private static Label ActionLabel(string text)
        {
            var label = new Label
            {
                Style = StaticResource<Style>("BrandDetailActionButtonLabelStyle")
            };
            // Null leaves Text unset so a later binding, as on the market plan label, supplies it.
            if (text != null)
            {
                label.Text = text;
            }
            return label;
        }

        private static PancakeView ActionButton(Image icon, Label label, string commandPath)
        {
            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { icon, label }
            };
            // The tap is attached to the inner stack, so taps land on the icon and label area.
            content.GestureRecognizers.Add(CommandTap(commandPath));

            return new PancakeView
            {
                Style = StaticResource<Style>("BrandDetailActionButtonPancakeStyle"),
                Content = content
            };
        }
    }
}
