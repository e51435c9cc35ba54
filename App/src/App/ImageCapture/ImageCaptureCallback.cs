/*
 * Handles one still capture from CameraX. It decodes the first plane as a JPEG bitmap, rotates it
 * upright, re-encodes it as PNG and passes the bytes to the success callback, while errors go to
 * the error callback; a null callback drops its event.
 */
using System;
using System.IO;
using Android.Graphics;
using AndroidX.Camera.Core;
using AndroidX.Camera.Core.Internal.Utils;
using Java.Lang;

namespace App.ImageCapture
{
    class ImageCaptureCallback : AndroidX.Camera.Core.ImageCapture.OnImageCapturedCallback
    {
        readonly string TAG = "Leadtools.CameraX";

        readonly Action<AndroidX.Camera.Core.ImageCaptureException> onErrorCallback;
        readonly Action<byte[]> onCapturedSuccessCallback;

        public ImageCaptureCallback(Action<byte[]> onCapturedSuccessCallback, Action<AndroidX.Camera.Core.ImageCaptureException> onErrorCallback)
        {
            this.onErrorCallback = onErrorCallback;
            this.onCapturedSuccessCallback = onCapturedSuccessCallback;
        }

        public override void OnError(AndroidX.Camera.Core.ImageCaptureException ex)
        {
            var callback = this.onErrorCallback;

            if (callback == null)
                return;

            callback(ex);
        }

        public override void OnCaptureSuccess(IImageProxy image)
        {
            var bitmap = bitmapFromImageProxy(image);

            using var matrix = new Matrix();
            matrix.PreRotate(image.ImageInfo.RotationDegrees);

            // With a 90-degree matrix, a 4000x3000 bitmap comes out as 3000x4000; the final flag
            // filters the resampling.
            var newBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

            using var outputStream = new MemoryStream();
            newBitmap.Compress(Bitmap.CompressFormat.Png, 100, outputStream);

            var callback = this.onCapturedSuccessCallback;

            if (callback != null)
                callback(outputStream.ToArray());

            base.OnCaptureSuccess(image);
            // The proxy is closed last, after the success callback has returned.
            image.Close();
        }

        Bitmap bitmapFromImageProxy(IImageProxy image)
        {
            // Decoding plane 0 as a JPEG relies on the capture delivering its encoded data in that
            // single plane.
            var buffer = image.GetPlanes()[0].Buffer;

            // Rewinding resets the position to 0, so all bytes up to the limit are copied even if
            // the buffer was read before.
            buffer.Rewind();

            // Only the bytes up to the buffer's limit are read; the decoder stops at the end of the
            // JPEG.
            byte[] data = new byte[buffer.Remaining()];

            buffer.Get(data);

            var jpegArray = (byte[])data.Clone();

            return BitmapFactory.DecodeByteArray(jpegArray, 0, jpegArray.Length);
        }

    }
}
