/*
 * Builds the whole landing page in code: a full-screen carousel of four onboarding slides, a logo,
 * sign-in, activate and guest buttons, a page indicator, a help control and a loading overlay, all
 * stacked in an absolute layout. Buttons and the overlay bind commands and a ShowLoadingScreen
 * flag from the binding context. The sign-in button's text colour follows the carousel position
 * through data triggers. Page styles are added to Resources before any control reads them through
 * GetResource.
 */
using PriroNia.Components;
using PriroNia.Controls;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace PriroNia.Pages
{
    public partial class LandingPage : BaseContentPage
    {
        /// <summary>
        /// Assigned inside InitializeComponent. It must exist before AddPositionTrigger binds to it
        /// and before the constructor sets its item template.
        /// </summary>
        private CarouselView Carousel;
        /// <summary>
        /// The same instance is the carousel's IndicatorView and is also placed in the actions
        /// stack, so it appears below the buttons.
        /// </summary>
        private IndicatorView indicatorView;

        public LandingPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent because Carousel is null until then.
            Carousel.ItemTemplate = CreateCarouselItemTemplate();
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("invertedBoolConverter", new InvertedBoolConverter());

            var disabledButton = new Style(typeof(Button));
            disabledButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            Resources.Add("DisabledButton", disabledButton);

            var actionButtonStyle = new Style(typeof(Button));
            actionButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 0 });
            actionButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d });
            actionButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 1000d });
            actionButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            actionButtonStyle.Setters.Add(new Setter { Property = Button.TextTransformProperty, Value = TextTransform.None });
            actionButtonStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.White });
            actionButtonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 1d });
            actionButtonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = "SelvelixBold" });
            actionButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = GetResource("AppOrange") });
            Resources.Add("ActionButtonStyle", actionButtonStyle);

            BackgroundColor = Color.DarkGray;
            NavigationPage.SetHasNavigationBar(this, false);

            var rootLayout = new AbsoluteLayout();

            var mainGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);

            indicatorView = new IndicatorView();

            Carousel = new CarouselView
            {
                IndicatorView = indicatorView,
                Loop = false,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.Mandatory
                },
                ItemsSource = new[]
                {
                    CreateSlide("PreSignIn4", "6*,47*, *",
                        CreateHeading("Navigate To Your"),
                        CreateHeading("Favorite Showrooms", new Thickness(0, -18, 0, 10)),
                        CreateDescription("Floor Maps Help You Find Your Way Around Market With Point-To-Point Directions")),
                    CreateSlide("PreSignIn1", "6*,47*",
                        CreateHeading("Scan & Save"),
                        CreateHeading("Showrooms You Love", new Thickness(0, -18, 0, 10)),
                        CreateDescription("Save Showrooms To Help Curate Your Market Experience")),
                    CreateSlide("PreSignIn2", "6*,47*",
                        CreateHeading("Take Pictures Of Your"),
                        CreateHeading("Favorite Items", new Thickness(0, -18, 0, 10)),
                        CreateDescription("All Your Favorite Photos Organized By Showroom", new Thickness(0, 0, 35, 0))),
                    CreateSlide("PreSignIn3", "6*,47*",
                        CreateHeading("View Your", new Thickness(0, 30, 0, 0)),
                        CreateHeading("Market Activity", new Thickness(0, -18, 0, 10)),
                        CreateDescription("See Visited Showrooms And Manage Your Custom Photo Albums After Market"))
                }
            };
            Carousel.SetBinding(CarouselView.PositionProperty, "Position");

            mainGrid.Children.Add(Carousel);

            var logoGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                },
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(logoGrid, 0);

            var logo = new Image
            {
                Style = (Style)GetResource("LandingPageLogoStyle"),
                Margin = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(16, 24, 0, 0)
                    : Device.RuntimePlatform == Device.Android ? new Thickness(16, 8, 0, 0) : new Thickness(),
                Source = new FontImageSource
                {
                    FontFamily = "BrinoZa",
                    Glyph = "\uE9E2",
                    Color = Color.White
                }
            };
            logoGrid.Children.Add(logo);
            mainGrid.Children.Add(logoGrid);

            var actionsLayout = new StackLayout
            {
                Margin = new Thickness(20, 0, 20, 40),
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 8,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(actionsLayout, 0);

            var signInButton = CreateActionButton("SIGN IN", "SignInCommand");
            signInButton.BackgroundColor = Color.White;
            signInButton.BorderWidth = 1;
            AddPositionTrigger(signInButton, "0", "TextColorDark");
            AddPositionTrigger(signInButton, "1", "AppOrange");
            AddPositionTrigger(signInButton, "2", "AppBlue");
            AddPositionTrigger(signInButton, "3", "AppDarkGreen");
            actionsLayout.Children.Add(signInButton);

            var secondaryButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0
            };

            var activateButton = CreateActionButton("ACTIVATE ACCOUNT", "SignUpCommand");
            activateButton.Margin = new Thickness(0, 16, 0, 0);
            activateButton.BackgroundColor = Color.Transparent;
            activateButton.BorderColor = Color.White;
            activateButton.BorderWidth = 1;
            activateButton.FontFamily = "SelvelixBold";
            activateButton.TextColor = Color.White;
            secondaryButtons.Children.Add(activateButton);

            var guestButton = CreateActionButton("CONTINUE AS GUEST", "AnonymousSignInCommand");
            guestButton.Margin = new Thickness(0, 24, 0, 0);
            guestButton.BackgroundColor = Color.Transparent;
            guestButton.BorderWidth = 0;
            guestButton.FontFamily = "SelvelixBold";
            guestButton.TextColor = Color.White;
            secondaryButtons.Children.Add(guestButton);

            actionsLayout.Children.Add(secondaryButtons);

            indicatorView.Margin = new Thickness(16);
            indicatorView.Count = 4;
            indicatorView.IndicatorColor = Color.Gray;
            indicatorView.IndicatorSize = 12;
            indicatorView.SelectedIndicatorColor = Color.White;
            actionsLayout.Children.Add(indicatorView);

            var helpAndSupport = new HelpAndSupportControl
            {
                Margin = new Thickness(0, 8, 0, 0),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(helpAndSupport, 1);
            helpAndSupport.SetBinding(HelpAndSupportControl.GetHelpCommandProperty, "GetHelpCommand");
            helpAndSupport.SetValue(HelpAndSupportControl.TextColorProperty, Color.White);
            actionsLayout.Children.Add(helpAndSupport);

            mainGrid.Children.Add(actionsLayout);
            rootLayout.Children.Add(mainGrid);

            var loadingLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80
            };
            AbsoluteLayout.SetLayoutBounds(loadingLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(loadingLayout, AbsoluteLayoutFlags.All);
            loadingLayout.SetBinding(VisualElement.IsEnabledProperty, "ShowLoadingScreen");

            var activityIndicator = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 80,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                Color = Color.White
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "ShowLoadingScreen");
            loadingLayout.Children.Add(activityIndicator);
            rootLayout.Children.Add(loadingLayout);

            Content = rootLayout;
        }

        /// <summary>
        /// Page resources win over application resources, so a page key such as ActionButtonStyle
        /// hides any application entry with the same name.
        /// </summary>
        private object GetResource(string key)
        {
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }

        private DisablingButton CreateActionButton(string text, string commandPath)
        {
            var button = new DisablingButton
            {
                HeightRequest = 48,
                Style = (Style)GetResource("ActionButtonStyle"),
                Text = text,
                WidthRequest = 1000
            };
            // Each command path is resolved against the page's binding context.
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetDynamicResource(DisablingButton.DisabledStyleProperty, "DisabledButton");
            // Inverting ShowLoadingScreen disables every action button while loading is shown.
            button.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("ShowLoadingScreen", converter: (IValueConverter)GetResource("invertedBoolConverter")));
            return button;
        }

        private void AddPositionTrigger(Button button, string position, string colorKey)
        {
            // Binds straight to the carousel rather than the binding context. Each call adds one
            // trigger, for example position "2" sets the text colour to AppBlue.
            var trigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("Position", source: Carousel),
                Value = position
            };
            trigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = GetResource(colorKey) });
            button.Triggers.Add(trigger);
        }

        private static ContentView CreateSlide(string imageSource, string androidRowDefinitions, params Label[] labels)
        {
            var grid = new Grid();
            // iOS always uses two rows, Android uses the caller's string, and any other platform
            // gets no row definitions.
            string rowDefinitions = Device.RuntimePlatform == Device.iOS
                ? "15*,40*"
                : Device.RuntimePlatform == Device.Android ? androidRowDefinitions : null;
            if (rowDefinitions != null)
            {
                grid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(rowDefinitions);
            }

            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = imageSource
            };
            Grid.SetRow(image, 0);
            // Spanning three rows lets the image fill the slide under the three-row Android layout
            // of the first slide.
            Grid.SetRowSpan(image, 3);
            grid.Children.Add(image);

            var textLayout = new StackLayout
            {
                Margin = new Thickness(20, 0, 20, 320),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(textLayout, 1);
            foreach (var label in labels)
            {
                textLayout.Children.Add(label);
            }
            grid.Children.Add(textLayout);

            return new ContentView
            {
                Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(-2, -2, 0, 0) : new Thickness(0),
                Content = grid
            };
        }

        private static Label CreateHeading(string text, Thickness margin = default(Thickness))
        {
            return new Label
            {
                Margin = margin,
                FontFamily = "SelvelixBlack",
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Text = text,
                TextColor = Color.White,
                TextTransform = TextTransform.Uppercase
            };
        }

        private static Label CreateDescription(string text, Thickness margin = default(Thickness))
        {
            return new Label
            {
                Margin = margin,
                FontFamily = "SelvelixBook",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = text,
                TextColor = Color.White
            };
        }

        #region Private Methods
        private static DataTemplate CreateCarouselItemTemplate()
        {
            // The items are already views, so each template instance binds its Content to the item
            // itself.
            return new DataTemplate(() =>
            {
                var itemView = new ContentView();
                itemView.SetBinding(ContentView.ContentProperty, ".");
                return itemView;
            });
        }
        #endregion
    }
}
