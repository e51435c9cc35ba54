// Stand-in for Xamarin.CommunityToolkit.Helpers.XCT (not served here): Init has no platform parts to set up.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
