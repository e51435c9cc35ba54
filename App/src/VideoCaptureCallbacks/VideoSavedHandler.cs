/*
 * Adapts CameraX video-capture results and Java consumer calls to the .NET delegates given at
 * construction. A save turns the saved location into a System.Uri, an error wraps the message and
 * cause in a new Throwable, and Accept passes its argument through unchanged.
 */
using Java.Lang;

using AndroidX.Camera.Core;
using System;

namespace VideoCaptureCallbacks
{
    internal class VideoSavedHandler : Java.Lang.Object, VideoCapture.IOnVideoSavedCallback, AndroidX.Core.Util.IConsumer
    {
        private readonly Action<Throwable> onErrorCallback;
        private readonly Action<Uri> onVideoSavedCallback;
        private readonly Action<object> onAcceptCallback;

        /// <summary>
        /// Any delegate may be null; that event is then silently dropped.
        /// </summary>
        public VideoSavedHandler(Action<Uri> onVideoSaved, Action<Throwable> onError, Action<object> onAccept)
        {
            onVideoSavedCallback = onVideoSaved;
            onErrorCallback = onError;
            onAcceptCallback = onAccept;
        }

        public void OnVideoSaved(VideoCapture.OutputFileResults outputFileResults)
        {
            // On video save success - raise the event with the uri
            Uri uri = new Uri(outputFileResults.SavedUri.ToString ());
            onVideoSavedCallback?.Invoke(uri);
        }

        /// <summary>
        /// The videoCaptureError code is not forwarded; only the message and cause are.
        /// </summary>
        public void OnError(int videoCaptureError, string message, Throwable cause)
        {
            // On error - raise the event with the error
            onErrorCallback?.Invoke(new Throwable(message, cause));
        }

        public void Accept(Java.Lang.Object accept)
        {
            onAcceptCallback?.Invoke(accept);
        }
    }
}
