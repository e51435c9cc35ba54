/*
 * Callback type for focus events, taking only the event arguments.
 */
namespace Leadtools.Camera.Xamarin
{
   public delegate void FocusHandler(FocusEventArgs e);
}
