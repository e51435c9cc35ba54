/*
 * Shows a tutorial popup that is sized from the screen width and kept hidden until the popup's own
 * appearing animation ends. Then it moves the content to a start offset, fades it in, slides it
 * up, and vibrates. When the page model's ShouldShowCameraImage is true, it also fades in the
 * button frame and sends camera-button appearing and disappearing messages through
 * MessagingCenter. The page model is taken from the binding context. The screen width comes from
 * the app state manager resolved from the FreshIOC container.
 */
using System.Windows.Input;
using FreshMvvm;
using PriroNia.Interfaces;
using PriroNia.PageModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TutorialPopupPage : BasePopupPage {
		/// <summary>
		/// Applied on both sides, so with a screen width of 414 the frame requests 414 - 84 = 330.
		/// </summary>
		const int TutorialLeftRightMargin = 42;

		IAppStateManager appStateManager;
		const double DesiredTutorialTitleFontSize = 20;
		const double SmallerTutorialTitleFontSize = 18;
		const int MinWidthThatSupportsDesiredTutorialTitleFontSize = 380;
		TutorialPopupPageModel viewModel;

		const double AnimationSlideUpDistance = 20;
		const int FinalOpacity = 1;

		public TutorialPopupPage() {
			InitializeComponent ();

			CloseWhenBackgroundIsClicked = false;
			appStateManager = FreshIOC.Container.Resolve<IAppStateManager>();

			// Android and iOS have display variations that require adjustment
			TutorialFrame.WidthRequest = appStateManager.ScreenWidth - (TutorialLeftRightMargin * 2);

			TitleLabel.FontSize = DesiredTutorialTitleFontSize;

			// Screens narrower than 380 get the 18 title size instead of 20, plus wider left
			// padding on the title grid.
			if (appStateManager.ScreenWidth < MinWidthThatSupportsDesiredTutorialTitleFontSize)
			{
				TitleGrid.Padding = new Thickness(54, 40, 32, 40);
				TitleLabel.FontSize = SmallerTutorialTitleFontSize;
			}

			Animation = new MoveAnimation()
			{
				DurationIn = 0,
				DurationOut = 0,
				EasingIn = Easing.SinOut,
				EasingOut = Easing.SinIn,
				HasBackgroundAnimation = true,
				PositionIn = MoveAnimationOptions.Top,
				PositionOut = MoveAnimationOptions.Top
			};

			// Hide the contents, animation occurs once the appearing animation ends
			Content.Opacity = 0;
			// Content stays invisible until OnAppearingAnimationEnd has moved it to its start
			// position.
			Content.IsVisible = false;
			ButtonFrame.Opacity = 0;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// The as-cast yields null for any other binding context type, which is why later uses
			// check for null.
			viewModel = BindingContext as TutorialPopupPageModel;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (viewModel is not null && viewModel.ShouldShowCameraImage)
			{
				MessagingCenter.Send(this, Constants.TutorialConstants.TutorialCameraButtonDisappearingEvent);
			}
		}

		protected override async void OnAppearingAnimationEnd() {
			base.OnAppearingAnimationEnd();

			// iOS is close to the bottom (because of the tabbed buttons), works great on Android as well
			var initialPosition = Device.RuntimePlatform == "iOS" ? 244 : 210;

			// This first move happens while opacity is still 0, so the jump to the start offset is
			// not seen.
			await Content.TranslateTo(0, initialPosition);
			Content.IsVisible = true;
			await Content.FadeTo(1);

			if (viewModel is not null && viewModel.ShouldShowCameraImage)
			{
				MessagingCenter.Send(this, Constants.TutorialConstants.TutorialCameraButtonAppearingEvent);
			}

			// Slides up by AnimationSlideUpDistance, for example on iOS from 244 to 224.
			await Content.TranslateTo(0, initialPosition - AnimationSlideUpDistance);
			Xamarin.Essentials.Vibration.Vibrate();

			if (viewModel is not null && viewModel.ShouldShowCameraImage)
			{
				await ButtonFrame.FadeTo(1, 200);
			}
		}

		#region Bindable Properties

		/// <summary>
		/// The GotItButtonTappedCommand property.
		/// </summary>
		public static readonly BindableProperty GotItButtonTappedCommandProperty
			= BindableProperty.Create(nameof(GotItButtonTappedCommand),
			typeof(ICommand),
			typeof(Components.ScanSnapButtonSmall),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay);
		/// <summary>
		/// Gets or sets an optional command.
		/// </summary>
		public ICommand GotItButtonTappedCommand
		{
			get => (ICommand)GetValue(GotItButtonTappedCommandProperty);
			set
			{
				// Skips SetValue and the extra change notification when the same command is
				// assigned again.
				if (Equals(GotItButtonTappedCommand, value))
					return;

				SetValue(GotItButtonTappedCommandProperty, value);
				OnPropertyChanged(nameof(GotItButtonTappedCommand));
			}
		}
		#endregion    
	}
}
