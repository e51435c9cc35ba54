/*
 * Code-behind for a market tab view that adds code-built market sections under its XAML layout,
 * fades the scan button out and back in when tutorial popups send messages, and slides a header
 * grid as the user scrolls. The constructor must run InitializeComponent before it fills
 * MarketSections and subscribes to the two tutorial messages. ScrollView_Scrolled carries
 * lastHeaderY and lastScrollY from one event to the next, so each header position is built from
 * the previous one. It also cross-fades the header logo against the title of the tabbed view
 * manager, which it resolves from FreshIOC. LoadDataTemplate builds one card per market plan item
 * and reads colours and converters through FindTemplateResource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FreshMvvm;
using PriroNia.Constants;
using PriroNia.Controls;
using PriroNia.ViewModels;
using PriroNia.Pages;
using PriroNia.Interfaces;

namespace PriroNia.TabViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeView : LifecycleContentView
    {
        #region constants
        /// <summary>
        /// Farthest the header grid moves upward: every computed translation is clamped to the
        /// range -124 to 0.
        /// </summary>
        private const double HeaderGridHeight = 124;
        /// <summary>
        /// While scrolling back toward the top with the content still more than 70 units down, the
        /// header is held at -70 instead of coming all the way back.
        /// </summary>
        private const double SearchBarHeight = 70;
        /// <summary>
        /// Divisor for both opacities: a translation of -27 gives the title 27 / 54 = 0.5 and the
        /// logo 1 - 0.5 = 0.5.
        /// </summary>
        private const double HeaderImageHeight = 54;
        #endregion constants

        #region fields
        /// <summary>
        /// Translation applied to the header by the last processed event; it starts at 0 and stays
        /// between -124 and 0.
        /// </summary>
        private double lastHeaderY;
        /// <summary>
        /// Scroll offset of the last processed event; events dropped by the range checks leave it
        /// unchanged.
        /// </summary>
        private double lastScrollY;
        /// <summary>
        /// Set once a non-null PageTitle has been pushed to the tabbed view manager; until then
        /// every scroll event tries again.
        /// </summary>
        private bool isTitleInitialized;
        #endregion fields

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MarketHomeView"/> class.
        /// </summary>
        public MarketHomeView()
        {
            this.InitializeComponent();
            // MarketSections is a XAML-named element assigned inside InitializeComponent, so this
            // line has to come after that call.
            this.MarketSections.Content = this.BuildMarketSections();

            // The view subscribes as itself; a message from TutorialPopupPage starts a 250 ms fade
            // of the scan button to opacity 0 and does not block the sender.
            MessagingCenter.Subscribe<TutorialPopupPage>(
                this,
                TutorialConstants.TutorialCameraButtonAppearingEvent,
                async (sender) =>
                {
                    await MarketHomeScanSnapButton.FadeTo(0, 250);
                });

            // The matching message fades the scan button back to full opacity over the same 250
            // ms.
            MessagingCenter.Subscribe<TutorialPopupPage>(
                this,
                TutorialConstants.TutorialCameraButtonDisappearingEvent,
                async (sender) =>
                {
                    await MarketHomeScanSnapButton.FadeTo(1, 250);
                });
        }
        #endregion constructor

        #region control event handlers
        /// <summary>
        /// Handles the Scrolled event of the ScrollView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ScrolledEventArgs"/> instance containing the event data.</param>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Resolved again on every scroll event and used both for the one-time title setup and
            // for the title opacity below.
            var stateManager =
                FreshIOC.Container.Resolve<IAppStateManager>();

            // Until the title is set, a binding context that is not a MarketHomeViewModel ends the
            // handler early, so the header does not move at all.
            if( !isTitleInitialized)
            {
                var model = this.BindingContext as MarketHomeViewModel;
                if( model == null)
                {
                    return;
                }
                // The title starts at opacity 0, so it first appears only as the header moves up.
                // If PageTitle is still null, the flag stays false and this scroll is processed
                // anyway.
                if( model.PageTitle != null)
                {
                    stateManager.TabbedViewManager.Title = model.PageTitle;
                    stateManager.TabbedViewManager.TitleOpacity = 0;
                    this.isTitleInitialized = true;
                }
            }

            // Negative offsets are dropped without updating lastScrollY, so the next accepted
            // event measures its delta from the last offset that was accepted.
            if (e.ScrollY < 0)
            {
                return;
            }

            // Largest valid offset is the content height minus the viewport height; events past it
            // are dropped the same way.
            var max = this.ScrollingView.ContentSize.Height - this.ScrollingView.Height;
            if (e.ScrollY > max)
            {
                return;
            }

            // Positive when the content moves back toward the top. For example, going from offset
            // 200 to 150 gives deltaY 50, and a header at -124 moves to -74.
            var deltaY = this.lastScrollY - e.ScrollY;
            var searchBarAmount = this.lastHeaderY + deltaY;

            // Clamping keeps the header between fully hidden (-124) and its resting place (0),
            // whatever the size of the jump.
            if (searchBarAmount < -HeaderGridHeight)
            {
                searchBarAmount = -HeaderGridHeight;
            }
            else if (searchBarAmount > 0)
            {
                searchBarAmount = 0;
            }

            // Continuing the example: scrolling up from -74 by another 50 gives -24, which is at
            // least -70 while the offset 150 is above 70, so the header is held at -70. It only
            // returns toward 0 once the offset is 70 or less.
            if (deltaY > 0)
            {
                if (searchBarAmount >= -(SearchBarHeight) && Math.Abs(e.ScrollY) > (Math.Abs(SearchBarHeight)))
                {
                    searchBarAmount = -(SearchBarHeight);
                }
            }
            // Both opacities come from the same translation, so the title fades in as the logo
            // fades out. At -124 the quotient is about 2.3, and that value is assigned as it
            // stands.
            stateManager.TabbedViewManager.TitleOpacity =
                Math.Abs(searchBarAmount) / HeaderImageHeight;
            this.HeaderMarketLogo.Opacity =
                1 - (Math.Abs(searchBarAmount) / HeaderImageHeight);

            // A 1 ms animation that keeps the current X position. It is not awaited, so the
            // handler stores its state right away and the next event can start a new animation.
            this.HeaderGrid.TranslateTo(this.HeaderGrid.TranslationX, searchBarAmount, 1);
            // The clamped value is stored, not the raw sum, so the next delta starts from where
            // the header actually is.
            this.lastHeaderY = searchBarAmount;
            this.lastScrollY = e.ScrollY;
        }
        #endregion control event handlers

        #region Bindable Properties

        #region Is Fully Registered Property

        /// <summary>
        /// Backing bindable property for <see cref="IsFullyRegistered"/>.
        /// </summary>
        public static readonly BindableProperty IsFullyRegisteredProperty = BindableProperty.Create(nameof(IsFullyRegistered), typeof(bool), typeof(MarketHomeView), false);

        /// <summary>
        /// Gets or sets a value indicating whether this instance is fully registered.
        /// </summary>
        /// <value>True/False indicating whether the instance is fully registered.</value>
        public bool IsFullyRegistered
        {
            // Values are held in the bindable property store, so XAML bindings can set them; the
            // default is false.
            get => (bool)GetValue(IsFullyRegisteredProperty);
            set => SetValue(IsFullyRegisteredProperty, value);
        }


        #endregion

        #region Buyer Market Name Property

        /// <summary>
        /// Backing bindable property for <see cref="BuyerMarketName"/>.
        /// </summary>
        public static readonly BindableProperty BuyerMarketNameProperty = BindableProperty.Create(nameof(BuyerMarketName), typeof(string), typeof(MarketHomeView), default(string));

        /// <summary>
        /// Gets or sets the buyer market's name.
        /// </summary>
        /// <value>The buyer market name.</value>
        public string BuyerMarketName
        {
            get => (string)GetValue(BuyerMarketNameProperty);
            set => SetValue(BuyerMarketNameProperty, value);
        }


        #endregion

        #region Buyer Market URL Property

        /// <summary>
        /// Backing bindable property for <see cref="BuyerMarketUrl"/>.
        /// </summary>
        public static readonly BindableProperty BuyerMarketUrlProperty = BindableProperty.Create(nameof(BuyerMarketUrl), typeof(string), typeof(MarketHomeView), default(string));

        /// <summary>
        /// Gets or sets the buyer market's URL.
        /// </summary>
        /// <value>The buyer market's URL.</value>
        public string BuyerMarketUrl
        {
            get => (string)GetValue(BuyerMarketUrlProperty);
            set => SetValue(BuyerMarketUrlProperty, value);
        }
    
        #endregion

        #region Show Buyer Section Property

        /// <summary>
        /// Backing bindable property for <see cref="ShowBuyerSection"/>.
        /// </summary>
        public static readonly BindableProperty ShowBuyerSectionProperty = BindableProperty.Create(nameof(ShowBuyerSection), typeof(bool), typeof(MarketHomeView), false);

        /// <summary>
        /// Gets or sets a value indicating whether the Market home page should show the Buyer's selected market.
        /// </summary>
        /// <value>True/False indicating whether to show the market section of the page.</value>
        public bool ShowBuyerSection
        {
            get => (bool)GetValue(ShowBuyerSectionProperty);
            set => SetValue(ShowBuyerSectionProperty, value);
        }

        #endregion

        #region Show Item Section Property

        /// <summary>
        /// Backing bindable property for <see cref="ShowItemSection"/>.
        /// </summary>
        public static readonly BindableProperty ShowItemSectionProperty = BindableProperty.Create(nameof(ShowItemSection), typeof(bool), typeof(MarketHomeView), false);

        /// <summary>
        /// Gets or sets a value indicating whether the Market home page should show the item section or not.
        /// </summary>
        /// <value>True/False indicating whether to show the market section or not.</value>
        public bool ShowItemSection
        {
            get => (bool)GetValue(ShowItemSectionProperty);
            set => SetValue(ShowItemSectionProperty, value);
        }

        #endregion

        #region ShowNotParticipatingSection Property

        /// <summary>
        ///  Backing bindable property for <see cref="ShowNotParticipatingSection"/>
        /// </summary>
        public static readonly BindableProperty ShowNotParticipatingSectionProperty = BindableProperty.Create(nameof(ShowNotParticipatingSection), typeof(bool), typeof(MarketHomeView), false);

        /// <summary>
        /// Gets or sets a value for showing or hiding the not participating section in the market view.
        /// </summary>
        /// <value>True/False indicating whether to show the not participating section in the market view.</value>
        public bool ShowNotParticipatingSection
        {
            get => (bool)GetValue(ShowNotParticipatingSectionProperty);
            set => SetValue(ShowNotParticipatingSectionProperty, value);
        }
    
        #endregion

        #endregion

        #region Market Sections

        /// <summary>
        /// Builds the log in, registration, market plan and market detail sections,
        /// bound to a <see cref="MarketHomeViewModel"/>.
        /// </summary>
        /// <returns>The layout holding the sections.</returns>
        private View BuildMarketSections()
        {
            // These bindings name no source, so they resolve against the BindingContext the built
            // layout inherits from this view, which the paths expect to be a MarketHomeViewModel.
            var logInButton = new Button { Text = "Log In Now" };
            logInButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.ShouldShowLogInNow));
            logInButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowLogInNowCommand));

            var registerButton = new Button { Text = "Register Now" };
            // The register button and the registration summary button share the
            // ShouldShowRegisterSection flag. The summary button also sits inside
            // registeredSection, so it shows only when IsUserRegistered is true as well.
            registerButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.ShouldShowRegisterSection));
            registerButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowRegisterNowCommand));

            // Each plan item is rendered by LoadDataTemplate, which the DataTemplate calls once
            // for every card it creates.
            var marketPlanList = new CollectionView();
            marketPlanList.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.HasMarketPlan));
            marketPlanList.SetBinding(ItemsView.ItemsSourceProperty, nameof(MarketHomeViewModel.MarketPlanItems));
            marketPlanList.ItemTemplate = new DataTemplate(LoadDataTemplate);

            var plannerButton = new Button { Text = "Market Planner" };
            // Visible only when HasMarketPlan is true and the parent registeredSection is visible
            // too.
            plannerButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.HasMarketPlan));
            plannerButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowMarketPlannerCommand));

            var summaryButton = new Button { Text = "Registration Summary" };
            summaryButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.ShouldShowRegisterSection));
            summaryButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowRegistrationSummaryCommand));

            var registeredSection = new StackLayout { Children = { plannerButton, summaryButton } };
            registeredSection.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.IsUserRegistered));

            // Dotted paths walk the nested BuyerMarket.Market object on the binding context, while
            // MarketName is read straight from the view model; the children show top to bottom in
            // this order.
            var marketSection = new StackLayout
            {
                Children =
                {
                    BoundLabel("BuyerMarket.Market.ChannelName"),
                    BoundList("BuyerMarket.Market.Categories"),
                    BoundLabel("BuyerMarket.Market.FromDate"),
                    BoundLabel(nameof(MarketHomeViewModel.MarketName)),
                    BoundLabel("BuyerMarket.Market.Season"),
                    BoundLabel("BuyerMarket.Market.ToDate"),
                },
            };

            var concurrentMarketSection = new StackLayout
            {
                Children =
                {
                    BoundList("BuyerMarket.Market.ConcurrentMarket.Categories"),
                    BoundLabel("BuyerMarket.Market.ConcurrentMarket.Period.FromDate"),
                    BoundLabel(nameof(MarketHomeViewModel.ConcurrentMarketName)),
                    BoundLabel("BuyerMarket.Market.ConcurrentMarket.Season"),
                    BoundLabel("BuyerMarket.Market.ConcurrentMarket.Period.ToDate"),
                },
            };
            // The concurrent-market block depends on BuyerMarket.HasConcurrentMarket, separate
            // from the main market block, which has no visibility binding.
            concurrentMarketSection.SetBinding(IsVisibleProperty, "BuyerMarket.HasConcurrentMarket");

            // Stack order sets the display order: account actions first, then plan items, then the
            // market details.
            return new StackLayout
            {
                Children =
                {
                    logInButton,
                    registerButton,
                    marketPlanList,
                    registeredSection,
                    marketSection,
                    concurrentMarketSection,
                },
            };
        }

        /// <summary>
        /// Creates a label whose text is bound to the given path.
        /// </summary>
        /// <param name="path">The binding path.</param>
        /// <returns>The bound label.</returns>
        private static Label BoundLabel(string path)
        {
            // With no source given, the path is resolved against whatever BindingContext the label
            // inherits, which is a list item when it is used inside BoundList.
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Creates a layout listing the strings found at the given path.
        /// </summary>
        /// <param name="path">The binding path.</param>
        /// <returns>The bound layout.</returns>
        private static StackLayout BoundList(string path)
        {
            var layout = new StackLayout();
            // Each generated child is a label bound to ".", that is, to the item itself, so the
            // source collection is expected to hold values that can be shown as text.
            BindableLayout.SetItemTemplate(layout, new DataTemplate(() => BoundLabel(".")));
            layout.SetBinding(BindableLayout.ItemsSourceProperty, path);
            return layout;
        }

        #endregion

        /// <summary>
        /// Builds one plan card. Its binding context becomes the plan item, so the relative paths
        /// Logo, BrandName, FormattedLocation and DateLastVisited are read from that item, while
        /// the tap command comes from the page.
        /// </summary>
        internal object LoadDataTemplate()
        {
            {
                var theFrame = new ContentView { Padding = 5 };
                // Each card gets a fresh name scope of its own rather than sharing the view's.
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
                    // The tap command is bound through the named page's BindingContext, so tapping
                    // runs the page view model's PlanItemTappedCommand, not a command on the item.
                    var source = this.FindByName<object>("TheMarketHomePage");
                    var path = "BindingContext.PlanItemTappedCommand";
                    var bindingBase = new Binding(path, source: source);

                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, bindingBase);
                    // "." hands the tapped plan item itself to the command as its parameter.
                    var bindingBase1 = new Binding(".");

                    tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, bindingBase1);

                    border.GestureRecognizers.Add(tapGestureRecognizer);

                    // Four rows in order: status icon, brand image, brand name, location. The last
                    // row takes the leftover height, and RowSpacing 0 leaves only margins between
                    // rows.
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
                        // Looked up through FindTemplateResource, which starts at this view rather
                        // than at the card being built.
                        fontImageSource.Color = (Color)FindTemplateResource("AppDarkGreen");
                        image.Source = fontImageSource;

                        {
                            // When DateLastVisited, after passing through the converter, matches
                            // "True", the trigger narrows the icon from 19 to 17, removes its top
                            // margin and swaps in a second glyph from the same font. Otherwise the
                            // settings above stay.
                            var dataTrigger = new DataTrigger(typeof(Image));
                            var source2 = FindTemplateResource("VisibilityOneWayConverter");
                            var str2 = "DateLastVisited";
                            var bindingBase2 = new Binding(str2, converter: (IValueConverter)source2);
                            dataTrigger.Binding = bindingBase2;
                            // The trigger value is the string "True", not a bool, so it must match
                            // what the converter produces.
                            dataTrigger.Value = (object)"True";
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
                            var trigger = Image.SourceProperty;
                            setter.Property = trigger;
                            setter.Value = (object)fontImageSource1;
                            dataTrigger.Setters.Add(setter);
                            image.Triggers.Add(dataTrigger);
                        }
                        subGrid.Children.Add(image);
                    }
                    {
                        // Row 1 shows the item's Logo through the BrandLogo bindable property,
                        // with 5 units of space below.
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
                        // The brand name is kept to one line and cut off at the end when it is too
                        // long.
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
                        // No MaxLines is set here, unlike the brand name label above, so
                        // truncation depends on the available space.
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
        /// Walks from this view up through its parents and returns the first match in any
        /// VisualElement's Resources, so the nearest dictionary wins. While the view has no parent,
        /// only its own resources are checked.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement && visualElement.Resources != null
                    && visualElement.Resources.TryGetValue(key, out var value))
                    return value;
            }
            // Last resort is the application-wide dictionary; its indexer throws when the key is
            // found nowhere.
            return Application.Current.Resources[key];
        }
    }
}
