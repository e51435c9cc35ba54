/*
 * Names the capture quality settings a camera can be given.
 */
namespace Leadtools.Camera.Xamarin
{
   public enum CaptureQuality
   {
      Low,
      Medium,
      High,
      Custom,
      Manual
   }
}
