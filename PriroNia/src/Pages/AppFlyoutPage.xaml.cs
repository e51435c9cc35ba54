/*
 * Builds the flyout menu page in code. InitializeComponent assembles a scrolling stack of user
 * labels, a past-markets list and tappable links. Each of these binds by property name to an
 * AppFlyoutPageModel-shaped BindingContext. Each past-market card comes from a DataTemplate whose
 * tap command is reached through the page's own BindingContext, with the tapped item passed as the
 * parameter. Colours and the date converter are looked up by key in page resources first, then in
 * application resources. On appearing, the page disables swipe gestures on its grandparent when
 * that is a MarketMasterDetailNavigationContainer.
 */
using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
 public partial class AppFlyoutPage : BaseContentPage
 {
  public AppFlyoutPage()
  {
   InitializeComponent();
  }
  protected override void OnAppearing()
  {
   base.OnAppearing();
   // The null-conditional chain makes this a no-op when there is no parent or grandparent, or when
   // the grandparent is some other type.
   if (Parent?.Parent is MarketMasterDetailNavigationContainer containerPage)
   {
    containerPage.IsGestureEnabled = false; //Allow user to exit a popup page with swipe gesture, while not allowing a flyout with a swipe gesture.
   }
  }

        /// <summary>
        /// Holds this page so the item template can name it as an explicit binding source, since
        /// template views otherwise bind to their item.
        /// </summary>
        private BaseContentPage AppFlyout;

        private ScrollView MainView;

        /// <summary>
        /// AppFlyout is assigned first because the template lambda reads it whenever an item view
        /// is created. The binding paths use nameof only to keep the strings in step with the page
        /// model, and they still resolve at runtime.
        /// </summary>
        private void InitializeComponent()
        {
            AppFlyout = this;

            var closeButton = new Button { Text = "Close", HorizontalOptions = LayoutOptions.End };
            closeButton.SetBinding(Button.CommandProperty, nameof(AppFlyoutPageModel.CloseFlyoutCommand));

            var initialsLabel = new Label { FontAttributes = FontAttributes.Bold };
            initialsLabel.SetBinding(Label.TextProperty, nameof(AppFlyoutPageModel.UserInitials));

            var fullNameLabel = new Label();
            fullNameLabel.SetBinding(Label.TextProperty, nameof(AppFlyoutPageModel.UserFullName));

            var emailLabel = new Label();
            emailLabel.SetBinding(Label.TextProperty, nameof(AppFlyoutPageModel.UserEmail));

            var pastMarketsView = new CollectionView();
            pastMarketsView.SetBinding(VisualElement.HeightRequestProperty, nameof(AppFlyoutPageModel.PastMarketsHeightRequest));
            pastMarketsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(AppFlyoutPageModel.MarketActivities));
            pastMarketsView.ItemTemplate = CreateMarketItemTemplate();

            var marketActivityLayout = new StackLayout { Children = { pastMarketsView } };
            marketActivityLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(AppFlyoutPageModel.HasMarketActivity));

            var oblaDorAndMoreLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.OblaDorAndMoreTappedCommand));
            oblaDorAndMoreLabel.SetBinding(Label.TextProperty, nameof(AppFlyoutPageModel.OblaDorAndMoreLinkText));

            var helpAndSupportLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.HelpAndSupportTappedCommand));
            helpAndSupportLabel.Text = "Help & Support";

            var giveFeedbackLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.GiveFeedbackTappedCommand));
            giveFeedbackLabel.Text = "Give Feedback";

            var developerToolsLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.ShowDevelopmentToolsCommand));
            developerToolsLabel.Text = "Developer Tools";
            developerToolsLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(AppFlyoutPageModel.ShouldShowDeveloperTools));

            var resetTutorialsLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.ResetTutorialsCommand));
            resetTutorialsLabel.Text = "Reset Tutorials";
            resetTutorialsLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(AppFlyoutPageModel.IsUserSignedInAsGuest));

            var signOutLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.SignOutCommand));
            signOutLabel.SetBinding(Label.TextProperty, nameof(AppFlyoutPageModel.SignOutText));

            var sellerAccessLabel = CreateTappableLabel(nameof(AppFlyoutPageModel.SellerAccessTappedCommand));
            sellerAccessLabel.Text = "Seller Access";
            sellerAccessLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(AppFlyoutPageModel.ShouldShowSellerAccess));

            var appVersionLabel = new Label { FontSize = 12 };
            appVersionLabel.SetBinding(Label.TextProperty, nameof(AppFlyoutPageModel.AppVersion));

            MainView = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(16),
                    Spacing = 12,
                    Children =
                    {
                        closeButton,
                        initialsLabel,
                        fullNameLabel,
                        emailLabel,
                        marketActivityLayout,
                        oblaDorAndMoreLabel,
                        helpAndSupportLabel,
                        giveFeedbackLabel,
                        developerToolsLabel,
                        resetTutorialsLabel,
                        signOutLabel,
                        sellerAccessLabel,
                        appVersionLabel
                    }
                }
            };

            Content = MainView;
            // A FlyoutPage refuses a flyout page without a title.
            Title = "Menu";
        }

        /// <summary>
        /// The gesture recognizer inherits the label's BindingContext, so commandPath resolves
        /// against the page model. Callers set Text and visibility afterwards.
        /// </summary>
        private static Label CreateTappableLabel(string commandPath)
        {
            var label = new Label();
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tapGesture);
            return label;
        }

        #region Public Static Properties

        /// <summary>
        /// Defaults to true, so the property reads true until something sets it.
        /// </summary>
        public static readonly BindableProperty IsPresentedAfterNavigationProperty =
          BindableProperty.Create("IsPresentedAfterNavigation", typeof(bool), typeof(AppFlyoutPage), true);
        #endregion

        #region Public Properties

        public bool IsPresentedAfterNavigation
        {
            get { return (bool)GetValue(IsPresentedAfterNavigationProperty); }
            set { SetValue(IsPresentedAfterNavigationProperty, value); }
        }
        #endregion

        #region Private Methods

        private DataTemplate CreateMarketItemTemplate()
        {
            // The factory runs once per realised item, building fresh views each time.
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The card's context is the market activity item, so this path goes through the
                // page's BindingContext to reach MarketSelectedCommand on the page model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.MarketSelectedCommand", source: AppFlyout));
                // "." binds the whole item, so the command receives the tapped market activity.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var loadingIndicator = new ActivityIndicator
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Color = (Color)FindResource("TextColorDark")
                };
                // The indicator shares row 0, column 0 with textStack and overlays its right end.
                // It is shown only while the item's IsLoading is true.
                Grid.SetRow(loadingIndicator, 0);
                Grid.SetRowSpan(loadingIndicator, 1);
                Grid.SetColumn(loadingIndicator, 0);
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading"));

                var channelLabel = new Label
                {
                    Margin = new Thickness(0),
                    FontFamily = "AndmoreBold",
                    FontSize = 16,
                    TextColor = (Color)FindResource("TextColorDark"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                channelLabel.SetBinding(Label.TextProperty, new Binding("BuyerMarket.ChannelName"));

                var datesLabel = new Label
                {
                    Margin = new Thickness(0),
                    FontFamily = "AndmoreBook",
                    FontSize = 14,
                    TextColor = (Color)FindResource("TextColorDark"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The converter receives FromDate and ToDate in that order.
                datesLabel.SetBinding(Label.TextProperty, new MultiBinding
                {
                    Converter = (IMultiValueConverter)FindResource("pastMarketDateOneWayConverter"),
                    Bindings =
                    {
                        new Binding("BuyerMarket.Market.FromDate"),
                        new Binding("BuyerMarket.Market.ToDate")
                    }
                });

                var textStack = new StackLayout
                {
                    Spacing = 4,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { channelLabel, datesLabel }
                };
                Grid.SetRow(textStack, 0);
                Grid.SetColumn(textStack, 0);

                var arrowImage = new Image
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 15,
                    Source = new FontImageSource
                    {
                        FontFamily = "VelvizaIcons",
                        Glyph = "\uE927",
                        Color = (Color)FindResource("TextColorLight")
                    }
                };
                // The row defaults to 0, so the arrow sits in the fixed 24-unit column beside the
                // text.
                Grid.SetColumn(arrowImage, 1);

                // The star column takes all width left after the 24-unit arrow column.
                var contentGrid = new Grid
                {
                    Margin = new Thickness(0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(24) }
                    }
                };
                contentGrid.Children.Add(loadingIndicator);
                contentGrid.Children.Add(textStack);
                contentGrid.Children.Add(arrowImage);

                var cardFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 0, 12),
                    Padding = new Thickness(20, 12, 25, 12),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#D6E2DF"),
                    CornerRadius = 6,
                    HasShadow = false,
                    Content = contentGrid
                };
                cardFrame.GestureRecognizers.Add(tapGesture);

                return cardFrame;
            });
        }

        /// <summary>
        /// A page resource shadows an application resource with the same key. When the key is in
        /// neither dictionary, the application dictionary's indexer throws rather than returning
        /// null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
        #endregion
 }
}
