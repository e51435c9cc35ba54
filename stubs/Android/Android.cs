// Stand-in for the Mono.Android members MainActivity calls (Android.App, Android.Content, Android.Content.PM,
// Android.Content.Res, Android.OS, Android.Runtime, Android.Util, Android.Views). Enum values are Android's.
// The activity here is plain .NET: the host calls PerformCreate on the main thread where Android would call
// OnCreate; Finish marks it finishing and, for the task's root activity, asks the headless platform to quit.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Headless;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    /// <summary>Saved instance state; the host starts activities with none (null).</summary>
    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        // A common 1080 x 2340 phone at 420 dpi (density 2.625), i.e. 411 x 891 density-independent units.
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
        public float Density { get; set; } = 2.625f;
        public int DensityDpi => (int)(Density * 160);
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content
{
    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80,
    }

    public class Intent
    {
        public Intent() { }
        public Intent(string action) { Action = action; }
        public string Action { get; set; }
    }

    public abstract class Context
    {
        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        AdjustResize = 0x10,
        AdjustPan = 0x20,
        AdjustNothing = 0x30,
    }

    public class Window
    {
        public SoftInput SoftInputMode { get; private set; }
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        /// <summary>Whether the activity started a new task: true unless the host says it was started on top of one.</summary>
        public bool IsTaskRoot { get; set; } = true;

        public bool IsFinishing { get; private set; }

        public Android.Views.Window Window { get; } = new Android.Views.Window();

        /// <summary>What Android does to start the activity: the host calls it on the main thread.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Console.WriteLine("[activity] " + GetType().Name + " finished");
            if (IsTaskRoot)
                HeadlessPlatform.Quit();
        }

        /// <summary>Android's default for back: the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode,
            Android.Content.Intent data) { }

        public virtual void OnTrimMemory([Android.Runtime.GeneratedEnum] Android.Content.TrimMemory level) { }
    }
}
