/*
 * Turns each CameraX analysis frame into JPEG bytes and its rotation in degrees, then hands both
 * to the listener given at construction.
 */
using System;
using AndroidX.Camera.Core;
using AndroidX.Camera.Core.Internal.Utils;
using Android.Runtime;
using Java.Util.Concurrent;
using Leadtools.Camera.Xamarin;

namespace App.FrameAnalysis
{
    class FrameAnalyzer : Java.Lang.Object, ImageAnalysis.IAnalyzer
    {
        readonly Action<FrameHandlerEventArgs> frameListerner;

        public FrameAnalyzer(Action<FrameHandlerEventArgs> frameListener)
        {
            this.frameListerner = frameListener;
        }

        public void Analyze(IImageProxy image)
        {
            // Get JPEG bytes
            byte[] jpg = ImageUtil.YuvImageToJpegByteArray(image, image.Image.CropRect, 24);

            // Get current image rotation degrees
            int rotate = image.ImageInfo.RotationDegrees;

            // The proxy is closed after its pixels are copied into the JPEG array and before the
            // listener runs, so CameraX can deliver further frames while the listener works.
            image.Close();

            // Call back frame listener and pass the image

            frameListerner(new FrameHandlerEventArgs(jpg, rotate));
        }
    }
}
