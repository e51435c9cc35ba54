// Stand-in for Rg.Plugins.Popup's pages, animations and enums (PopupPage, IPopupAnimation, MoveAnimation,
// MoveAnimationOptions): the Rg.Plugins.Popup package is not served here. A PopupPage is a ContentPage that
// PopupNavigation shows over the app; the animation settings are kept for whoever draws the popup.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>How a popup comes in and goes out.</summary>
    public interface IPopupAnimation
    {
    }

    public class MoveAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 300;
        public uint DurationOut { get; set; } = 300;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasKeyboardOffsetProperty =
            BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        /// <summary>Raised when the user taps outside the popup's content (see SendBackgroundClick).</summary>
        public event EventHandler BackgroundClicked;

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// A tap on the background, as the host delivers it: raises BackgroundClicked, then closes the popup when
        /// CloseWhenBackgroundIsClicked is set and no handler has closed it already.
        /// </summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (CloseWhenBackgroundIsClicked && PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Remove(this, true);
        }

        /// <summary>Called after the popup has appeared, as its appearing animation starts (nothing is drawn here).</summary>
        protected virtual void OnAppearingAnimationBegin()
        {
        }

        /// <summary>Called when the popup's appearing animation is over, right after OnAppearingAnimationBegin here.</summary>
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        internal void SendAppearingAnimation()
        {
            OnAppearingAnimationBegin();
            OnAppearingAnimationEnd();
        }

        /// <summary>A popup does not keep the back button: it is closed (return true in an override to keep it).</summary>
        protected override bool OnBackButtonPressed() => false;
    }
}
