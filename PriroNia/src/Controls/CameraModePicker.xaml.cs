/*
 * Two-way bindable control that switches between a scan mode and a snap mode. Swipes on the slider
 * and taps on either label map to a mode and assign CameraMode. The property-changed callback then
 * updates both labels' visual states and slides the whole control horizontally. Only after that
 * animation does it raise CameraModeChanged with the old and new mode. GetCameraMode and
 * GetSwipeDirection are inverse maps, so Left pairs with Snap and Right with Scan.
 */
using System;
using System.Threading.Tasks;
using PriroNia.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraModePicker : StackLayout
    {
        /// <summary>
        /// Target X translations and slide durations for each side; SwipeAsync picks one pair by
        /// direction and keeps the current Y.
        /// </summary>
        private const double XCoordinateLeft = 0d;
        private const uint AnimateDurationLeft = 200u;

        private const double XCoordinateRight = 120d;
        private const uint AnimateDurationRight = 200u;

        /// <summary>
        /// Defaults to NotSet, which maps to no swipe direction. Setting NotSet later deselects
        /// both labels, skips the slide and still raises the event.
        /// </summary>
        public static readonly BindableProperty CameraModeProperty = BindableProperty.Create(nameof(CameraMode),
            typeof(CameraMode),
            typeof(CameraModePicker),
            CameraMode.NotSet,
            BindingMode.TwoWay,
            null,
            OnCameraModeChanged);

        public CameraMode CameraMode
        {
            get => (CameraMode) GetValue(CameraModeProperty);
            set
            {
                // Assigning the current mode returns here, so no callback, animation or event
                // follows.
                if (CameraMode == value)
                {
                    return;
                }

                SetValue(CameraModeProperty, value);
                OnPropertyChanged(nameof(CameraMode));
            }
        }

        public event CameraModeChangedEventHandler CameraModeChanged;

        public CameraModePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// async void because the callback delegate returns void; the awaited work runs after the
        /// new value is already stored.
        /// </summary>
        private static async void OnCameraModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            await (bindable as CameraModePicker)?.SetCameraModeAsync((CameraMode) oldValue, (CameraMode) newValue);
        }

        private async Task SetCameraModeAsync(CameraMode oldValue, CameraMode newValue)
        {
            VisualStateManager.GoToState(this.qrScannerLabel, newValue == CameraMode.Scan ? "Selected" : "Deselected");
            VisualStateManager.GoToState(this.cameraLabel, newValue == CameraMode.Snap ? "Selected" : "Deselected");
            var swipeDirection = this.GetSwipeDirection(newValue);
            if (swipeDirection != null)
            {
                await this.SwipeAsync(swipeDirection.Value);
            }

            // Raised only after the slide finishes. For example, a left swipe from Scan moves to X
            // 0 over 200 ms, then reports OldValue Scan and NewValue Snap.
            this.CameraModeChanged?.Invoke(this,
                new CameraModeChangedEventArgs
                {
                    NewValue = newValue,
                    OldValue = oldValue
                });
        }

        private void sliderStackLayout_OnSwiped(object sender, SwipedEventArgs e)
        {
            var mode = this.GetCameraMode(e.Direction);
            if (mode != null)
            {
                this.CameraMode = mode.Value;
            }
        }

        private void qrScannerLabel_OnTapped(object sender, EventArgs e)
        {
            // Tapping the QR label reuses the Right swipe mapping, so it selects Scan.
            var mode = this.GetCameraMode(SwipeDirection.Right);
            if (mode != null)
            {
                this.CameraMode = mode.Value;
            }
        }

        private void cameraLabel_OnTapped(object sender, EventArgs e)
        {
            // The Left mapping selects Snap.
            var mode = this.GetCameraMode(SwipeDirection.Left);
            if (mode != null)
            {
                this.CameraMode = mode.Value;
            }
        }

        private CameraMode? GetCameraMode(SwipeDirection swipeDirection)
        {
            switch (swipeDirection)
            {
                case SwipeDirection.Left:
                    return CameraMode.Snap;
                case SwipeDirection.Right:
                    return CameraMode.Scan;
                default:
                    return null;
            }
        }

        private SwipeDirection? GetSwipeDirection(CameraMode cameraMode)
        {
            switch (cameraMode)
            {
                case CameraMode.Snap:
                    return SwipeDirection.Left;
                case CameraMode.Scan :
                    return SwipeDirection.Right;
                default:
                    return null;
            }
        }

        private async Task SwipeAsync(SwipeDirection direction)
        {
            var value = direction == SwipeDirection.Left ? XCoordinateLeft : XCoordinateRight;
            var animateDuration = (uint) (direction == SwipeDirection.Left ? AnimateDurationLeft : AnimateDurationRight);
            await this.TranslateTo(value, this.TranslationY, animateDuration);
        }
    }
}
