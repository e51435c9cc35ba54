/*
 * Hosts a CameraX preview inside an Android view and exposes it through the Leadtools Xamarin
 * camera interface, turning analysis frames, photos and video recordings into events on the owning
 * CameraView. The constructor reads the back camera's Camera2 characteristics and picks a starting
 * capture size, and InitCamera then waits for the camera provider on the main executor, adds
 * preview, image capture and analysis use cases to one shared UseCaseGroup builder and binds that
 * group to the hosting activity. Later changes such as a new resolution, a camera switch or
 * starting and stopping a recording rebuild the affected use cases in that builder and rebind the
 * whole group. Analysis frames, photo results and recording events arrive on a single-thread
 * executor. Stop unbinds everything and drops the provider, and Start re-runs InitCamera to
 * rebuild it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Android.Content;
using Android.Hardware.Camera2;
using Android.Hardware.Camera2.Params;
using Android.Provider;
using Android.Util;
using Android.Views;

using AndroidX.AppCompat.App;
using AndroidX.Camera.Camera2.InterOp;
using AndroidX.Camera.Core;
using AndroidX.Camera.Lifecycle;
using AndroidX.Camera.Video;
using AndroidX.Camera.View;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Google.Common.Util.Concurrent;

using Java.Util.Concurrent;

using Leadtools;
using Leadtools.Codecs;
using Leadtools.ImageProcessing;
using Leadtools.Camera.Xamarin;

using App.FrameAnalysis;
using App.ImageCapture;

#region Xamarin.Android Renderer

namespace CameraXPreview
{
   /// <summary>
   /// Lists IDisposable again in its own base list so that a call through IDisposable maps to the
   /// public new Dispose below and not only to the base view's method.
   /// </summary>
   internal class CameraXView : ViewGroup, Leadtools.Camera.Xamarin.ICamera, IDisposable
   {
      // Members

      // Camera Variables
      private AndroidX.Camera.Core.ICamera _camera;
      /// <summary>
      /// Pending result of ProcessCameraProvider.GetInstance; InitCamera reads it with Get inside
      /// its own completion listener, so the call does not block.
      /// </summary>
      private IListenableFuture _cameraProviderFuture;
      /// <summary>
      /// Single-thread executor shared by the image analyzer, photo capture callbacks and recording
      /// events, so frames and results are handled one at a time off the UI thread; Dispose shuts
      /// it down.
      /// </summary>
      private readonly IExecutorService _cameraExecutor;
      /// <summary>
      /// Child view that renders the preview; it is added in the constructor and sized to fill this
      /// view in OnLayout.
      /// </summary>
      private readonly PreviewView _surfaceView;
      private readonly Leadtools.Camera.Xamarin.CameraView _uiCameraView;
      private readonly CameraManager _manager;
      /// <summary>
      /// Characteristics of the back camera found in the constructor, and they stay tied to that
      /// camera after a switch to the front one; frame-rate, focus and output-size queries all read
      /// from them.
      /// </summary>
      private readonly CameraCharacteristics _chars;
      /// <summary>
      /// Taken from the preview view during construction, before any layout has run, and attached
      /// to each fresh use-case group in InitCamera.
      /// </summary>
      private readonly ViewPort _viewPort;
      private readonly List<string> _cameraList;
      /// <summary>
      /// These builders live for the whole object: each rebuild reuses the settings already stored
      /// on them and only overrides what changes, such as the target resolution.
      /// </summary>
      private readonly Preview.Builder _previewBuilder;
      private readonly ImageCapture.Builder _imageCaptureBuilder;
      private readonly ImageAnalysis.Builder _imageAnalyzerBuilder;
      private readonly RasterCodecs _codecs;

      /// <summary>
      /// Pinch gestures go to a lazily created scale detector, and a finger lift the detector
      /// accepts also focuses at the touch point.
      /// </summary>
      public override bool OnTouchEvent(MotionEvent e)
      {
         if (e != null && this._camera != null)
         {
            // The detector wraps the camera instance that is bound at that moment;
            // BindCameraUsecases clears this field so the next touch creates a detector for the
            // newly bound camera.
            if (_scaleGestureDetector == null)
               _scaleGestureDetector = new ScaleGestureDetector(ActivityContext, new ScaleListener(this._camera));

            bool result = _scaleGestureDetector.OnTouchEvent(e);
            if (result)
            {
               // Only the final lift of a gesture triggers focus, so a pinch ends with a focus at
               // the point where the last finger was lifted.
               if (e.Action == MotionEventActions.Up)
               {
                  Log.Debug(TAG, "Touch Event Fired");
                  Focus(e.GetX(), e.GetY());
               }
               return result;
            }
         }
         // Touches that arrive before a camera is bound, or that the detector rejects, go to the
         // base view.
         return base.OnTouchEvent(e);
      }
      
      // Camera Constants
      private readonly string _cameraId = "0";                                  // ID of Camera Used
      private readonly string TAG = "Leadtools.CameraX";
      /// <summary>
      /// Accumulates the use cases to be bound; it is recreated in InitCamera and RemoveUseCase,
      /// and Build is called on it whenever the current set must be inspected or bound.
      /// </summary>
      private UseCaseGroup.Builder _useCaseGroup = null;
      private ScaleGestureDetector _scaleGestureDetector = null;
      private ProcessCameraProvider _cameraProvider = null;                     // Camera Provider
      private Preview _preview = null;                                          // Camera Preview UseCase
      private ImageAnalysis _imageAnalyzer = null;                              // Camera Analyzer UseCase
      private ImageCapture _imageCapture = null;                                // Camera Image Capture UseCase
      private CameraSelector _cameraSelector = null;                            // Camera Lens Selector (Default Back/Default Front)
      private VideoCapture _videoCapture = null;                                // Video Capture UseCase
      private Recorder _recorder = null;                                        // Video Recorder
      private Recording _currentRecording = null;                               // Video Recording Instance
      /// <summary>
      /// Last recording event that is not a periodic Status event; PauseRecording and
      /// ResumeRecording check it to learn whether the recorder has really started, paused or
      /// resumed.
      /// </summary>
      private VideoRecordEvent _recordingState = null;                          // Recording State

      // Camera Sizes
      private Leadtools.LeadSize _previewSize;                                  // Size of the Preview
      private Leadtools.LeadSize _physicalSize;                                 // Size of the Display
      /// <summary>
      /// Target resolution for capture, analysis and preview; GetValidSizes keeps it oriented like
      /// the display.
      /// </summary>
      private Leadtools.LeadSize _size;                                         // Size of the Capture

      // Internal Camera State Variables
      private bool _stopCalled = false;                                         // Indicates the camera stop was called (so the preview is not restarted)
      private bool _enablePreview = false;                                      // Indicates the preview is shown on the screen
      private Leadtools.Camera.Xamarin.FocusMode _focusMode = Leadtools.Camera.Xamarin.FocusMode.Auto; // Focus Mode
      /// <summary>
      /// Set by GetValidSizes when the chosen size differs from the bound one and cleared by
      /// UpdateUseCaseResolutions once a capture or analyzer use case has been rebuilt; while only
      /// video capture is bound it stays set.
      /// </summary>
      private bool updateResolution = false;                                    // Indicates if the camera use-cases require update for the resolution
      private bool updatePreviewResolution = false;                             // Indicates if the camera use-cases require update for the preview resolution
      public bool IsRecording { get; private set; } = false;                    // Indicates if video is being recorded
      public bool IsRecordingPaused { get; private set; } = false;              // Indicates if Video Recording is... Paused

      /// <summary>
      /// One entry per InitVideoCapture run; UpdateRecordingUseCases clears the list before each
      /// switch to video, so index 0 always refers to the current camera's qualities.
      /// </summary>
      private struct CameraQualities
      {
         #region Public Properties

         /// <summary>
         /// Only the SD, HD, FHD and UHD entries the camera reports, kept in the order the camera
         /// reports them.
         /// </summary>
         public List<AndroidX.Camera.Video.Quality> Qualities;                  // All the Supported Video Qualities by the Camera

         #endregion
      }

      // Video Capabilities of Camera
      private List<CameraQualities> cameraCapabilities = new List<CameraQualities>();

      /* Constructor
       * 
       * This constructor initializes the Renderer
       * It obtains valid sizes for use in the use-cases
       * And provides handlers for Custom Events
       */
      public CameraXView(Context context, Leadtools.Camera.Xamarin.CameraView cameraView) : base(context)
      {
         // Decoder for the analysis frames; it is kept for the object's lifetime and disposed in
         // Dispose.
         _codecs = new RasterCodecs();
         _surfaceView = new PreviewView(context);
         _uiCameraView = cameraView;

         // The camera service is read through the application context, so the manager does not
         // hold the hosting activity.
         _manager = (CameraManager)context.ApplicationContext.GetSystemService(Android.Content.Context.CameraService);

         // Only back-facing cameras are searched, and the result feeds GetCameraCharacteristics,
         // so every later characteristics query describes the back lens.
         _cameraId = GetCameraId(Android.Hardware.Camera2.LensFacing.Back);
         // If the characteristics cannot be read, the failure is only logged and _chars and
         // _cameraList remain null.
         try
         {
            _chars = _manager.GetCameraCharacteristics(_cameraId);
            _cameraList = _manager.GetCameraIdList().ToList();
         }
         catch (Exception ex)
         {
            Log.Debug(TAG, ex.Message + "\n" + ex.StackTrace);
         }

         // Performance mode lets the preview view use a SurfaceView-based implementation instead
         // of forcing a TextureView.
         _surfaceView.SetImplementationMode(PreviewView.ImplementationMode.Performance);

         AddView(_surfaceView);

         _viewPort = _surfaceView.GetViewPort((int)_surfaceView.Rotation);

         // Real metrics include system decorations, so _physicalSize is the full panel size, and
         // ValidPreviewSize relies on its orientation.
         DisplayMetrics displayMetrics = new DisplayMetrics();
         var display = context.Display;
         if (display != null)
         {
            display.GetRealMetrics(displayMetrics);
            _physicalSize = new Leadtools.LeadSize(displayMetrics.WidthPixels, displayMetrics.HeightPixels);
         }
         else
         {
            Log.Debug(TAG, "Unable to define display size, defaulting to 1920x1080");
            _physicalSize = new Leadtools.LeadSize(1920, 1080);
         }

         // Gives an initial 1920x1080 high-quality request. No capture use case exists yet, so
         // both update flags get set, but nothing is rebuilt because the provider is still null.
         GetValidSizes(1920, 1080, Leadtools.Camera.Xamarin.CaptureQuality.High);
         Log.Debug(TAG, "Camera Size Init: " + _size.Width.ToString() + "x" + _size.Height.ToString());

         _cameraExecutor = Executors.NewSingleThreadExecutor();

         // Registers this renderer as the UI view's camera before any of its events can reach the
         // handler.
         _uiCameraView.Camera = this;
         _uiCameraView.PropertyChanged += _uiCameraView_PropertyChanged;

         _previewBuilder = new Preview.Builder();
         _imageCaptureBuilder = new ImageCapture.Builder();
         _imageAnalyzerBuilder = new ImageAnalysis.Builder();
         _useCaseGroup = new UseCaseGroup.Builder();

         // The camera only starts now if the UI asks for a preview; otherwise Start or a later
         // call must bring it up.
         if (cameraView.EnablePreview)
         {
            InitCamera();
         }
         // Both the view and its options object report changes to the same handler, which checks
         // only the property name.
         _uiCameraView.CameraOptions.PropertyChanged += _uiCameraView_PropertyChanged;
      }

      // Measure the dimensions and size of the Camera View for the device
      protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
      {
         base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
         // The raw measure specs are passed as the measured size; OnLayout then sizes the child
         // from the bounds it actually receives.
         SetMeasuredDimension(widthMeasureSpec, heightMeasureSpec);
      }

      // Called when render size is established
      protected override void OnLayout(bool changed, int l, int t, int r, int b)
      {
         // Exact specs force the preview child to take the full width and height given to this
         // view.
         var msw = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
         var msh = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);

         _surfaceView.Measure(msw, msh);
         _surfaceView.Layout(0, 0, r - l, b - t);

         // Records the laid-out size of the preview, so PreviewResolution reads the on-screen size
         // after the first layout.
         _previewSize.Width = _surfaceView.Width;
         _previewSize.Height = _surfaceView.Height;
      }

      #region Render Properties
      /// <summary>
      /// Camera Quality for Captured Images
      /// </summary>
      public Leadtools.Camera.Xamarin.CaptureQuality CaptureQuality
      {
         get => _quality;
         set
         {
            _quality = value;
            // Re-runs the size search for the current capture size with the new quality, which may
            // rebuild and rebind the use cases.
            GetValidSizes(_size.Width, _size.Height, _quality);
         }
      }
      private Leadtools.Camera.Xamarin.CaptureQuality _quality;

      /// <summary>
      /// Request Size of the Camera
      /// </summary>
      public LeadSize Resolution
      {
         get
         {
            LeadSize result;
            // Before any size has been chosen, the getter falls back to the current pixel size of
            // the preview view.
            if (_size.IsEmpty)
            {
               if (_surfaceView != null)
               {
                  result = LeadSize.Create(_surfaceView.Width, _surfaceView.Height);
                  return result;
               }
            }

            result = _size;
            return result;
         }
         set
         {
            if (value.IsEmpty)
               throw new InvalidOperationException("'Resolution' should be a valid value");

            _size = value;
            // The requested value is stored first and then replaced by the best supported size, so
            // reading Resolution back can return a different, display-oriented size.
            GetValidSizes(_size.Width, _size.Height, _quality);
         }
      }
      /// <summary>
      /// Requested Size of the Preview
      /// </summary>
      public LeadSize PreviewResolution
      {
         get => _previewSize;
         set
         {
            if (value.IsEmpty)
               throw new InvalidOperationException("'Resolution' should be a valid value");

            _previewSize = value;

            // A larger preview request also raises the capture size; for example, a 1920x1080
            // preview with a 1280x720 capture size sets the capture size to 1920x1080 before the
            // search.
            if (_previewSize.Width * _previewSize.Height > _size.Width * _size.Height)
            {
               _size = _previewSize;
            }
            GetValidSizes(_size.Width, _size.Height, _quality);
         }
      }

      /// <summary>
      /// Lower bound of the valid frame rate range provided by the Camera
      /// </summary>
      public int PreviewFrameRate
      {
         // Returns the lower bound of the range chosen by ValidFPS.
         get
         {
            int result = 0;
            var range = ValidFPS();
            result = (int)range.Lower;
            return result;
         }
      }

      public int[] FrameRate
      {
         get
         {
            int[] result = null;

            var range = ValidFPS();

            result = new int[2];
            result[0] = (int)range.Lower;
            result[1] = (int)range.Upper;

            return result;
         }
         set
         {
            // Expects exactly a lower and an upper bound.
            if (value == null || value.Length != 2)
               throw new InvalidOperationException("'FrameRate' length should be 2");

            var ranges = GetFPS();

            // All range endpoints go into one flat list, so each requested bound snaps to the
            // nearest endpoint of any range. For ranges [15,30] and [30,30] with a request of
            // [24,60], 24 is closer to 30 than to 15, so both bounds become 30.
            var ints = new List<int>();
            var sb = new Java.Lang.StringBuilder("Supported Ranges: \n");
            foreach (var range in ranges)
            {
               var lower = range[0];
               var upper = range[1];
               ints.Add(lower);
               ints.Add(upper);
               sb.Append("Lower: " + lower + ", Upper: " + upper + "\n");
            }

            int min = FindClosest(value[0], ints);
            int max = FindClosest(value[1], ints);

            // Zero only comes back from FindClosest for a null list; an empty list yields
            // int.MaxValue instead.
            if (min == 0 || max == 0) return;
            if (_imageAnalyzerBuilder == null) return;

            Log.Debug(TAG, "Setting Frame Rate: Min: " + min + " Max: " + max);

            // The range and an exposure compensation of 1 are stored on the analyzer builder, so
            // they only take effect the next time InitImageAnalyzer builds the analyzer.
            var e = new Camera2Interop.Extender(_imageAnalyzerBuilder);
            e.SetCaptureRequestOption(CaptureRequest.ControlAeTargetFpsRange, new Android.Util.Range(min, max));
            e.SetCaptureRequestOption(CaptureRequest.ControlAeExposureCompensation, 1);
         }
      }

      /// <summary>
      /// Returns the value nearest to the target. Because the comparison is strict, the earlier of
      /// two equally close values wins: for target 24 and values 20 and 28, the result is 20.
      /// </summary>
      private int FindClosest(int target, IList<int> values)
      {
         int result = 0;
         if (values != null)
         {
            // Starting from int.MaxValue makes the first list value replace it; an empty list
            // leaves int.MaxValue as the result.
            result = int.MaxValue;
            foreach (var value in values)
            {
               if (Java.Lang.Math.Abs(target - value) < Java.Lang.Math.Abs(target - result))
                  result = value; // better value found
            }
         }

         return result;
      }

      /// <summary>
      /// Focus Mode for the Camera
      /// </summary>
      public Leadtools.Camera.Xamarin.FocusMode FocusMode
      {
         get
         {
            return _focusMode;
         }
         set
         {
            // The change is applied only while a camera is bound and the back camera is selected;
            // otherwise it is ignored silently and the stored mode keeps its old value.
            if (this._camera != null)
            {
               bool currentCamera = GetCameraSelection() == CameraSelector.DefaultBackCamera;
               if (currentCamera)
               {
                  int focusMode = -1;
                  string mode = "";
                  switch (value)
                  {
                     case Leadtools.Camera.Xamarin.FocusMode.Auto:
                        focusMode = CameraMetadata.ControlAfModeAuto;
                        mode = "Auto";
                        break;
                     case Leadtools.Camera.Xamarin.FocusMode.Off:
                        focusMode = CameraMetadata.ControlAfModeOff;
                        mode = "Off";
                        break;
                     case Leadtools.Camera.Xamarin.FocusMode.Continuous:
                        focusMode = CameraMetadata.ControlAfModeContinuousPicture;
                        mode = "ContinuousPicture";
                        break;
                  }

                  // The supported AF modes come from the back camera's characteristics, which
                  // matches the back-camera-only condition above.
                  var focusModes = (int[])this._chars.Get(CameraCharacteristics.ControlAfAvailableModes);
                  bool valid = focusModes.ToList().Contains(focusMode);
                  // A value outside the three handled cases leaves focusMode at -1, so it is
                  // rejected even if the list happened to contain -1.
                  valid = !(focusMode == -1) && valid;
                  if (valid)
                  {
                     // The mode is sent as a Camera2 capture request option through CameraX's
                     // interop control, so it applies to the bound camera's repeating requests.
                     var requestOptions = new CaptureRequestOptions.Builder()
                        .SetCaptureRequestOption(CaptureRequest.ControlAfMode, focusMode)
                        .Build();
                     Camera2CameraControl.From(_camera.CameraControl).SetCaptureRequestOptions(requestOptions);
                     Log.Debug(TAG, "Focus Mode is now " + mode);

                     // The stored mode changes only after the request is sent, so the getter
                     // reports the last mode that was accepted.
                     _focusMode = value;
                  }
               }
            }
         }
      }
      #endregion Render Properties

      #region Render Info Properties
      /// <summary>
      /// Camera Width
      /// </summary>
      public int CameraWidth
      {
         get
         {
            // Reports the preview view's current pixel width, which is 0 before the first layout.
            return _surfaceView.Width;
         }
      }
      /// <summary>
      /// Camera Height
      /// </summary>
      public int CameraHeight
      {
         get
         {
            return _surfaceView.Height;
         }
      }
      /// <summary>
      /// Camera Zoom Factor
      /// 
      /// Ranges from 1 to Max Zoom
      /// </summary>
      public double MaxScaleFactor
      {
         get
         {
            double result = 1;
            if (this._camera != null)
            {
               // Zoom state is LiveData whose value may still be empty, and in that case the ratio
               // falls back to 1.
               var zoomState = this._camera.CameraInfo.ZoomState.Value as IZoomState;
               float maxZoomRatio = zoomState != null ? zoomState.MaxZoomRatio : 1;
               result = maxZoomRatio;
            }
            else result = 1;
            return result;
         }
      }

      // Current Zoom Level
      public double ScaleFactor
      {
         get
         {
            if (this._camera != null)
            {
               // Same LiveData read as MaxScaleFactor; with no bound camera or no zoom state yet,
               // the ratio is 1.
               var zoomState = this._camera.CameraInfo.ZoomState.Value as IZoomState;
               float retvalue = 1;
               retvalue = zoomState != null ? zoomState.ZoomRatio : 1;
               return retvalue;
            }
            return 1;
         }
      }
      // Indicates if a flash is supported on the camera
      public bool IsFlashSupported
      {
         get
         {
            // No bound camera means no flash; otherwise the answer comes from the camera's flash
            // unit flag.
            bool result = this._camera == null;
            if (!result)
            {
               result = this._camera.CameraInfo.HasFlashUnit;
            } else result = false;
            return result;
         }
      }

      // Number of cameras detected
      public int NumberOfCameras
      {
         get
         {
            int result = 0;
            // Stays 0 until a camera is bound, and then counts the ids listed in the constructor.
            if (this._camera != null)
            {
               result = _cameraList.Count;
            }

            return result;
         }
      }

      public AndroidX.Camera.Core.ICamera GetCamera()
      {
         return _camera;
      }

      public void SetCamera(AndroidX.Camera.Core.ICamera camera)
      {
         _camera = camera;
      }

      /// <summary>
      /// Current Camera Object - should be an AndroidX.Camera.Core.ICamera (Java Object)
      /// </summary>
      public object NativeCamera
      {
         // Returns the bound CameraX camera as an object, or null before the first bind.
         get
         {
            object result = null;
            if (this._camera != null)
            {
               result = this._camera;
            }
            return result;
         }
      }
      public bool IsFocusSupported
      {
         get
         {
            bool result;
            // A non-zero maximum number of AF regions means the back camera accepts focus points,
            // which is what tap-to-focus sends.
            int focusModeSupported = (int)_chars.Get(CameraCharacteristics.ControlMaxRegionsAf);
            result = focusModeSupported != 0;
            if (result)
               Log.Debug(TAG, "DeviceID: " + _cameraId + " - AutoFocus supported:" + true);
            return result;
         }
      }
      #endregion Render Info Properties

      private void _uiCameraView_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
      {
         // A camera index change goes through UpdateCamera, which switches lenses and rebinds only
         // when the selection actually changes.
         bool indexProperty = e.PropertyName == CameraOptions.CameraIndexProperty.PropertyName;
         if (indexProperty)
         {
            // Set Back Camera
            UpdateCamera();
         }
         bool flashMode = e.PropertyName == CameraOptions.FlashModeProperty.PropertyName;
         // The flash mode is pushed only after the capture use case exists; before that,
         // InitImageCapture reads it when building. GetFlashMode also turns the torch on or off.
         if (flashMode && _imageCapture != null)
         {
            // Applies only once image capture is built.
            _imageCapture.FlashMode = GetFlashMode();
         }
      }
      /// <summary>
      /// Forwards focus results to the UI view's FocusCompleted event.
      /// </summary>
      public void NotifyFocusCompleted(bool success)
      {
         _uiCameraView.InvokeFocusCompleted(new FocusEventArgs(success));
      }

      // Context of the Activity hosting the view
      private Android.Content.Context ActivityContext => GetActivityContext();

      /// <summary>
      /// Compares pixel counts only, so 1920x1080 equals 1080x1920; this lets a portrait request
      /// match a landscape bound size without a rebuild.
      /// </summary>
      private bool EqualResolution(LeadSize p1, LeadSize p2)
      {
         return p1.Width * p1.Height == p2.Width * p2.Height;
      }

      /* InitCamera()
       * 
       * This method begins Asynchronously obtaining the Camera Provider
       * Once obtained, it will setup the UseCases and bind them to the lifecycle
       * 
       */
      private void InitCamera()
      {
         // GetInstance completes asynchronously, and the listener runs on the main executor, where
         // CameraX binding has to happen.
         _cameraProviderFuture = ProcessCameraProvider.GetInstance(ActivityContext);
         _cameraProviderFuture.AddListener(new Java.Lang.Runnable(() =>
         {
            Log.Debug(TAG, "Camera Initializing");
            _cameraProvider = (ProcessCameraProvider)_cameraProviderFuture.Get();
            // A fresh group builder is created so use cases left from an earlier start are not
            // carried over.
            _useCaseGroup = new UseCaseGroup.Builder();
            _useCaseGroup.SetViewPort(_viewPort);
            InitPreview();
            InitImageCapture();
            InitImageAnalyzer();
            // Preview, capture and analysis are added before the selector is chosen. UpdateCamera
            // binds immediately when the selection changes, and BindCameraUsecases(false) then
            // binds the same group again without unbinding.
            UpdateCamera();
            BindCameraUsecases(false);
            Log.Debug(TAG, "Camera Initialized");
         }), ContextCompat.GetMainExecutor(ActivityContext));
      }
      /// <summary>
      /// Orients a size to match the display. On a portrait 1080x2340 display, 1920x1080 becomes
      /// 1080x1920, and on a landscape display it becomes 1920x1080.
      /// </summary>
      private Leadtools.LeadSize ValidPreviewSize(Leadtools.LeadSize inSize)
      {
         Leadtools.LeadSize result;
         var min = Math.Min(inSize.Width, inSize.Height);
         var max = Math.Max(inSize.Width, inSize.Height);
         bool wideScreen = (_physicalSize.Width >= _physicalSize.Height);
         if (wideScreen)
         {
            result = new Leadtools.LeadSize(max, min);
         }
         else
         {
            result = new Leadtools.LeadSize(min, max);
         }
         return result;
      }
      /// <summary>
      /// Finds the best supported size for the request, stores it in display orientation, and
      /// rebuilds the bound use cases if that size differs from what they use now.
      /// </summary>
      private void GetValidSizes(int requestedWidth, int requestedHeight, Leadtools.Camera.Xamarin.CaptureQuality quality)
      {
         Log.Debug(TAG, "Requesting Size: " + requestedWidth.ToString() + "x" + requestedHeight.ToString() + " for Quality: " + quality.ToString());

         var sizes = ScalerStreamConfigMapSortedSizes();

         // Both current sizes stay 0x0 until the matching use case has been built, so a size is
         // always chosen on the first call.
         var currentSize = new Leadtools.LeadSize(0, 0);
         if (_imageCapture != null)
            currentSize = new Leadtools.LeadSize(_imageCapture.ResolutionInfo.Resolution.Width, _imageCapture.ResolutionInfo.Resolution.Height);

         var currentPreviewSize = new Leadtools.LeadSize(0, 0);
         if (_preview != null)
            currentPreviewSize = new Leadtools.LeadSize(_preview.ResolutionInfo.Resolution.Width, _preview.ResolutionInfo.Resolution.Height);

         // Sizes equal to the current resolutions require no update
         var newSize = BestFit(sizes, quality, requestedWidth, requestedHeight);
         if (EqualResolution(newSize, currentSize))
            newSize = Leadtools.LeadSize.Empty;

         var newPreviewSize = BestFit(sizes, quality, requestedWidth, requestedHeight);
         if (EqualResolution(newPreviewSize, currentPreviewSize))
            newPreviewSize = Leadtools.LeadSize.Empty;

         if (newPreviewSize != Leadtools.LeadSize.Empty)
         {
            newPreviewSize = ValidPreviewSize(newPreviewSize);
            Log.Debug(TAG, "Setting _previewSize to " + newPreviewSize.Width.ToString() + "x" + newPreviewSize.Height.ToString());
            _previewSize = newPreviewSize;
            updatePreviewResolution = true;
         }

         if (newSize != Leadtools.LeadSize.Empty)
         {
            newSize = ValidPreviewSize(newSize);
            Log.Debug(TAG, "Setting _size to " + newSize.Width.ToString() + "x" + newSize.Height.ToString());
            _size = newSize;
            updateResolution = true;
         }

         // Without a provider, the flags are only set, and the new _size is picked up when
         // InitCamera builds the use cases.
         bool update = _cameraProvider != null && (updateResolution || updatePreviewResolution);
         if (update)
         {
            UpdateUseCaseResolutions();
         }
      }
      /// <summary>
      /// Quality sets a maximum width: Low keeps widths under 1000, Medium under 2000 and High has
      /// no limit, while Manual returns the request unchanged even if the camera does not support
      /// it.
      /// </summary>
      private Leadtools.LeadSize BestFit(List<Leadtools.LeadSize> sizes, Leadtools.Camera.Xamarin.CaptureQuality quality, int requestedWidth, int requestedHeight)
      {
         switch (quality)
         {
            case Leadtools.Camera.Xamarin.CaptureQuality.Low:
               return BestFit(sizes, requestedWidth, requestedHeight, 1000);
            case Leadtools.Camera.Xamarin.CaptureQuality.Medium:
               return BestFit(sizes, requestedWidth, requestedHeight, 2000);
            case Leadtools.Camera.Xamarin.CaptureQuality.High:
               return BestFit(sizes, requestedWidth, requestedHeight, int.MaxValue);
            case Leadtools.Camera.Xamarin.CaptureQuality.Manual:
               return new Leadtools.LeadSize(requestedWidth, requestedHeight);
            default:
               throw new Exception("Invalid quality specified");
         }
      }
      /// <summary>
      /// Among sizes under the width limit whose aspect ratio exactly matches the request's, picks
      /// the one whose pixel count is closest to the requested area. If none match, the narrowest
      /// supported size is used.
      /// </summary>
      private Leadtools.LeadSize BestFit(List<Leadtools.LeadSize> sizes, int requestedWidth, int requestedHeight, int limit = int.MaxValue)
      {
         Leadtools.LeadSize best = Leadtools.LeadSize.Empty;
         // Requested area, for example 2,073,600 for 1920x1080.
         int min = requestedWidth * requestedHeight;

         var ratios = new List<Leadtools.LeadSize>();
         var near = new List<int>();

         // Widest first, so when two candidates are equally far from the requested area, IndexOf
         // later selects the wider one.
         foreach (var e in sizes.OrderByDescending(x => x.Width).Where(x => x.Width < limit))
         {
            double sizeRatio;

            // Ratios are always at least 1, so orientation does not matter: 1080x1920 and
            // 1920x1080 both give 16/9.
            if (e.Width > e.Height)
               sizeRatio = (double)e.Width / (double)e.Height;
            else
               sizeRatio = (double)e.Height / (double)e.Width;

            double inputRatio;
            if (requestedWidth > requestedHeight)
               inputRatio = (double)requestedWidth / (double)requestedHeight;
            else
               inputRatio = (double)requestedHeight / (double)requestedWidth;

            // Exact double comparison: 1280x720 and 1920x1080 both reduce to 16/9 and match a
            // 1920x1080 request, while 1440x1080 does not.
            if (sizeRatio == inputRatio)
            {
               int size = e.Width * e.Height;
               // For a 1920x1080 request, 1920x1080 scores 0 and 1280x720 scores 1,152,000, so
               // 1920x1080 wins when it is available.
               int diff = Math.Abs(size - min);

               near.Add(diff);
               ratios.Add(e);
            }
         }

         if (near.Count > 0)
         {
            int smallest = near.Min();
            int ind = near.IndexOf(smallest);
            best = ratios[ind];
         }

         // Fallback when no ratio matches, including the case where the limit excluded every size;
         // First throws if the camera reports no sizes at all.
         if (best == Leadtools.LeadSize.Empty)
            best = sizes.OrderBy(x => x.Width).First();

         return best;
      }

      // Acquires a list of sizes supported by the current Capture Streaming Configuration on the Camera
      private List<Leadtools.LeadSize> ScalerStreamConfigMapSortedSizes()
      {
         // Lists the back camera's output sizes for YUV_420_888, the format CameraX analysis
         // produces. Despite the method name, the list keeps the order the camera reports.
         var map = (StreamConfigurationMap)_chars.Get(CameraCharacteristics.ScalerStreamConfigurationMap);
         var outputSizes = map.GetOutputSizes((int)Android.Graphics.ImageFormatType.Yuv420888);

         return outputSizes.Select((size) => new Leadtools.LeadSize(size.Width, size.Height)).ToList();
      }

      /// <summary>
      /// Returns the largest output size by area, and on ties the first one wins because the
      /// comparison is strict.
      /// </summary>
      private Leadtools.LeadSize GetHighestResolution()
      {
         Leadtools.LeadSize result = default;
         long max = 0;
         var sizes = ScalerStreamConfigMapSortedSizes();
         if (sizes != null)
         {
            foreach (Leadtools.LeadSize size in sizes)
            {
               long area = size.Width * size.Height;
               if (area > max)
               {
                  result = size;
                  max = area;
               }
            }
         }
         else
         {
            result = new Leadtools.LeadSize(0, 0);
            max = result.Width * result.Height;
         }
         return result;
      }

      /// <summary>
      /// Returns each AE target frame-rate range as a two-element array [lower, upper], or an empty
      /// list when no characteristics were read.
      /// </summary>
      private List<int[]> GetFPS()
      {
         try
         {
            var result = new List<int[]>();

            if (_chars == null) return result;

            var r = _chars.Get(CameraCharacteristics.ControlAeAvailableTargetFpsRanges);
            foreach (var range in (Java.Lang.Object[])r)
            {
               var x = range as Android.Util.Range;
               result.Add(new int[] { (int)x.Lower, (int)x.Upper });
            }
            return result;
         }
         catch (CameraAccessException ex)
         {
            Log.Debug(TAG, ex.Message + "\n" + ex.StackTrace);

            var list = new List<int[]>();
            // On an access error the result holds a single one-element array, not a pair.
            list.Add(new int[1]);
            return list;
         }
      }

      /// <summary>
      /// Replaces the current choice whenever either bound is higher. For ranges [15,30], [30,30]
      /// and [7,30], the result moves from (0,0) to [15,30] and then to [30,30], and [7,30] does
      /// not replace it. The preview's AE target uses this range.
      /// </summary>
      private Android.Util.Range GetHighestFrameRate()
      {
         var result = new Android.Util.Range(0, 0);

         var r = _chars.Get(CameraCharacteristics.ControlAeAvailableTargetFpsRanges);
         foreach (var range in (Java.Lang.Object[])r)
         {
            var x = range as Android.Util.Range;
            if ((int)x.Lower > (int)result.Lower || (int)x.Upper > (int)result.Upper)
               result = x;
         }
         Log.Debug(TAG, "Highest Framerate: " + (int)result.Lower + " : " + (int)result.Upper);
         return result;
      }

      /// <summary>
      /// Picks the listed range with the smallest upper bound of at least 10, with the first such
      /// range winning ties, and uses the first range when none qualify. For [15,30], [30,30] and
      /// [7,15] the result is [7,15].
      /// </summary>
      private Android.Util.Range ValidFPS()
      {
         try
         {
            if (_chars == null) return new Android.Util.Range(0, 0);
            var r = _chars.Get(CameraCharacteristics.ControlAeAvailableTargetFpsRanges);
            var ranges = new Android.Util.Range[((Java.Lang.Object[])r).Length];
            int i = 0;
            foreach (var range in (Java.Lang.Object[])r)
            {
               var x = range as Android.Util.Range;
               ranges[i] = x;
               i++;
            }
            if (ranges == null) return null;
            Android.Util.Range best = null;
            foreach (var range in ranges)
            {
               int upper = (int)range.Upper;
               // Bounds of 10000 or more are divided by 1000, so a listed [15000,30000] becomes
               // (15,30). The second check below then compares the raw 30000 against 30 and keeps
               // the scaled range.
               if (upper >= 10000)
               {
                  if (best == null || upper < (int)best.Upper)
                  {
                     var val = new Android.Util.Range((int)range.Lower / 1000, (int)range.Upper / 1000);
                     best = val;
                  }
               }
               if (upper >= 10)
               {
                  if (best == null || upper < (int)best.Upper)
                     best = range;
               }
            }
            if (best == null)
               best = ranges[0];
            return best;
         }
         catch (CameraAccessException ex)
         {
            Log.Debug(TAG, ex.Message + "\n" + ex.StackTrace);
            return null;
         }
      }

      /* Focus(float x, float y)
       * 
       * Focuses Camera at the x,y position passed in
       *
       * x - The x position to focus at
       * y - The y position to focus at
       */
      private void Focus(float x, float y)
      {
         if (this._camera != null)
         {
            // Maps view-space touch coordinates to a normalized metering point using this view's
            // current width and height.
            var factory = new SurfaceOrientedMeteringPointFactory(this.Width, this.Height);
            var point = factory.CreatePoint(x, y);
            // Requests autofocus only, not AE or AWB, and CameraX cancels the focus region after 5
            // seconds.
            var action = new FocusMeteringAction.Builder(point, FocusMeteringAction.FlagAf)
               .SetAutoCancelDuration(5, Java.Util.Concurrent.TimeUnit.Seconds)
               .Build();

            Log.Debug(TAG, "Focusing Camera!");
            this._camera.CameraControl.StartFocusAndMetering(action);
            // Success is reported as soon as the action has been submitted, and the future
            // returned by StartFocusAndMetering is not observed.
            NotifyFocusCompleted(true);
         }
      }

      /* GetCameraList
       *
       * Returns a List of CameraIds Supported on the Device
       * The id is used in Camera2 to select back/front cameras
       */
      private List<string> GetCameraList()
      {
         // Any failure gives an empty list, so GetCameraId then returns null.
         try
         {
            return _manager.GetCameraIdList().ToList<string>();
         }
         catch (Exception ex)
         {
            Log.Debug(TAG, ex.Message + "\n" + ex.StackTrace);
            return new List<string>();
         }
      }

      /* GetCameraId
       *
       * Returns the cameraId of a specified facing
       * A facing tells us it's a forward/backward facing camera
       * 
       * this information is useful because some phones don't have forward facing cameras
       */
      private string GetCameraId(Android.Hardware.Camera2.LensFacing facing)
      {
         // These numbers are Camera2's LENS_FACING values (front 0, back 1, external 2), which the
         // LensFacing characteristic is compared against below.
         int facingInt;
         switch (facing)
         {
            case Android.Hardware.Camera2.LensFacing.Back:
               facingInt = 1;
               break;
            case Android.Hardware.Camera2.LensFacing.External:
               facingInt = 2;
               break;
            case Android.Hardware.Camera2.LensFacing.Front:
               facingInt = 0;
               break;
            default:
               facingInt = -1;
               break;
         }
         var list = GetCameraList();

         string cameraId = null;
         foreach (string c in list)
         {
            try
            {
               CameraCharacteristics cameraCharacteristics = _manager.GetCameraCharacteristics(c);
               int? intValue = (int?)cameraCharacteristics.Get(CameraCharacteristics.LensFacing);
               // Boxed equality against the int; a camera that does not report a facing value
               // fails the HasValue check and is skipped.
               bool b = intValue.Equals(facingInt);
               bool intValueNull = intValue.HasValue && intValue != null;

               if (intValueNull && b)
               {
                  cameraId = c;
                  // The first matching id in the order the manager lists them is used.
                  break;
               }
            }
            catch (CameraAccessException ex)
            {
               Log.Debug(TAG, ex.Message + "\n" + ex.StackTrace);
            }
         }
         return cameraId;
      }

      /* BindCameraUsecases
       *
       * This method binds the camera UseCases to the lifecycle (drive the use-cases with the activity)
       * When rebind is true and a camera is bound, all UseCases are unbound first
       */
      private void BindCameraUsecases(bool rebind = false)
      {
         // Unbinding is skipped on the first bind because nothing has been bound yet.
         bool unbind = (this._camera != null) && rebind;
         if (unbind)
         {
            _cameraProvider.UnbindAll();
            Log.Debug(TAG, "Rebinding UseCases");
         }
         else
         {
            Log.Debug(TAG, "Binding UseCases");
         }

         // The hosting activity serves as the lifecycle owner, so CameraX starts and stops the
         // bound use cases with it. The returned camera replaces _camera, which is why the gesture
         // detector is reset below.
         this._camera = _cameraProvider.BindToLifecycle((ILifecycleOwner)ActivityContext, this._cameraSelector, this._useCaseGroup.Build());
         _scaleGestureDetector = null;
         Log.Debug(TAG, "UseCases Bound");
      }

      /* InitPreview
       *
       * This method initializes the Preview and assigns all the settings required
       * by obtaining sizes supported by the preview size.
       *
       * This method also sets the Surface Provider - thus sending the Preview to the Render View with the SurfaceProvider
       */
      private void InitPreview()
      {
         // Only the first build sets exposure compensation, frame rate, selector and target size
         // on the builder; later calls reuse those settings and just build a new Preview.
         bool previewNull = _preview == null;
         if (previewNull)
         {
            Log.Debug(TAG, "Init Preview");
            var e = new Camera2Interop.Extender(_previewBuilder);
            e.SetCaptureRequestOption(CaptureRequest.ControlAeExposureCompensation, 1);
            e.SetCaptureRequestOption(CaptureRequest.ControlAeTargetFpsRange, GetHighestFrameRate());

            _previewBuilder.SetCameraSelector(_cameraSelector)
            .SetTargetResolution(new Android.Util.Size(_size.Width, _size.Height));
         }
         else
         {
            Log.Debug(TAG, "Adding Preview");
         }
         _preview = _previewBuilder.Build();
         // The new Preview has to be connected to the preview view's surface provider before
         // binding, or it would have nowhere to render.
         _preview.SetSurfaceProvider(_surfaceView.SurfaceProvider);
         _useCaseGroup.AddUseCase(_preview);
      }

      /* InitImageCapture
       * 
       * This method initializes the ImageCapture and applies proper settings we wish to utilize
       * 
       * The resolution is obtained from the capture size
       */
      private void InitImageCapture()
      {
         // The first build sets quality-first capture mode and the target size; every build,
         // including rebuilds, refreshes the flash mode from the UI options.
         bool imageCaptureNull = _imageCapture == null;
         if (imageCaptureNull)
         {
            Log.Debug(TAG, "Init Image Capture");

            _imageCaptureBuilder.SetFlashMode(GetFlashMode())
            .SetCaptureMode(ImageCapture.CaptureModeMaximizeQuality)
            .SetTargetResolution(new Android.Util.Size(_size.Width, _size.Height));
         }
         else
         {
            Log.Debug(TAG, "Adding Image Capture");
            _imageCaptureBuilder.SetFlashMode(GetFlashMode());
         }
         _imageCapture = _imageCaptureBuilder.Build();
         _useCaseGroup.AddUseCase(_imageCapture);
      }

      /* InitImageAnalyzer
       *
       * This method initializes the ImageAnalyzer and applies the REQUIRED settings needed for the Analyzer
       * 
       * The resolution is obtained from the capture size
       */
      private void InitImageAnalyzer()
      {
         bool imageAnalyzerNull = _imageAnalyzer == null;
         if (imageAnalyzerNull)
         {
            Log.Debug(TAG, "Init Image Analyzer");
            // Keep-only-latest drops frames that arrive while the previous one is still being
            // analyzed, so the single executor never falls behind.
            _imageAnalyzerBuilder.SetTargetResolution(new Android.Util.Size(_size.Width, _size.Height))
            .SetBackpressureStrategy(ImageAnalysis.StrategyKeepOnlyLatest);
         }
         else
         {
            Log.Debug(TAG, "Adding Image Analyzer");
         }
         _imageAnalyzer = _imageAnalyzerBuilder.Build();
         // A new analyzer callback is attached to each new ImageAnalysis. It runs on the camera
         // executor and raises FrameReceived for every processed frame.
         _imageAnalyzer.SetAnalyzer(_cameraExecutor, new FrameAnalyzer(frame =>
         {
            // frame.Data is decoded by the shared codecs instance.
            RasterImage image = _codecs.Load(new MemoryStream(frame.Data));
            if (_uiCameraView.CameraOptions.AutoRotateImage)
            {
               int rotation = frame.RotationDegree;
               // Rotation happens only when auto-rotate is on and the frame is not already
               // upright. Angles are passed to RotateCommand multiplied by 100, so 90 degrees
               // becomes 9000, and any angle other than 90, 180 or 270 gives 0.
               if (image != null && rotation % 360 != 0)
               {
                  int angle;
                  switch (rotation)
                  {
                     case 90:
                        angle = 9000;
                        break;
                     case 180:
                        angle = 18000;
                        break;
                     case 270:
                        angle = 27000;
                        break;
                     default:
                        angle = 0;
                        break;
                  }
                  var rotate = new RotateCommand();
                  rotate.Angle = angle;
                  rotate.Run(image);
               }
            }
            FrameHandlerEventArgs e;
            // The event carries the original bytes and the camera's rotation even when the decoded
            // image has already been rotated.
            e = new FrameHandlerEventArgs(image, frame.Data, frame.RotationDegree);
            _uiCameraView.InvokeFrameReceived(e);
         }));
         _useCaseGroup.AddUseCase(_imageAnalyzer);
      }

      /* InitVideoCapture
       * 
       * On first call, this method builds a list of the video qualities the camera supports
       * and creates a Recorder with the first of them, wrapped in a VideoCapture UseCase
       * 
       * The VideoCapture UseCase is then added to the UseCase Group
       */
      private void InitVideoCapture()
      {
         bool videoCaptureNull = _videoCapture == null;
         if (videoCaptureNull)
         {
            Log.Debug(TAG, "Init Video Capture");
            Log.Debug(TAG, "Getting Camera Video Quality Capabilities");

            // Needs a bound camera, because the supported qualities are read from its CameraInfo.
            cameraCapabilities.Add(new CameraQualities
            {
               Qualities = QualitySelector.GetSupportedQualities(_camera.CameraInfo)
                               .Where(x => x.Equals(AndroidX.Camera.Video.Quality.Sd) ||
                                           x.Equals(AndroidX.Camera.Video.Quality.Hd) ||
                                           x.Equals(AndroidX.Camera.Video.Quality.Fhd) ||
                                           x.Equals(AndroidX.Camera.Video.Quality.Uhd))
                               .ToList(),
            });

            Log.Debug(TAG, "Selecting Camera Video Quality");
            // Takes the first filtered quality; if the camera reports none of SD, HD, FHD or UHD,
            // this index throws.
            var quality = cameraCapabilities[0].Qualities[0];
            var qualityDuplicateSelector = QualitySelector.From(quality);

            Log.Debug(TAG, "Set Video Recording to " + VideoQualityHelper.ToVideoQuality(quality).ToString());
            _recorder = new Recorder.Builder()
               .SetQualitySelector(qualityDuplicateSelector)
               .Build();

            // The VideoCapture owns the recorder, and StartRecording reaches it again through the
            // Output property.
            _videoCapture = VideoCapture.WithOutput(_recorder);
         }
         else
         {
            Log.Debug(TAG, "Adding Video Capture");
         }

         // Only the video use case is added here; the preview already in the group stays bound
         // next to it.
         _useCaseGroup.AddUseCase(_videoCapture);
      }

      /* UpdateCamera
       * 
       * This Method is used to toggle cameras (Back -> Front -> Back)
       * The selected camera must be available, and the UseCases are rebound when it changes
       */
      private void UpdateCamera()
      {
         // Does nothing before the provider exists; InitCamera calls it again once the provider is
         // ready.
         if (_cameraProvider == null)
            return;
         AndroidX.Camera.Core.CameraSelector newCameraSelector = GetCameraSelection();
         bool hasCamera = _cameraProvider.HasCamera(newCameraSelector);
         if (!hasCamera)
         {
            // A missing lens throws instead of keeping the previous camera.
            throw new Exception("Camera not found");
         }

         // A rebind happens only when the selection changes. On the first call the selector is
         // still null, so choosing the back camera always triggers a bind.
         if (newCameraSelector != _cameraSelector)
         {
            _cameraSelector = newCameraSelector;
            BindCameraUsecases(true);
         }
      }

      /* UpdateRecordingUseCases
       * 
       * Switches the bound UseCases between Image Capture/Analyzer and Video Capture
       * depending on whether video is being recorded
       */
      private void UpdateRecordingUseCases()
      {
         // Build is called only to read the current use-case list; it does not change the builder.
         var useCases = _useCaseGroup.Build().UseCases;

         // The IsRecording flag has to be set before this call, because it chooses the direction
         // of the switch and the group's contents show whether the switch is still needed.
         bool switchToImage = !IsRecording && useCases.Contains(_videoCapture);
         if (switchToImage)
         {
            Log.Debug(TAG, "Switching UseCase to Image Capture/Analyzer");
            // When switching back, capture and analyzer are rebuilt from their builders with the
            // same settings, and the preview stays untouched.
            RemoveUseCase(_videoCapture);
            InitImageCapture();
            InitImageAnalyzer();
            BindCameraUsecases(true);
            return;
         }

         bool switchToVideo = IsRecording && useCases.Contains(_imageCapture);
         if (switchToVideo)
         {
            Log.Debug(TAG, "Switching UseCase to Video Capture");
            // Capture and analyzer are removed together, so only preview and video capture remain
            // bound during recording.
            RemoveUseCase(_imageCapture);
            RemoveUseCase(_imageAnalyzer);
            // Cleared so that InitVideoCapture adds a fresh entry at index 0 for the current
            // camera.
            cameraCapabilities = new List<CameraQualities>();
            InitVideoCapture();
            BindCameraUsecases(true);
         }
      }

      /* UpdateUseCaseResolutions
       * 
       * Rebuilds the UseCases whose resolution changed and rebinds them
       */
      private void UpdateUseCaseResolutions()
      {
         bool rebind = false;
         var useCases = _useCaseGroup.Build().UseCases;

         // The preview is resized only while it is part of the group, and its target comes from
         // _size, not from _previewSize.
         bool updatePreview = updatePreviewResolution && useCases.Contains(_preview);
         if (updatePreview)
         {
            RemoveUseCase(_preview);
            _previewBuilder.SetTargetResolution(new Android.Util.Size(_size.Width, _size.Height));
            InitPreview();
            updatePreviewResolution = false;
            rebind = true;
         }

         // A capture-size change rebuilds capture and analyzer, whichever of them are in the
         // group, and then everything is rebound once.
         if (updateResolution)
         {
            if (useCases.Contains(_imageCapture))
            {
               RemoveUseCase(_imageCapture);
               _imageCaptureBuilder.SetTargetResolution(new Android.Util.Size(_size.Width, _size.Height));
               InitImageCapture();
               updateResolution = false;
               rebind = true;
            }

            if (useCases.Contains(_imageAnalyzer))
            {
               RemoveUseCase(_imageAnalyzer);
               _imageAnalyzerBuilder.SetTargetResolution(new Android.Util.Size(_size.Width, _size.Height));
               InitImageAnalyzer();
               updateResolution = false;
               rebind = true;
            }
         }

         if (rebind)
         {
            // A single rebind covers all rebuilt use cases, so the camera restarts only once per
            // size change.
            BindCameraUsecases(true);
         }
      }

      /* RemoveUseCase
       * 
       * Rebuilds the UseCase Group without the UseCase passed in
       */
      private void RemoveUseCase(UseCase useCase)
      {
         Log.Debug(TAG, string.Format("Removing UseCase: {0}", useCase));
         // The group builder has no remove operation, so a new builder is filled with every
         // current use case except the given one.
         var useCases = _useCaseGroup.Build().UseCases;
         _useCaseGroup = new UseCaseGroup.Builder();
         foreach (var existing in useCases)
         {
            // Matches by Java object equality, so only the exact instance passed in is dropped.
            if (!existing.Equals(useCase))
               _useCaseGroup.AddUseCase(existing);
         }
      }

      /* GetActivityContext()
       * 
       * Walks the context wrappers of the view and returns the hosting Activity
       * or null when none is found
       */
      private Android.Content.Context GetActivityContext()
      {
         Android.Content.Context result = null;
         var context = Context;
         // Unwraps ContextWrapper layers until an AppCompatActivity is found. If the chain ends
         // first, the result is null, and later lifecycle binding and executor lookups depend on a
         // non-null value.
         while (context is ContextWrapper wrapper)
         {
            if (context is AppCompatActivity)
               return context;
            context = wrapper.BaseContext;
         }
         return result;
      }

      /* GetCameraSelection()
       * 
       * This function returns a CameraSelector object by checking the current
       * camera selector and comparing the _uiCameraView camera index
       */
      private AndroidX.Camera.Core.CameraSelector GetCameraSelection()
      {
         // The selector toggles only on a change: back is chosen when nothing or the front camera
         // is selected and the index is 0, and front is chosen when back is selected and the index
         // is 1. Any other combination keeps the current selector, which may still be null.
         AndroidX.Camera.Core.CameraSelector result = this._cameraSelector;

         // Back is selected in default construction
         bool backCamera = (this._cameraSelector == null || this._cameraSelector == CameraSelector.DefaultFrontCamera) && _uiCameraView.CameraOptions.CameraIndex == 0;
         if (backCamera)
         {
            result = CameraSelector.DefaultBackCamera;
            Log.Debug(TAG, "Switching to Back Camera");
         }
         bool frontCamera = this._cameraSelector == CameraSelector.DefaultBackCamera && _uiCameraView.CameraOptions.CameraIndex == 1;
         if (frontCamera)
         {
            result = CameraSelector.DefaultFrontCamera;
            Log.Debug(TAG, "Switching to Front Camera");
         }

         if (result == null)
            Log.Debug(TAG, "No Camera Selected!");

         return result;
      }

      /* GetFlashMode
       *
       * This method converts an _uiCameraView flash mode object into one
       * understandable by the camera, and switches the torch accordingly.
       */
      private int GetFlashMode()
      {
         int result = ImageCapture.FlashModeOff;

         // Flash is driven only for camera index 0 and only when the bound camera has a flash
         // unit; in every other case the result is FlashModeOff and the torch is left as it is.
         bool currentCamera = _uiCameraView.CameraOptions.CameraIndex == 0;
         bool valid = currentCamera && this.IsFlashSupported;
         if (valid)
         {
            // This is non-null here, because IsFlashSupported is false while no camera is bound.
            var camera = _camera;
            Leadtools.Camera.Xamarin.FlashMode flashMode = _uiCameraView.CameraOptions.FlashMode;

            switch (flashMode)
            {
               case Leadtools.Camera.Xamarin.FlashMode.On:
                  result = ImageCapture.FlashModeOn;
                  camera.CameraControl.EnableTorch(false);
                  Log.Debug(TAG, "Flash On");
                  break;
               case Leadtools.Camera.Xamarin.FlashMode.Off:
                  result = ImageCapture.FlashModeOff;
                  camera.CameraControl.EnableTorch(false);
                  Log.Debug(TAG, "Flash Off");
                  break;
               case Leadtools.Camera.Xamarin.FlashMode.Auto:
                  result = ImageCapture.FlashModeAuto;
                  camera.CameraControl.EnableTorch(false);
                  Log.Debug(TAG, "Flash Auto");
                  break;
               case Leadtools.Camera.Xamarin.FlashMode.Torch:
                  // Torch mode keeps the torch on continuously and also fires the flash for still
                  // captures.
                  result = ImageCapture.FlashModeOn;
                  camera.CameraControl.EnableTorch(true);
                  Log.Debug(TAG, "Flash Torch");
                  break;
               default:
                  result = ImageCapture.FlashModeOff;
                  camera.CameraControl.EnableTorch(false);
                  Log.Debug(TAG, "Flash Default");
                  break;
            }
         }

         return result;
      }

      /* PhotoCaptureCallback()
       * 
       * This method takes a byte array and invokes the Render Views PictureReceived Method
       */
      private void PhotoCaptureCallback(byte[] bytes)
      {
         // Uses its own RasterCodecs instead of the shared one, and runs on the camera executor.
         var codecs = new RasterCodecs();
         var pictureImage = codecs.Load(new MemoryStream(bytes));

         Log.Debug(TAG, "...Photo Capture Succeded");

         // Photos are reported with rotation 0 and the captured bytes as they arrived.
         _uiCameraView.InvokePictureReceived(new FrameHandlerEventArgs(pictureImage, bytes, 0));
      }

      /* ImageCaptureErrorCallback()
       * 
       * Called when an image capture fails - good for giving out error messages
       */
      private void ImageCaptureErrorCallback(ImageCaptureException exception)
      {
         string msg = "Photo capture failed: " + exception.Message;
         // Failures are only logged, and no event reaches the UI view.
         Log.Error(TAG, msg, exception);
      }

      /* VideoCaptureCallback()
       * 
       * Called when the recorder Saves a Video to storage
       */
      private void videoCaptureCallback(System.Uri uri)
      {
         var message = uri.ToString();
         Log.Debug(TAG, message);
      }

      /* VideoErrorCallback()
       * 
       * Called when the recorder reports an error; the recording is stopped
       */
      private void videoErrorCallback(Java.Lang.Throwable throwable)
      {
         var message = "An error occurred during recording. \n" + throwable?.ToString() + " - " + throwable.Message;
         Log.Debug(TAG, message);
         // Recorder errors arrive on the camera executor, so StopRecording is posted to the main
         // thread, where its rebinding has to run.
         ContextCompat.GetMainExecutor(ActivityContext).Execute(new Java.Lang.Runnable(() => StopRecording()));
      }

      private void videoStateChangedCallback(object recordingObject)
      {
         var recordEvent = recordingObject as VideoRecordEvent;
         // Periodic Status events are ignored so that the stored state reflects the last Start,
         // Pause, Resume or Finalize event.
         bool status = recordEvent is VideoRecordEvent.Status;
         if(!status)
         {
            _recordingState = recordEvent;
         }
      }

      /* Start
       * 
       * Restarts the Camera Preview
       */
      public void Start()
      {
         Log.Debug(TAG, "Starting...");
         // Restores the preview flag that Stop saved and cleared.
         if (_stopCalled)
         {
            _uiCameraView.EnablePreview = _enablePreview;
            Log.Debug(TAG, "Setting _uiCameraView.EnablePreview value");
         }

         // With no camera ever bound, nothing is started here. After a Stop the provider is null,
         // so InitCamera rebuilds and rebinds everything; otherwise the current group is rebound.
         bool hasCamera = this._camera != null;
         if (hasCamera)
         {
            if (_cameraProvider == null)
            {
               InitCamera();
            }
            else
            {
               BindCameraUsecases(true);
            }
         }
         Log.Debug(TAG, "...Started");

         _stopCalled = false;
      }

      /* Stop()
       * 
       * Stops the current Camera Preview, and releases the camera instance we are using
       */
      public void Stop()
      {
         // Repeated Stop calls do nothing until Start clears the flag.
         bool canStop = !_stopCalled;
         if (canStop)
         {
            Log.Debug(TAG, "Stopping...");
            bool hasCameraProvider = _cameraProvider != null;
            if(hasCameraProvider)
            {
               Log.Debug(TAG, "Unbinding UseCases");
               // Unbinding releases the camera, and clearing the provider makes the next Start go
               // through InitCamera. The _camera reference itself is kept.
               _cameraProvider.UnbindAll();
               _cameraProvider = null;
            }

            if (_uiCameraView != null)
            {
               Log.Debug(TAG, "Setting _enablePreview value");
               // The current preview flag is saved before it is turned off, so Start can restore
               // it.
               _enablePreview = _uiCameraView.EnablePreview;
               _uiCameraView.EnablePreview = false;
            }
            Log.Debug(TAG, "...Stopped");
            _stopCalled = true;
         }
      }

      /* TakePicture()
       *
       * Captures a photo when a picture handler is attached. The Callback is set as
       * PhotoCaptureCallback(), the error listener is ImageCaptureErrorCallback()
       */
      public void TakePicture()
      {
         bool canTakePic = _uiCameraView != null && _imageCapture != null;
         if (canTakePic)
         {
            // Capture is requested only when a PictureReceived handler is attached, so no photo is
            // taken without someone to receive it.
            bool hasReceived = _uiCameraView.HasPictureReceived();
            if (hasReceived)
            {
               Log.Debug(TAG, "Capturing Photo...");
               _imageCapture.TakePicture(_cameraExecutor, new ImageCaptureCallback(x =>
               {
                  PhotoCaptureCallback(x);
               }, y =>
               {
                  ImageCaptureErrorCallback(y);
               }));
            }
         }
      }

      /// <summary>
      /// Focus the camera at the center
      /// </summary>
      public void Focus()
      {
         // Uses the preview view's center in view coordinates; for a 1080x1920 view this is (540,
         // 960).
         Focus(_surfaceView.Width / 2, _surfaceView.Height / 2);
      }

      /// <summary>
      /// Start the video recording to the selected file name
      /// </summary>
      public void StartRecording(string fileName)
      {
         bool canRecord = !IsRecording;
         if (canRecord)
         {
            // The flags are set before the use-case switch, because UpdateRecordingUseCases
            // chooses the direction from IsRecording.
            IsRecording = true;
            IsRecordingPaused = false;
            UpdateRecordingUseCases();

            // If no video use case came out of the switch, for example because image capture was
            // not bound, the flags and use cases are reverted and no recording starts.
            if (_videoCapture == null)
            {
               IsRecording = false;
               IsRecordingPaused = false;
               UpdateRecordingUseCases();
               return;
            }

            var contentValues = new ContentValues();
            // The display name becomes the file name of the new MediaStore video entry.
            contentValues.Put("_display_name", fileName);

            // The MediaStoreOutputOptions builder is created and called through raw JNI, using the
            // class's constructor, setContentValues and build method signatures.
            var builderClass = Android.Runtime.JNIEnv.FindClass("androidx/camera/video/MediaStoreOutputOptions$Builder");
            IntPtr createMethodBuilder = Android.Runtime.JNIEnv.GetMethodID(builderClass, "<init>", "(Landroid/content/ContentResolver;Landroid/net/Uri;)V");
            IntPtr setContentValuesMethod = Android.Runtime.JNIEnv.GetMethodID(builderClass, "setContentValues", "(Landroid/content/ContentValues;)Landroidx/camera/video/MediaStoreOutputOptions$Builder;");
            IntPtr builderMethod = Android.Runtime.JNIEnv.GetMethodID(builderClass, "build", "()Landroidx/camera/video/MediaStoreOutputOptions;");

            var builderInstance = Android.Runtime.JNIEnv.NewObject(builderClass, createMethodBuilder,
               new Android.Runtime.JValue(ActivityContext.ContentResolver),
               new Android.Runtime.JValue(MediaStore.Video.Media.ExternalContentUri));

            builderInstance = Android.Runtime.JNIEnv.CallNonvirtualObjectMethod(builderInstance, builderClass, setContentValuesMethod,
               new Android.Runtime.JValue(contentValues));

            var optionsIntPtr = Android.Runtime.JNIEnv.CallNonvirtualObjectMethod(builderInstance, builderClass, builderMethod);

            // The wrapper takes over the local JNI reference returned by build.
            var options = Android.Runtime.Extensions.JavaCast<MediaStoreOutputOptions>(new Java.Lang.Object(optionsIntPtr, Android.Runtime.JniHandleOwnership.TransferLocalRef));

            var path = options.CollectionUri.Path;

            Log.Debug(TAG, "Starting Video Recording to file: " + path);

            // Recording writes into the external video collection with audio enabled. Success,
            // error and state events arrive on the camera executor through the three callbacks.
            _currentRecording = ((Recorder)_videoCapture.Output).PrepareRecording(ActivityContext, options)
                    .WithAudioEnabled()
                    .Start(_cameraExecutor, new RecordingListener(
                       x => videoCaptureCallback(x),    // Success
                       y => videoErrorCallback(y),    // Error
                       z => videoStateChangedCallback(z)      // Event
                    ));
         }
      }

      /// <summary>
      /// Pauses the current video recording
      /// </summary>
      public void PauseRecording()
      {
         bool canPause = IsRecording && !IsRecordingPaused;
         if(canPause)
         {
            // Pausing is allowed only after the recorder has reported Start or Resume, so a pause
            // requested before recording really begins is ignored.
            bool paused = _recordingState is VideoRecordEvent.Start || _recordingState is VideoRecordEvent.Resume;
            if(paused)
            {
               Log.Debug(TAG, "Pausing Video Recording");
               _currentRecording.Pause();
               IsRecordingPaused = true;
            }
         }
      }

      /// <summary>
      /// Resumes the current video recording
      /// </summary>
      public void ResumeRecording()
      {
         if (IsRecording && IsRecordingPaused)
         {
            // Resuming is allowed only once the recorder has confirmed the pause; otherwise the
            // call is ignored and the paused flag stays set.
            if (_recordingState is VideoRecordEvent.Pause)
            {
               Log.Debug(TAG, "Resuming Video Recording");
               _currentRecording.Resume();
               IsRecordingPaused = false;
               return;
            }
         }
      }

      /// <summary>
      /// Stops the current video recording
      /// </summary>
      public void StopRecording()
      {
         bool canStop = IsRecording;
         if (canStop)
         {
            Log.Debug(TAG, "Ending Video Recording");
            // The flags are cleared first so the switch below rebinds capture and analyzer. The
            // recording is stopped after that rebind, and the video use case is then disposed and
            // cleared so the next recording builds a new one.
            IsRecording = false;
            IsRecordingPaused = false;
            UpdateRecordingUseCases();
            _currentRecording.Stop();
            _videoCapture.Dispose();
            _videoCapture = null;
         }
      }

      /* Dispose()
       * 
       * This method stops the camera and releases all things we have attached to it
       * thus releasing the camera for other applications!
       */
      public new void Dispose()
      {
         // Stop unbinds the camera first; handlers are then detached so no property change reaches
         // a disposed object, and the shared codecs, the Java peer and the executor are released
         // in that order.
         Stop();
         Log.Debug(TAG, "Disposing...");
         _uiCameraView.PropertyChanged -= _uiCameraView_PropertyChanged;
         _uiCameraView.CameraOptions.PropertyChanged -= _uiCameraView_PropertyChanged;
         _codecs.Dispose();
         base.Dispose();
         _cameraExecutor.Shutdown();
         SetCamera(null);
         Log.Debug(TAG, "...Disposed");
      }
   }
}

#endregion
