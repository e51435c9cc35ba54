/*
 * Boots the Xamarin.Forms app on Android. OnCreate installs the splash screen, closes an instance
 * that is not the root of its task, and starts the popup, Essentials, Forms and Glide libraries.
 * It then registers platform services in the FreshIOC container before resolving the logging
 * service and loading App. Permission results, activity results for the identity client and back
 * presses are passed on to their libraries, and low-memory callbacks are reported through the
 * logging service.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using FreshMvvm;
using PriroNia.Common.Interfaces;
using Microsoft.Identity.Client;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace PriroNia.Droid
{
    /// <summary>
    /// The listed configuration changes are handled by the activity itself instead of recreating
    /// it, so OnCreate does not run again on rotation, resize or UI mode change.
    /// </summary>
    [Activity(MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Null until OnCreate resolves it, and stays null when the activity finishes early, which
        /// is why OnTrimMemory uses null-conditional calls.
        /// </summary>
        private IExternalLoggingService externalLoggingService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Called before base.OnCreate, as the AndroidX splash screen API requires.
            AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen(this);
            base.OnCreate(savedInstanceState);

            // A duplicate instance that is not its task's root finishes at once and skips all
            // initialization below, leaving the existing activity in place.
            if (!IsTaskRoot)
            {
                Finish();
                return;
            }

            Popup.Init(this);
            Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            Android.Glide.Forms.Init(this);
            // Registration must come before the container resolve and before App is constructed.
            ConfigureServices();
            Startup.Initialize(this);

            externalLoggingService = FreshIOC.Container.Resolve<IExternalLoggingService>();
            SetScreenHeightWidth();
            LoadApplication(new App());
            this.Window.SetSoftInputMode(SoftInput.AdjustNothing);


            // Must run after LoadApplication, because it reads the BrandDefaultIconColor resource
            // from Application.Current; a missing key throws from the resource dictionary indexer.
            Android.Glide.Forms.PlaceholderFromFontImageSource(new FontImageSource
            {
                Glyph = "\ue91d",
                FontFamily = "VelvizaIcons",
                Size = 64,
                Color = (Color)Xamarin.Forms.Application.Current.Resources["BrandDefaultIconColor"]
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials needs these results to complete its pending permission requests.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes the sign-in activity result back to the identity client so an interactive
            // login can finish.
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);
        }

        private static void ConfigureServices()
        {
            FreshIOC.Container.Register<Interfaces.IAuthServiceHelper, Services.AuthServiceHelper>();
            FreshIOC.Container.Register<Common.Interfaces.IPhotoAlbumService, Services.PhotoAlbumService>();
            FreshIOC.Container.Register<Interfaces.IMeridianHelper, Services.MeridianHelperService>();
            FreshIOC.Container.Register<IAppServices, Services.AppService>();
            FreshIOC.Container.Register<Interfaces.IKeyboardHelper, Renderers.DroidKeyboardHelper>().AsSingleton();
            FreshIOC.Container.Register<Interfaces.IStatusBarHelper, Services.StatusBarHelper>().AsSingleton();
            FreshIOC.Container.Register<Interfaces.IAppVersionService, Services.AppVersionService>().AsSingleton();
            FreshIOC.Container.Register<IInternetOutageHelper, Services.InternetOutageHelper>().AsSingleton();
            FreshIOC.Container.Register<Interfaces.IStorageManager, Services.StorageManager>().AsSingleton();
            FreshIOC.Container.Register<Interfaces.ICameraService, Services.CameraService>().AsSingleton();
        }

        public override void OnBackPressed()
        {
            // An open popup can consume the back press; base.OnBackPressed runs only when no popup
            // handles it.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        /// <summary>
        /// Set the screen height and width
        /// </summary>
        private void SetScreenHeightWidth()
        {
            int wDP = Resources.DisplayMetrics.WidthPixels;
            var dm = Resources.DisplayMetrics;
            float d = dm.Density;

            // Converts pixels to density-independent units: 1080 px at density 3.0 gives 1079.5 /
            // 3 = 359.83, truncated to 359.
            double screenWidth = ((wDP - 0.5f) / d);
            App.ScreenWidth = (int)screenWidth;

            int hDP = Resources.DisplayMetrics.HeightPixels;
            double screenHeight = ((hDP - 0.5f) / d);
            App.ScreenHeight = (int)screenHeight;
        }


        public override void OnTrimMemory([GeneratedEnum] Android.Content.TrimMemory level)
        {
            try
            {
                base.OnTrimMemory(level);

                // GC.GetTotalMemory(true) forces a full collection before measuring, and each
                // value is sent as a string.
                externalLoggingService?.RecordCustomEvent(PriroNia.Common.Constants.ExternalLoggingConstants.LowMemoryWarning,
                    new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "TrimMemory",level.ToString() },
                        { "GetTotalMemory", GC.GetTotalMemory(true).ToString() },
                        { "GetAllocatedBytesForCurrentThread", GC.GetAllocatedBytesForCurrentThread().ToString() }
                    });
            }
            catch (Exception ex)
            {
                // Failures while trimming or logging are recorded instead of rethrown.
                externalLoggingService?.RecordHandledException(ex);
            }
        }
    }
}
