// Stand-in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init installs the headless platform
// services (main loop, timers, named sizes, RuntimePlatform "Android", system resources) on the UI thread.
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The activity Init was last called with.</summary>
        public static Activity Activity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            var loop = MainLoop.Current ?? MainLoop.Create();
            Activity = activity;
            Device.PlatformServices = new HeadlessPlatformServices(loop);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            IsInitialized = true;
        }
    }
}
