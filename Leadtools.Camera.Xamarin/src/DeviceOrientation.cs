/*
 * Names the four ways a device can be held.
 */
namespace Leadtools.Camera.Xamarin
{
   public enum DeviceOrientation
   {
      Portrait,
      LandscapeLeft,
      PortraitUpsideDown,
      LandscapeRight
   }
}
