using PriroNia.Controls;
using PriroNia.DataStorage.Models;
using PriroNia.Effects;
using PriroNia.ViewModels;

using EvsaVia.OblaDor.Realm;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.TabViews
{
    /// <summary>
    /// The MarketHome view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketHomeView : LifecycleContentView
    {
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
            // The default is false, so the view treats a buyer as not fully registered until this
            // is set or bound.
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
            // The default is false, so the buyer section starts hidden.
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
        private static View BuildMarketSections()
        {
            var logInButton = new Button { Text = "Log In Now" };
            // Log In and Register are bound to different view model flags. Both can show at once,
            // or neither, depending on what the view model reports.
            logInButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.ShouldShowLogInNow));
            logInButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowLogInNowCommand));

            var registerButton = new Button { Text = "Register Now" };
            // This button and the registration summary button share ShouldShowRegisterSection.
            // However, the summary button also sits inside registeredSection, so it shows only
            // when IsUserRegistered is also true.
            registerButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.ShouldShowRegisterSection));
            registerButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowRegisterNowCommand));

            var marketPlanList = new CollectionView();
            // The plan list and the planner button share HasMarketPlan. The planner button is also
            // inside registeredSection, so it additionally needs IsUserRegistered.
            marketPlanList.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.HasMarketPlan));
            marketPlanList.SetBinding(ItemsView.ItemsSourceProperty, nameof(MarketHomeViewModel.MarketPlanItems));

            var plannerButton = new Button { Text = "Market Planner" };
            plannerButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.HasMarketPlan));
            plannerButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowMarketPlannerCommand));

            var summaryButton = new Button { Text = "Registration Summary" };
            summaryButton.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.ShouldShowRegisterSection));
            summaryButton.SetBinding(Button.CommandProperty, nameof(MarketHomeViewModel.ShowRegistrationSummaryCommand));

            var registeredSection = new StackLayout { Children = { plannerButton, summaryButton } };
            // Hiding this layout hides both of its buttons, whatever their own IsVisible bindings
            // say.
            registeredSection.SetBinding(IsVisibleProperty, nameof(MarketHomeViewModel.IsUserRegistered));

            // Most of these paths go through BuyerMarket.Market. If that property or Market is
            // null, the labels and lists stay empty and no exception is thrown. The name label is
            // bound to MarketName on the view model rather than to a path under BuyerMarket.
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

            // The dates here come through ConcurrentMarket.Period, but the main market's dates
            // come straight from Market. Renaming either model changes only the matching labels,
            // with no build error, because these paths are strings.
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
            // Hides the whole concurrent block when HasConcurrentMarket is false. Without this,
            // its labels would show as empty rows under the main market.
            concurrentMarketSection.SetBinding(IsVisibleProperty, "BuyerMarket.HasConcurrentMarket");

            // Children are stacked top to bottom in this order, so reordering the list changes the
            // on-screen order.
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
            // Text is null until the binding resolves, so the label renders empty rather than
            // throwing.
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
            // The "." path binds each label to the item itself, so every item's text is whatever
            // the list holds. For non-string items this is the binding's string conversion of each
            // item.
            BindableLayout.SetItemTemplate(layout, new DataTemplate(() => BoundLabel(".")));
            // The template is set before ItemsSource so it applies to items from the first
            // binding. If the path resolves to null, the layout has no children.
            layout.SetBinding(BindableLayout.ItemsSourceProperty, path);
            return layout;
        }

        #endregion
    }
}
