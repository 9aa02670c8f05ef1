// Stand-in for Android.App (Mono.Android): ActivityAttribute, Result, Application.Context and Activity, as the
// LIMS head calls them. Activity work that Android does on the UI thread goes through the stand-in main loop.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    /// <summary>The app's process-wide context.</summary>
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        protected Activity()
        {
            // Android creates activities on the UI thread: make sure that thread has a main loop.
            if (MainLoop.Current == null)
            {
                MainLoop.Create();
            }
        }

        /// <summary>True once Finish has been called (the hardware back left the app).</summary>
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>The hardware back button; by default it closes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }

        /// <summary>Runs the action now when called on the UI thread, else posts it to the UI thread (as Android does).</summary>
        public void RunOnUiThread(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var loop = MainLoop.Current ?? throw new InvalidOperationException("The UI thread has no main loop.");
            if (loop.IsLoopThread)
            {
                action();
            }
            else
            {
                loop.Post(action);
            }
        }

        /// <summary>Android calls OnCreate; this lets the host (the console phone) do so.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>Android calls OnActivityResult; this lets the host do so.</summary>
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
