// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: hosts a Forms Application headless.
// LoadApplication hands the app to PageLifecycle, which sends the Appearing/Disappearing a renderer would send.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Layout resource ids the real activity inflates for tabs and the toolbar; kept, not used.</summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>The Forms application this activity shows (set by LoadApplication).</summary>
        public Application LoadedApplication { get; private set; }

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [global::Android.Runtime.GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Hardware back: the page tree handles it first (NavigationPage pops, FlyoutPage closes its flyout, a page's
        /// OnBackButtonPressed override); if nothing does, the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            var mainPage = LoadedApplication?.MainPage;
            if (mainPage != null && mainPage.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new System.ArgumentNullException(nameof(application));
            }
            // Application's constructor has already made it Application.Current.
            LoadedApplication = application;
            PageLifecycle.Attach(application);
        }
    }
}
