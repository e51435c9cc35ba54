/*
 * Lets the user drag the hosted content down to dismiss a popup. While a pan runs, only downward
 * offsets move the content. When it ends, an upward finish snaps the content back to rest. A
 * downward finish slides it off by the screen height, then runs the close command of a
 * BasePopupPageModel binding context.
 */
using System;
using System.Threading.Tasks;
using FreshMvvm;
using PriroNia.Interfaces;
using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Controls.Gestures
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanGestureContainer : ContentView
    {
        /// <summary>
        /// Animation length in milliseconds, used both by TranslateTo and by the wait before
        /// closing.
        /// </summary>
        private const int Duration = 200;
        /// <summary>
        /// Keeps the last running TotalY, because the Completed branch decides from this stored
        /// value.
        /// </summary>
        private double _totalY;

        public PanGestureContainer()
        {
            InitializeComponent();
        }

        private async void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    _totalY = e.TotalY;
                    // Negative TotalY (dragging up) is ignored, so the content never moves above
                    // its resting place.
                    if (_totalY > 0)
                    {
                        Content.TranslationY = _totalY;
                    }
                    break;

                case GestureStatus.Completed:
                    if (_totalY < 0)
                    {
                        Translate(0);
                        break;
                    }

                    // A final offset of exactly zero passes both checks and leaves the content
                    // untouched.
                    if (_totalY > 0)
                    {
                        var screenHeight = FreshIOC.Container.Resolve<IAppStateManager>().ScreenHeight;
                        Translate(screenHeight);
                        // Translate is not awaited, so this equal-length delay stops the close
                        // from starting mid-slide.
                        await Task.Delay(Duration);
                        if (BindingContext is BasePopupPageModel popupPageModel)
                        {
                            popupPageModel.CloseButtonTappedCommand?.ExecuteAsync();
                        }
                    }
                    break;
            }
        }

        private async void Translate(double yPosition)
        {
            await Content.TranslateTo(0, yPosition, Duration, Easing.SinIn);
        }
    }
}
