/*
 * Provides a static Use method whose body is empty, so calling it does nothing.
 */
namespace Leadtools.Camera.Xamarin.Droid
{
    public static class Assembly
    {
        public static void Use()
        {
        }
    }
}
