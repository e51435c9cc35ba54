/*
 * Abstract base whose protected empty constructor allows only derived instantiation.
 */
namespace Leadtools.Camera.Xamarin
{
   public abstract class CameraPreviewBase
   {
      protected CameraPreviewBase()
      {
      }
   }
}
