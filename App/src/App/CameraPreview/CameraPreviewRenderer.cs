/*
 * Hosts a CameraX-based native view inside a Xamarin.Forms CameraView. The native view is created
 * once, when the first element is attached, and is stopped and detached from its camera on
 * disposal.
 */
using Android.Content;
using Java.Util.Concurrent;
using Xamarin.Forms.Platform.Android;

namespace App.CameraPreview
{
    class CameraPreviewRenderer : ViewRenderer<Leadtools.Camera.Xamarin.CameraView, CameraXPreview.CameraXView>
    {
        private CameraXPreview.CameraXView _cameraPreview;
        public CameraPreviewRenderer(Context context) : base(context)
        {
            SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Leadtools.Camera.Xamarin.CameraView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                _cameraPreview = new CameraXPreview.CameraXView(Context, e.NewElement);
                SetNativeControl(_cameraPreview);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Stopping happens only while a camera is still attached; otherwise disposal is left
            // to the base class.
            if (disposing && Control.GetCamera() != null)
            {
                Control.Stop();
                Control.SetCamera(null);
            }

            base.Dispose(disposing);
        }
    }
}
