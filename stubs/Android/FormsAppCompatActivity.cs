// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the application
// current, shows it on the screen stand-in (Screen) and starts it (Application.OnStart) once OnCreate returns;
// back goes to the shown Forms pages first, as on a device.
using Xamarin.Forms.Headless;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>The activity whose application is on the screen.</summary>
        public static FormsAppCompatActivity Current { get; private set; }

        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Current = this;
            HeadlessPlatform.LoadApplication(application);
        }

        public override void OnBackPressed()
        {
            if (application == null || !HeadlessPlatform.Run(Screen.SendBackPressed))
                base.OnBackPressed();
        }
    }
}
