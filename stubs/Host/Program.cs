// Stand-in for Android starting the app when its icon is tapped: the main thread's loop runs (the headless Forms
// platform's, HeadlessPlatform), MainActivity (the launcher activity) is created and its OnCreate runs there, and
// the loop goes on until the app quits (its last activity finishes, Application.Quit, or Ctrl+C).
// An exception out of OnCreate, or one that escapes work on the main thread later, ends the app as it crashes it
// on a device: it is printed ("[host] the app crashed: ...") and the host exits with code 1; otherwise with 0.
// Without a Leadtools licence the start ends so, in CameraServiceBase.Initialize (InvalidLicenseException).
using System;
using System.Linq;
using PriroNia.Droid;
using Xamarin.Forms.Headless;

namespace PriroNia.Host
{
    public static class Program
    {
        public static int Main()
        {
            Exception crash = null;
            HeadlessPlatform.UnhandledException += ex =>
            {
                crash ??= ex;
                HeadlessPlatform.Quit();
            };
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                HeadlessPlatform.Quit();
            };

            Console.WriteLine("[host] tapping the app icon: MainActivity.OnCreate");
            try
            {
                var activity = HeadlessPlatform.Run(() => new MainActivity());
                HeadlessPlatform.Run(() => activity.PerformCreate(null));
                HeadlessPlatform.WaitForQuit();
            }
            catch (Exception ex)
            {
                crash = ex;
            }

            if (crash != null)
            {
                var where = crash.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
                Console.WriteLine($"[host] the app crashed: {crash.GetType().FullName}: {crash.Message}");
                if (where != null)
                    Console.WriteLine("[host]   " + where);
                return 1;
            }

            Console.WriteLine("[host] the app quit");
            return 0;
        }
    }
}
