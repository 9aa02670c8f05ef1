// Stand-in for AndroidX.Core.App.ActivityCompat (Xamarin.AndroidX.Core): the stand-in phone's user grants every
// requested permission; the answer reaches the activity later, on the UI thread, as on Android.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms.Platform.Android;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }
            var requested = (permissions ?? Array.Empty<string>()).ToArray();
            var loop = MainLoop.Current ?? throw new InvalidOperationException("The UI thread has no main loop.");
            loop.Post(() =>
            {
                foreach (var permission in requested)
                {
                    Context.GrantPermission(permission);
                }
                var results = requested.Select(p => activity.CheckSelfPermission(p)).ToArray();
                activity.OnRequestPermissionsResult(requestCode, requested, results);
            });
        }
    }
}
