// Stand-in for Xamarin.CommunityToolkit.Extensions.VisualElementExtension.DisplayToastAsync (not served here).
// There is no screen to show a toast on, so the message is printed as a "[toast] ..." line; the call completes
// at once instead of after the toast's duration.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            Console.WriteLine($"[toast] {message} ({durationMilliseconds} ms)");
            return Task.CompletedTask;
        }
    }
}
