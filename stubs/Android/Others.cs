// Stand-ins for the Android-only members of other packages that MainActivity calls:
// AndroidX.Core.SplashScreen (androidx.core:core-splashscreen), Android.Glide.Forms (glidex.forms),
// Xamarin.Essentials.Platform (Essentials' Android initialisation, absent from its netstandard build) and
// Microsoft.Identity.Client.AuthenticationContinuationHelper (MSAL's Android build only). There is no splash
// window, image loader, permission dialog or browser return here, so they hold what they are given.
using System;
using Android.App;

namespace AndroidX.Core.SplashScreen
{
    public sealed class SplashScreen
    {
        SplashScreen(Activity activity) { Activity = activity; }

        public Activity Activity { get; }

        public static SplashScreen InstallSplashScreen(Activity activity) => new SplashScreen(activity);
    }
}

namespace Android.Glide
{
    public static class Forms
    {
        public static Activity Activity { get; private set; }

        /// <summary>The image shown while an image loads.</summary>
        public static global::Xamarin.Forms.FontImageSource Placeholder { get; private set; }

        public static void Init(Activity activity) => Activity = activity;

        public static void PlaceholderFromFontImageSource(global::Xamarin.Forms.FontImageSource source) =>
            Placeholder = source;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Android.OS.Bundle bundle) => CurrentActivity = activity;

        /// <summary>Permission requests are answered at once here (Permissions grants), so no result is awaited.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions,
            Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Microsoft.Identity.Client
{
    public static class AuthenticationContinuationHelper
    {
        /// <summary>Hands a browser or broker result back to MSAL; no interactive sign-in runs here, so none waits.</summary>
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode,
            Android.Content.Intent data) { }
    }
}
