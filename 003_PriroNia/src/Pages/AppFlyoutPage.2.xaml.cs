using PriroNia.PageModels;
using Xamarin.Forms;

namespace PriroNia.Pages
{
    public partial class AppFlyoutPage : BaseContentPage
    {
        private BaseContentPage AppFlyout;

        private ScrollView MainView;

        /// <summary>
        /// Builds the menu in code; child order sets the on-screen order from the close button down
        /// to the version label.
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
        }

        /// <summary>
        /// Binds the tap command by path only, so it resolves against the label's inherited
        /// BindingContext; a misspelled path fails silently rather than throwing.
        /// </summary>
        private static Label CreateTappableLabel(string commandPath)
        {
            var label = new Label();
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            label.GestureRecognizers.Add(tapGesture);
            return label;
        }
    }
}
