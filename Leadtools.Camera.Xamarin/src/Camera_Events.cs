/*
 * Event argument types passed to the CameraView handlers: a captured frame or picture with its
 * rotation, a device orientation change with the starting angle, and a focus result. The
 * constructors are internal, so only this assembly creates instances. Each property has a private
 * setter, making every instance read-only after construction.
 */
using System;

namespace Leadtools.Camera.Xamarin
{
   public class FrameHandlerEventArgs : EventArgs
   {
      internal FrameHandlerEventArgs(RasterImage image, byte[] data, int rotation)
      {
         Image = image;
         Data = data;
         RotationDegree = rotation;
      }

      /// <summary>
      /// Data-only overload: Image stays null, so handlers must check it before use.
      /// </summary>
      internal FrameHandlerEventArgs(byte[] data, int rotation)
      {
         Data = data;
         RotationDegree = rotation;
      }

      RasterImage _image;
      public RasterImage Image
      {
         get { return _image; }
         private set { _image = value; }
      }

      byte[] _data;
      public byte[] Data
      {
         get { return _data; }
         private set { _data = value; }
      }

      /// <summary>
      /// Stored as passed; no normalization to a range is done here.
      /// </summary>
      int _rotationDegree;
      public int RotationDegree
      {
         get { return _rotationDegree; }
         private set { _rotationDegree = value; }
      }
   }

   public class RotationEventArgs : EventArgs
   {
      internal RotationEventArgs(DeviceOrientation orientation, int initialAngle)
      {
         CurrentOrientation = orientation;
         InitialAngle = initialAngle;
      }

      DeviceOrientation _currentOrientation;
      public DeviceOrientation CurrentOrientation
      {
         get { return _currentOrientation; }
         private set { _currentOrientation = value; }
      }

      int _initialAngle;
      public int InitialAngle
      {
         get { return _initialAngle; }
         private set { _initialAngle = value; }
      }
   }

   public class FocusEventArgs : EventArgs
   {
      internal FocusEventArgs(bool success)
      {
         Success = success;
      }

      bool _success;
      public bool Success
      {
         get { return _success; }
         private set { _success = value; }
      }
   }
}
