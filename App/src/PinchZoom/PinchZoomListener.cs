using Android.Views;

namespace PinchZoom
{
    internal class PinchZoomListener : ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        private readonly global::AndroidX.Camera.Core.ICamera _camera;
        /// <summary>
        /// Zero means no gesture seen yet; the first OnScale seeds it from the camera's live zoom
        /// ratio.
        /// </summary>
        private float _prevScale = 0;
        public PinchZoomListener(global::AndroidX.Camera.Core.ICamera a_camera)
        {
            _camera = a_camera;
        }
        /// <summary>
        /// ScaleFactor is relative to the previous event, so ratios compound: 2.0 times 1.1 gives
        /// 2.2.
        /// </summary>
        public override bool OnScale(ScaleGestureDetector detector)
        {
            // Get the current zoom ratio
            float currentZoomRatio = ((global::AndroidX.Camera.Core.IZoomState)(_camera.CameraInfo.ZoomState.Value)).ZoomRatio;

            // Start from the current zoom ratio on the first scale
            if (_prevScale == 0)
                _prevScale = currentZoomRatio;

            // Get the current scale factor
            float currentScale = _prevScale;

            // Calculate the new zoom ratio
            var zoomState = (global::AndroidX.Camera.Core.IZoomState)(_camera.CameraInfo.ZoomState.Value);
            var zoomRatio = System.Math.Max(zoomState.MinZoomRatio, System.Math.Min(zoomState.MaxZoomRatio, currentScale * detector.ScaleFactor));

            // Update prevous scale
            _prevScale = zoomRatio;

            // set the new zoom ratio
            _camera.CameraControl.SetZoomRatio (zoomRatio);

            // Returning true marks the event handled, so the detector measures the next factor
            // from here.
            return true;
        }
    }
}
