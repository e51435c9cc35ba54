/*
 * A Xamarin.Forms view that exposes a camera: consumers subscribe to frame, picture, rotation and
 * focus events, and code in this assembly raises them through the Invoke methods. Start, Stop and
 * Dispose forward to the ICamera held in Camera, which only this assembly can assign, so it must
 * be set before Start or Stop is called. Each handler list is updated with a lock-free
 * compare-and-swap loop. Frame and picture subscriptions also run under a lock on the view and
 * then call EnsureInitialized, which checks RasterSupport's Forms lock and raises the internal
 * EventHandlerChanged notification.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;

using System.Diagnostics.CodeAnalysis;

 // For Code Analysis
namespace Leadtools.Camera.Xamarin
{

   public class CameraView : View, INotifyPropertyChanged, IDisposable
   {
      /// <summary>
      /// Bindable CameraOptions property, one-way by default; its default value is a single
      /// CameraOptions instance created when the type initializes, while the CameraOptions getter
      /// returns each view's own field instead.
      /// </summary>
      public static readonly BindableProperty CameraOptionsProperty = BindableProperty.Create("CameraOptions", typeof(CameraOptions), typeof(CameraView), new CameraOptions(), BindingMode.OneWay);

      bool _enablePreview;
      public bool EnablePreview
      {
         get { return _enablePreview; }
         set { _enablePreview = value; }
      }

      protected override void OnSizeAllocated(double width, double height)
      {
         base.OnSizeAllocated(width, height);
      }

      /// <summary>
      /// Created per view and never replaced, since the field is readonly and the CameraOptions
      /// property has only a getter.
      /// </summary>
      readonly CameraOptions _cameraOptions = new CameraOptions();

      /// <summary>
      /// Unlike the bool overload, this constructor also sets ThreadCount to 1.
      /// </summary>
      public CameraView()
      {
         ThreadCount = 1;
         EnablePreview = true;
      }

      /// <summary>
      /// Only EnablePreview is set, so ThreadCount stays at the int default of 0 until assigned.
      /// </summary>
      public CameraView(bool defaultPreview)
      {
         EnablePreview = defaultPreview;
      }

      /// <summary>
      /// Native camera behind the view; it stays null until assembly code assigns it through the
      /// internal setter, and Start, Stop and Dispose act on it.
      /// </summary>
      ICamera _nativeCameraPreview;
      public ICamera Camera
      {
         get { return _nativeCameraPreview; }
         internal set { _nativeCameraPreview = value; }
      }

      /// <summary>
      /// Multicast delegate lists for the two events; null means no subscribers, which
      /// HasFrameReceived and HasPictureReceived report.
      /// </summary>
      FrameHandler _frameReceived;
      FrameHandler _pictureReceived;

      /// <summary>
      /// Lock-free subscribe: delegates are immutable, so Combine builds a new list from the
      /// snapshot, and CompareExchange stores it only if the field still holds that snapshot. If
      /// another thread swapped the field meanwhile, the returned value differs, becomes the new
      /// snapshot and the loop retries, so no concurrent subscription is lost.
      /// </summary>
      private void AddFrameReceivedHandler(FrameHandler value)
      {
         FrameHandler h = _frameReceived;
         FrameHandler newHandler;
         FrameHandler oldHandler;
         do
         {
            oldHandler = h;
            newHandler = (FrameHandler)Delegate.Combine(oldHandler, value);
            h = System.Threading.Interlocked.CompareExchange(ref _frameReceived, newHandler, oldHandler);
         } while (h != oldHandler);
      }

      /// <summary>
      /// Same loop with Delegate.Remove; removing a handler that is not subscribed yields the same
      /// list, and removing the last one yields null.
      /// </summary>
      private void RemoveFrameReceivedHandler(FrameHandler value)
      {
         FrameHandler h = _frameReceived;
         FrameHandler newHandler;
         FrameHandler oldHandler;
         do
         {
            oldHandler = h;
            newHandler = (FrameHandler)Delegate.Remove(oldHandler, value);
            h = System.Threading.Interlocked.CompareExchange(ref _frameReceived, newHandler, oldHandler);
         } while (h != oldHandler);
      }

      /// <summary>
      /// Same compare-and-swap pattern as AddFrameReceivedHandler, applied to the picture list.
      /// </summary>
      private void AddPictureReceivedHandler(FrameHandler value)
      {
         FrameHandler h = _pictureReceived;
         FrameHandler newHandler;
         FrameHandler oldHandler;
         do
         {
            oldHandler = h;
            newHandler = (FrameHandler)Delegate.Combine(oldHandler, value);
            h = System.Threading.Interlocked.CompareExchange(ref _pictureReceived, newHandler, oldHandler);
         } while (h != oldHandler);
      }

      /// <summary>
      /// Mirror of RemoveFrameReceivedHandler for the picture list.
      /// </summary>
      private void RemovePictureReceivedHandler(FrameHandler value)
      {
         FrameHandler h = _pictureReceived;
         FrameHandler newHandler;
         FrameHandler oldHandler;
         do
         {
            oldHandler = h;
            newHandler = (FrameHandler)Delegate.Remove(oldHandler, value);
            h = System.Threading.Interlocked.CompareExchange(ref _pictureReceived, newHandler, oldHandler);
         } while (h != oldHandler);
      }

      /// <summary>
      /// Subscribing or unsubscribing serializes on this view, updates the list, then runs
      /// EnsureInitialized, so EventHandlerChanged listeners see the list already changed.
      /// </summary>
      public event FrameHandler FrameReceived
      {
         add
         {
            lock (this)
            {
               AddFrameReceivedHandler(value);

               EnsureInitialized();
            }
         }
         remove
         {
            lock (this)
            {
               RemoveFrameReceivedHandler(value);

               EnsureInitialized();
            }
         }
      }
      /// <summary>
      /// Same flow as FrameReceived: update the picture list under the lock, then run
      /// EnsureInitialized.
      /// </summary>
      public event FrameHandler PictureReceived
      {
         add
         {
            lock (this)
            {
               AddPictureReceivedHandler(value);

               EnsureInitialized();
            }
         }
         remove
         {
            lock (this)
            {
               RemovePictureReceivedHandler(value);

               EnsureInitialized();
            }
         }
      }

      /// <summary>
      /// Internal notification raised by EnsureInitialized after every FrameReceived or
      /// PictureReceived add or remove.
      /// </summary>
      EventHandler _eventHandlerChanged;
      [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
      internal event EventHandler EventHandlerChanged
      {
         // Same compare-and-swap loop as the frame handlers, but without the lock on the view.
         add
         {
            EventHandler h = _eventHandlerChanged;
            EventHandler newHandler;
            EventHandler oldHandler;
            do
            {
               oldHandler = h;
               newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
               h = System.Threading.Interlocked.CompareExchange(ref _eventHandlerChanged, newHandler, oldHandler);
            } while (h != oldHandler);
         }
         remove
         {
            EventHandler h = _eventHandlerChanged;
            EventHandler oldHandler;
            EventHandler newHandler;
            do
            {
               oldHandler = h;
               newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
               h = System.Threading.Interlocked.CompareExchange(ref _eventHandlerChanged, newHandler, oldHandler);
            } while (h != oldHandler);
         }
      }

      /// <summary>
      /// Throws RasterException with NotInitialized when RasterSupport reports Forms as locked;
      /// otherwise raises EventHandlerChanged with empty arguments.
      /// </summary>
      private void EnsureInitialized()
      {
         if (RasterSupport.IsLocked(RasterSupportType.Forms))
         {
            throw new RasterException(RasterExceptionCode.NotInitialized);
         }

         if (_eventHandlerChanged != null)
         {
            _eventHandlerChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Rotation and focus handlers use the same compare-and-swap loop but take no lock and skip
      /// EnsureInitialized.
      /// </summary>
      RotationHandler _rotationChanged;
      public event RotationHandler RotationChanged
      {
         add
         {
            RotationHandler h = _rotationChanged;
            RotationHandler newHandler;
            RotationHandler oldHandler;
            do
            {
               oldHandler = h;
               newHandler = (RotationHandler)Delegate.Combine(oldHandler, value);
               h = System.Threading.Interlocked.CompareExchange(ref _rotationChanged, newHandler, oldHandler);
            } while (h != oldHandler);
         }
         remove
         {
            RotationHandler h = _rotationChanged;
            RotationHandler newHandler;
            RotationHandler oldHandler;
            do
            {
               oldHandler = h;
               newHandler = (RotationHandler)Delegate.Remove(oldHandler, value);
               h = System.Threading.Interlocked.CompareExchange(ref _rotationChanged, newHandler, oldHandler);
            } while (h != oldHandler);
         }
      }

      FocusHandler _focusCompleted;
      public event FocusHandler FocusCompleted
      {
         add
         {
            FocusHandler h = _focusCompleted;
            FocusHandler newHandler;
            FocusHandler oldHandler;
            do
            {
               oldHandler = h;
               newHandler = (FocusHandler)Delegate.Combine(oldHandler, value);
               h = System.Threading.Interlocked.CompareExchange(ref _focusCompleted, newHandler, oldHandler);
            } while (h != oldHandler);
         }
         remove
         {
            FocusHandler h = _focusCompleted;
            FocusHandler newHandler;
            FocusHandler oldHandler;
            do
            {
               oldHandler = h;
               newHandler = (FocusHandler)Delegate.Remove(oldHandler, value);
               h = System.Threading.Interlocked.CompareExchange(ref _focusCompleted, newHandler, oldHandler);
            } while (h != oldHandler);
         }
      }

      public CameraOptions CameraOptions
      {
         get { return _cameraOptions; }
      }

      /// <summary>
      /// Stored as given; no range check is done here.
      /// </summary>
      int _threadCount;
      public int ThreadCount
      {
         get { return _threadCount; }
         set { _threadCount = value; }
      }

      int _currentThreadCount;
      internal int CurrentThreadCount
      {
         get { return _currentThreadCount; }
         set { _currentThreadCount = value; }
      }

      int _initialRotation;
      public int InitialRotation
      {
         get { return _initialRotation; }
         internal set { _initialRotation = value; }
      }

      DeviceOrientation _currentOrientation;
      internal DeviceOrientation CurrentOrientation
      {
         get { return _currentOrientation; }
         set { _currentOrientation = value; }
      }

      /// <summary>
      /// Camera must already be assigned; with a null Camera, Start and Stop throw
      /// NullReferenceException.
      /// </summary>
      public void Start()
      {
         Camera.Start();
      }

      public void Stop()
      {
         Camera.Stop();
      }

      /// <summary>
      /// Disposes the camera only if it implements IDisposable; a null Camera makes this a no-op,
      /// and repeated calls forward each time.
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
      public void Dispose()
      {
         (Camera as IDisposable)?.Dispose();
      }

      /// <summary>
      /// True while at least one FrameReceived handler is subscribed, since removing the last
      /// handler sets the field back to null.
      /// </summary>
      internal bool HasFrameReceived()
      {
         return _frameReceived != null;
      }

      internal bool HasPictureReceived()
      {
         return _pictureReceived != null;
      }

      /// <summary>
      /// Copies the field to a local first so a concurrent removal between the null check and the
      /// call cannot leave a null delegate to invoke; handlers run synchronously on the calling
      /// thread.
      /// </summary>
      internal void InvokeFrameReceived(FrameHandlerEventArgs e)
      {
         var handler = _frameReceived;
         if (handler != null)
         {
            handler(e);
         }
      }

      internal void InvokePictureReceived(FrameHandlerEventArgs e)
      {
         var handler = _pictureReceived;

         if (handler != null)
         {
            handler(e);
         }
      }

      /// <summary>
      /// Same snapshot-then-invoke pattern as InvokeFrameReceived, used for the rotation and focus
      /// events below as well.
      /// </summary>
      internal void InvokeRotationChanged(RotationEventArgs e)
      {
         var handler = _rotationChanged;

         if (handler != null)
         {
            handler(e);
         }
      }

      internal void InvokeFocusCompleted(FocusEventArgs e)
      {
         var handler = _focusCompleted;

         if (handler != null)
         {
            handler(e);
         }
      }
   }
}
