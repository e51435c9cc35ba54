/*
 * Builds the brand popup in code: a transparent backdrop that closes it on tap, under a
 * bottom-aligned pan container whose contents bind by property name to the page's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriroNia.PageModels;
using PriroNia.Common.Services;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using EvsaVia.OblaDor.Realm;
using MvvmHelpers.Commands;
using PriroNia.Common.Classes;
using PriroNia.Common.Constants;
using PriroNia.Controls.Gestures;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandDetailPopupPage : BasePopupPage
    {
        private StackLayout PopupMainView;
        private PanGestureContainer Container;

        public BrandDetailPopupPage() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each showroom row binds the location command through the page's BindingContext, because
        /// the row's own context is its showroom item, which is also passed as the command
        /// parameter.
        /// </summary>
        private void InitializeComponent()
        {
            var backgroundTap = new TapGestureRecognizer();
            backgroundTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BrandDetailPopupPageModel.CloseButtonTappedCommand));
            var background = new BoxView { BackgroundColor = Color.Transparent };
            background.GestureRecognizers.Add(backgroundTap);

            var closeButton = new Button { Text = "Close", HorizontalOptions = LayoutOptions.End };
            closeButton.SetBinding(Button.CommandProperty, nameof(BrandDetailPopupPageModel.CloseButtonTappedCommand));

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, nameof(BrandDetailPopupPageModel.MarketPlanStatusText));

            var brandLogo = new Image { HeightRequest = 60, Aspect = Aspect.AspectFit };
            brandLogo.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.IsBrandLogoAvailable));
            brandLogo.SetBinding(Image.SourceProperty, "Brand.Logo");

            var brandName = new Label { FontAttributes = FontAttributes.Bold };
            brandName.SetBinding(Label.TextProperty, "Brand.Name");

            var shownByLabel = new Label { Text = "Shown by" };
            shownByLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.ShouldShowBrandBeingShownSection));

            var primaryLogo = new Image { HeightRequest = 40, Aspect = Aspect.AspectFit };
            primaryLogo.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.IsPrimaryLogoAvailable));
            primaryLogo.SetBinding(Image.SourceProperty, nameof(BrandDetailPopupPageModel.PrimaryLogo));

            var primaryBrandName = new Label();
            primaryBrandName.SetBinding(Label.TextProperty, nameof(BrandDetailPopupPageModel.PrimaryBrandName));

            var showroomDetailsTap = new TapGestureRecognizer();
            showroomDetailsTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BrandDetailPopupPageModel.ShowroomDetailsCommand));
            var shownBySection = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { primaryLogo, primaryBrandName }
            };
            shownBySection.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.ShouldShowBrandBeingShownSection));
            shownBySection.GestureRecognizers.Add(showroomDetailsTap);

            var showroomsLayout = new StackLayout();
            showroomsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.ShouldShowBrandBeingShownSection));
            showroomsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Brand.ShownBy.Showrooms");
            BindableLayout.SetItemTemplate(showroomsLayout, new DataTemplate(() =>
            {
                var locationLabel = new Label();
                locationLabel.SetBinding(Label.TextProperty, ".");
                var locationTap = new TapGestureRecognizer();
                locationTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + nameof(BrandDetailPopupPageModel.LocationTappedCommand), source: this));
                locationTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                locationLabel.GestureRecognizers.Add(locationTap);
                return locationLabel;
            }));

            var paddingBelowShownBy = new BoxView { HeightRequest = 16, Color = Color.Transparent };
            paddingBelowShownBy.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.ShouldShowPaddingBelowShownBySection));

            var marketPlanHelperIcon = new Label { VerticalOptions = LayoutOptions.Center };
            marketPlanHelperIcon.SetBinding(Label.FontFamilyProperty, nameof(BrandDetailPopupPageModel.MarketPlanStatusHelperFont));
            marketPlanHelperIcon.SetBinding(Label.TextColorProperty, nameof(BrandDetailPopupPageModel.MarketPlanStatusHelperFontColor));

            var marketPlanActionLabel = new Label { VerticalOptions = LayoutOptions.Center };
            marketPlanActionLabel.SetBinding(Label.TextProperty, nameof(BrandDetailPopupPageModel.MarketPlanActionText));
            marketPlanActionLabel.SetBinding(Label.TextColorProperty, nameof(BrandDetailPopupPageModel.MarketPlanStatusTextColor));

            var marketPlanActionTap = new TapGestureRecognizer();
            marketPlanActionTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(BrandDetailPopupPageModel.MarketPlanActionCommand));
            var marketPlanActionButton = new Frame
            {
                HasShadow = false,
                CornerRadius = 4,
                Padding = new Thickness(12, 8),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { marketPlanHelperIcon, marketPlanActionLabel }
                }
            };
            marketPlanActionButton.SetBinding(VisualElement.BackgroundColorProperty, nameof(BrandDetailPopupPageModel.MarketPlanStatusBackgroundColor));
            marketPlanActionButton.GestureRecognizers.Add(marketPlanActionTap);

            var directionsButton = new Button { Text = "Directions" };
            directionsButton.SetBinding(Button.CommandProperty, nameof(BrandDetailPopupPageModel.DirectionsTappedCommand));

            var cameraButton = new Button { Text = "Camera" };
            cameraButton.SetBinding(Button.CommandProperty, nameof(BrandDetailPopupPageModel.CameraTappedCommand));

            var actionButtonSection = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { marketPlanActionButton, directionsButton, cameraButton }
            };
            actionButtonSection.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.ShouldShowActionButtonSection));

            var unregisteredDirectionsButton = new Button { Text = "Directions" };
            unregisteredDirectionsButton.SetBinding(VisualElement.IsVisibleProperty, nameof(BrandDetailPopupPageModel.ShouldShowUnregisteredDirectionsButton));
            unregisteredDirectionsButton.SetBinding(Button.CommandProperty, nameof(BrandDetailPopupPageModel.DirectionsTappedCommand));

            PopupMainView = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(16),
                Children =
                {
                    closeButton,
                    statusLabel,
                    brandLogo,
                    brandName,
                    shownByLabel,
                    shownBySection,
                    showroomsLayout,
                    paddingBelowShownBy,
                    actionButtonSection,
                    unregisteredDirectionsButton
                }
            };

            Container = new PanGestureContainer
            {
                VerticalOptions = LayoutOptions.End,
                Content = PopupMainView
            };

            Content = new Grid
            {
                Children = { background, Container }
            };
        }
    }
}
