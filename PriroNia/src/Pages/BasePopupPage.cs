using PriroNia.PageModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    /// <summary>
    /// Popup base that starts invisible, fades in and slides from the bottom.
    /// </summary>
    public class BasePopupPage : Rg.Plugins.Popup.Pages.PopupPage, IBasePage
    {
        /// <summary>
        ///     Gets the BasePageModel instance from the BindingContext.
        /// </summary>
        public BasePageModel BasePageModel => BindingContext as BasePageModel;

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public BasePopupPage()
        {
            // Set initial opacity to 0.
            Opacity = 0.0;

            // Close the popup when clicking outside of it (anywhere on the background).
            CloseWhenBackgroundIsClicked = true;

            // Add padding (translucent status bar height) on Android devices.
            HasSystemPadding = Device.RuntimePlatform == Device.Android;

            // Set the popup animation
            Animation = new MoveAnimation
            {
                DurationIn = DurationIn,
                DurationOut = DurationOut,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };

            // Background tap callback
            BackgroundClicked += Background_Clicked;
        }

        /// <summary>
        ///     Initialize the fade-in animation when the popup is showing.
        /// </summary>
        protected override void OnAppearing()
        {
            // Base call goes first so the popup's own appearing logic runs before the fade starts.
            base.OnAppearing();

            // Fade-in animation
            this.FadeTo(FinalOpacity, FadeDuration);
        }

        /// <summary>
        ///     Executes CloseButtonTappedCommand on the popup's page model from the code-behind, without the need to add a "close" button on every popup.
        /// </summary>
        private void Background_Clicked(object sender, EventArgs e)
        {
            // Guards against a subclass turning background closing off after the constructor
            // subscribed.
            if (!CloseWhenBackgroundIsClicked)
                return;

            // Popups whose model is not a BasePopupPageModel ignore background taps, and a null
            // command is skipped. The task is not awaited, so its failures are not observed here.
            if (BindingContext is BasePopupPageModel pageModel)
                pageModel.CloseButtonTappedCommand?.ExecuteAsync();
        }

        #region Private

        #region Constants

        /// <summary>
        ///     Duration of the popup in-animation.
        /// </summary>
        private const int DurationIn = 400;

        /// <summary>
        ///     Duration of the popup out-animation.
        /// </summary>
        private const int DurationOut = 300;

        /// <summary>
        ///     Duration of the opacity(Fade-in) animation.
        /// </summary>
        private const int FadeDuration = 100;

        /// <summary>
        ///     The final opacity of the popup.
        /// </summary>
        private const int FinalOpacity = 1;

        #endregion

        #endregion
    }
}
