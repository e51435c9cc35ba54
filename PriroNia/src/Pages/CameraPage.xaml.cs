/*
 * Code-behind for a camera page whose shutter handler, only in photo mode and when the page model
 * is not busy, marks the model as taking a photo, holds its semaphore, gives a click haptic, asks
 * the camera view to take a picture and fades the main grid in from transparent. Haptic errors are
 * swallowed, so they cannot stop a capture.
 */
using System;
using PriroNia.Controls;
using PriroNia.Models;
using PriroNia.PageModels;
using Leadtools.Camera;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraPage : BaseContentPage
    {
        public CameraPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// take the picture and fade to the preview screen
        /// </summary>
        public async void shutterButton_Clicked(object sender, EventArgs e)
        {
            //check we are in the right mode
            if (!(BindingContext is CameraPageModel cameraViewModel))
            {
                return;
            }

            if (cameraViewModel.CaptureMode != PriroNia.Events.CaptureMode.Photo)
            {
                return;
            }

            // A tap while the model reports busy is ignored.
            if (cameraViewModel.IsBusy)
            {
                return;
            }

            //set the busy mode and wait for it to complete
            cameraViewModel.BusyMode = BusyMode.TakingPhoto;
            // Holds the model's semaphore around the capture; the finally block releases it even
            // when the capture throws.
            await cameraViewModel.SemaphoreSlim.WaitAsync();

            try
            {
                HapticResponse(HapticFeedbackType.Click);

                //take the picture
                cameraView.Camera.TakePicture();

                //show the transition animation
                mainGridView.Opacity = 0;
                await mainGridView.FadeTo(1, 300, Easing.SinOut);
                mainGridView.Opacity = 1;
            }
            catch
            {
                // This handler resets the busy mode only on failure, and makes the grid visible
                // again.
                mainGridView.Opacity = 1;
                cameraViewModel.BusyMode = BusyMode.NotBusy;
            }
            finally
            {
                cameraViewModel.SemaphoreSlim.Release();
            }
        }

        private void HapticResponse(HapticFeedbackType feedBackType)
        {
            try
            {
                HapticFeedback.Perform(feedBackType);
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
