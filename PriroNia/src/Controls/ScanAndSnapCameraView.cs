/*
 * Extends the LEADTOOLS camera view with switchable photo and barcode capture, pinch zoom, flash
 * and resolution control, each set through a bindable property. Changes to Resolution, FlashMode,
 * CaptureMode and BarcodeSymbology go through static property-changed callbacks into instance Set
 * methods, which apply the value to the camera or its options and then raise a matching changed
 * event. In barcode mode, frames are read with a BarcodeEngine while IsScanning is true, and each
 * hit is raised as DetectedBarcode on the main thread, with optional vibration. Captured pictures
 * are passed on as PhotoCaptured, and a pinch gesture changes the camera's scale factor.
 */
using PriroNia.Events;
using PriroNia.Models;
using Leadtools;
using Leadtools.Barcode;
using Leadtools.Camera.Xamarin;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using CaptureMode = PriroNia.Events.CaptureMode;

namespace PriroNia.Controls
{
    public class ScanAndSnapCameraView: CameraView
    {
        public event CaptureModeChangedEventHandler CaptureModeChanged;
        public event BarcodeSymbologyChangedEventHandler BarcodeSymbologyChanged;
        public event ScaleFactorChangedEventHandler ScaleFactorChanged;
        public event FlashModeChangedEventHandler FlashModeChanged;
        public event CameraResolutionChangedEventHandler ResolutionChanging;
        public event CameraResolutionChangedEventHandler ResolutionChanged;
        public event DetectedBarcodeEventHandler DetectedBarcode;
        public event EventHandler<PhotoCapturedEventArgs> PhotoCaptured;

        /// <summary>
        /// Scale factor as of the last pinch update, seeded from the camera when a pinch starts and
        /// grown step by step while it runs.
        /// </summary>
        private double currentScaleFactor;
        /// <summary>
        /// Single engine created in the constructor and reused for every frame read in barcode
        /// mode.
        /// </summary>
        private readonly BarcodeEngine barcodeEngine;

        /// <summary>
        /// Its change callback only forwards the new value to the camera when both the old and new
        /// values are non-null.
        /// </summary>
        public static readonly BindableProperty ResolutionProperty =
            BindableProperty.Create(
                "Resolution",
                typeof(CameraResolution),
                typeof(ScanAndSnapCameraView),
                CameraResolution.Default,
                BindingMode.OneWay,
                propertyChanged: OnResolutionPropertyChanged);

        public static readonly BindableProperty FlashModeProperty =
            BindableProperty.Create(
                "FlashMode",
                typeof(FlashMode),
                typeof(ScanAndSnapCameraView),
                default(FlashMode),
                BindingMode.OneWay,
                propertyChanged: OnFlashModePropertyChanged);

        public static readonly BindableProperty CaptureModeProperty =
            BindableProperty.Create(
                "CaptureMode",
                typeof(CaptureMode),
                typeof(ScanAndSnapCameraView),
                CaptureMode.Photo,
                BindingMode.OneWay,
                propertyChanged: OnCaptureModePropertyChanged);

        public static readonly BindableProperty BarcodeSymbologyProperty =
            BindableProperty.Create(
                "BarcodeSymbology",
                typeof(BarcodeSymbology),
                typeof(ScanAndSnapCameraView),
                Leadtools.Barcode.BarcodeSymbology.Unknown,
                BindingMode.OneWay,
                propertyChanged: OnBarcodeSymbologyPropertyChanged);

        /// <summary>
        /// Has no change callback; OnFrameReceived reads it on every frame, so turning it off stops
        /// detection without unsubscribing from frames.
        /// </summary>
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create("IsScanning",
                                    typeof(bool),
                                    typeof(ScanAndSnapCameraView),
                                    false,
                                    BindingMode.OneWay);

        public static readonly BindableProperty VibrateOnScanDetectedProperty =
            BindableProperty.Create("VibrateOnScanDetected",
                                    typeof(bool),
                                    typeof(ScanAndSnapCameraView),
                                    false,
                                    BindingMode.OneWay);

        public CameraResolution Resolution
        {
            get => (CameraResolution)GetValue(ResolutionProperty);
            set
            {
                // Returns early when the value is unchanged, so no extra notification is raised
                // for a repeated assignment; the other property setters follow the same pattern.
                if (Equals(Resolution, value))
                    return;
                SetValue(ResolutionProperty, value);
                OnPropertyChanged();
            }
        }

        public FlashMode FlashMode
        {
            get => (FlashMode)GetValue(FlashModeProperty);
            set
            {
                if (FlashMode == value)
                    return;
                SetValue(FlashModeProperty, value);
                OnPropertyChanged();
            }
        }

        public CaptureMode CaptureMode
        {
            get => (CaptureMode)GetValue(CaptureModeProperty);
            set
            {
                if (CaptureMode == value)
                    return;
                SetValue(CaptureModeProperty, value);
                OnPropertyChanged();
            }
        }

         public BarcodeSymbology BarcodeSymbology
        {
            get => (BarcodeSymbology)GetValue(BarcodeSymbologyProperty);
            set
            {
                if (BarcodeSymbology == value)
                    return;
                SetValue(BarcodeSymbologyProperty, value);
                OnPropertyChanged();
            }
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set
            {
                if (IsScanning == value)
                    return;
                SetValue(IsScanningProperty, value);
                OnPropertyChanged();
            }
        }

        public bool VibrateOnScanDetected
        {
            get => (bool)GetValue(VibrateOnScanDetectedProperty);
            set
            {
                if (VibrateOnScanDetected == value)
                    return;
                SetValue(VibrateOnScanDetectedProperty, value);
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Subscribes to picture delivery at once, while frame delivery is only subscribed when
        /// CaptureMode becomes Barcode.
        /// </summary>
        public ScanAndSnapCameraView()
        {
            barcodeEngine = new BarcodeEngine();
            PictureReceived += OnPictureReceived;

            var pinchGestureRecognizer = new PinchGestureRecognizer();
            pinchGestureRecognizer.PinchUpdated += PinchGestureRecognizer_PinchUpdated;
            // Adding the recognizer to the view's own GestureRecognizers makes pinches anywhere on
            // the preview drive the zoom.
            GestureRecognizers.Add(pinchGestureRecognizer);

            ResolutionChanging += ScanAndSnapCameraView_ResolutionChanging;
            ResolutionChanged += ScanAndSnapCameraView_ResolutionChanged;
        }

        private void ScanAndSnapCameraView_ResolutionChanging(object sender, CameraResolutionChangedEventArgs e)
        {
        }

        private void ScanAndSnapCameraView_ResolutionChanged(object sender, CameraResolutionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Raises PhotoCaptured on the main thread, so handlers can update the UI with the image
        /// bytes directly.
        /// </summary>
        private void OnPictureReceived(FrameHandlerEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                PhotoCaptured?.Invoke(this, new PhotoCapturedEventArgs { ImageData=e.Data });
            });
        }

        /// <summary>
        /// Calls the async setter without awaiting it, so the property change returns before the
        /// camera is updated.
        /// </summary>
        private static void OnResolutionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cameraView = bindable as ScanAndSnapCameraView;
            if (oldValue != null && newValue != null)
            {
                cameraView?.SetResolutionAsync((CameraResolution)oldValue, (CameraResolution)newValue);
            }
        }

        /// <summary>
        /// Applies both the size and the capture quality of the new resolution to the camera,
        /// wrapped between ResolutionChanging and ResolutionChanged.
        /// </summary>
        private async Task SetResolutionAsync(CameraResolution oldCameraResolution, CameraResolution newCameraResolution)
        {
            // A resolution whose Size is null changes nothing on the camera and raises neither
            // event.
            if(newCameraResolution.Size != null)
            {
                // Yields until the base view has created its Camera, so a Resolution bound before
                // the camera exists is applied once it appears.
                while (Camera == null)
                {
                    await Task.Yield();
                }

                // Raised before the camera is touched, so handlers see the old settings still in
                // effect; ResolutionChanged follows once both are set.
                ResolutionChanging?.Invoke(
                    this,
                    new CameraResolutionChangedEventArgs(oldValue: oldCameraResolution, newValue: newCameraResolution));
                Camera.Resolution = newCameraResolution.Size.Value;
                Camera.CaptureQuality = newCameraResolution.Quality;
                ResolutionChanged?.Invoke(
                    this,
                    new CameraResolutionChangedEventArgs(oldValue: oldCameraResolution, newValue: newCameraResolution));
            }
        }

        private static void OnFlashModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cameraView = bindable as ScanAndSnapCameraView;
            cameraView?.SetFlashMode((FlashMode)oldValue, (FlashMode)newValue);
        }

        /// <summary>
        /// Writes the mode into CameraOptions rather than onto Camera, then reports both old and
        /// new values.
        /// </summary>
        private void SetFlashMode(FlashMode oldFlashMode, FlashMode newFlashMode)
        {
            CameraOptions.FlashMode = newFlashMode;
            FlashModeChanged?.Invoke(this, new FlashModeChangedEventArgs { NewValue = newFlashMode, OldValue = oldFlashMode });
        }

        private static void OnCaptureModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cameraView = bindable as ScanAndSnapCameraView;
            cameraView?.SetCaptureMode((CaptureMode)oldValue, (CaptureMode)newValue);
        }

        /// <summary>
        /// The bindable property only calls back when the value really changes, so entering Barcode
        /// always comes from another mode and the handler is never added twice.
        /// </summary>
        private void SetCaptureMode(CaptureMode oldCaptureMode, CaptureMode newCaptureMode)
        {
            if (newCaptureMode == CaptureMode.Barcode)
            {
                FrameReceived += OnFrameReceived;
            }
            else if (oldCaptureMode == CaptureMode.Barcode)
            {
                // Only unsubscribes when leaving Barcode; a change between two non-barcode modes
                // leaves frame delivery untouched.
                FrameReceived -= OnFrameReceived;
            }
            // Raised for every change, including ones that did not touch frame subscription.
            CaptureModeChanged?.Invoke(this, new CaptureModeChangedEventArgs { NewValue = newCaptureMode, OldValue = oldCaptureMode });
        }

        private static void OnBarcodeSymbologyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cameraView = bindable as ScanAndSnapCameraView;
            cameraView?.SetBarcodeSymbology((BarcodeSymbology)oldValue, (BarcodeSymbology)newValue);
        }

        /// <summary>
        /// Only raises the event; the symbology itself is read from the property on each frame in
        /// OnFrameReceived.
        /// </summary>
        private void SetBarcodeSymbology(BarcodeSymbology oldBarcodeSymbology, BarcodeSymbology newBarcodeSymbology)
        {
            BarcodeSymbologyChanged?.Invoke(this, new BarcodeSymbologyChangedEventArgs { NewValue = newBarcodeSymbology, OldValue = oldBarcodeSymbology });
        }

        /// <summary>
        /// Each frame is read with the current BarcodeSymbology; frames are dropped while
        /// IsScanning is false, when the frame has no image, or when no barcode is found.
        /// </summary>
        private void OnFrameReceived(FrameHandlerEventArgs e)
        {
            if (!IsScanning)
                return;
            if (e.Image == null)
                return;
            // LeadRect.Empty is passed as the search area, together with the bound symbology.
            BarcodeData data = barcodeEngine.Reader.ReadBarcode(e.Image, LeadRect.Empty, BarcodeSymbology);
            if (data == null)
                return;

            // Vibration comes before the event is queued, so the user feels the hit even before
            // handlers run.
            VibrateIfEnabled();

            // The event is posted to the main thread, and the symbology reported is the property
            // value at the moment the handler runs.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DetectedBarcode?.Invoke(this, new DetectedBarcodeEventArgs { Symbology = BarcodeSymbology, Text = data.Value });
            });
        }

        /// <summary>
        /// Any exception from the vibration call is swallowed, so a failure there never stops
        /// DetectedBarcode from being raised.
        /// </summary>
        private void VibrateIfEnabled()
        {
            if (!VibrateOnScanDetected) 
                return;
            try
            {
                Vibration.Vibrate();
            }
            catch (FeatureNotSupportedException)
            {
                //Can't vibrate, so just move along
            }
            catch (Exception)
            {
                //Again, can't vibrate. Wuh oh
                //But it's vibration, not all that important.
            }
        }

        /// <summary>
        /// Zoom compounds per update: starting at 1.0 with scales 1.2 then 1.1 gives 1.0 + 0.2×1.0
        /// = 1.2, then 1.2 + 0.1×1.2 = 1.32.
        /// </summary>
        private void PinchGestureRecognizer_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Seeds the running factor from the camera so a new pinch continues from the
                // current zoom instead of a stale value.
                currentScaleFactor = Camera.ScaleFactor;
            }

            if (e.Status == GestureStatus.Running)
            {
                var oldZoom = currentScaleFactor;
                // Grows the factor by the relative change of this update, scaled by the factor
                // before it.
                currentScaleFactor += (e.Scale - 1) * oldZoom;
                Camera.ScaleFactor = currentScaleFactor;
                // Reports each step's before and after values, so listeners see many small changes
                // during one pinch.
                ScaleFactorChanged?.Invoke(this, new ScaleFactorChangedEventArgs { OldValue=oldZoom, NewValue = currentScaleFactor });
            }
        }
    }
}
