/*
 * Android entry activity that starts the platform, Xamarin.Forms and popup libraries, asks for
 * storage and location permissions, configures the shared LIMS runtime and then loads the Forms
 * App. Init passes the environment, API key, package details and file names to the shared
 * Initialization, then subscribes to sync events on the SyncService singleton. Those sync handlers
 * show or cancel status notifications, hide the loading page and refresh page data. The static
 * Instance is set only after Init, because Init reads it to find the activity whose handlers it
 * must detach first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Core.App;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Api.LIMS;
using static Eldavel.Mobile.Shared.AppSettings;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;
using LIMS.Droid.DependencyClasses;
using LIMS.ViewModels;
using LIMS.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LIMS.Droid
{

    [Activity(Label = "LIMS", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IInitialization
    {
        #region API Key

        private const string APIKEY_DEV = "YOUR_DEV_API_KEY";
        private const string APIKEY_DT = "YOUR_DT_API_KEY";
        private const string APIKEY_QA = "YOUR_QA_API_KEY";
        private const string APIKEY_LIVE = "YOUR_LIVE_API_KEY";

        #endregion API Key

        /// <summary>
        /// The environment is fixed here; through GetAppKey it also picks which API key goes to the
        /// shared configuration, so with LIVE the live key is used.
        /// </summary>
        private readonly EnvironmentName _env = EnvironmentName.LIVE;
        private const string DBNAME = "BzLocal.db";
        private const string BACKUPFILENAME = "LIMS Backup.zip";
        private const string LOGGERFOLDERNAME = "BzLogger";
        private const string BACKUPFOLDERNAME = "Backup";

        /// <summary>
        /// Set in OnCreate only after Init has run, so it still points to the previous activity
        /// while Init detaches that activity's sync handlers.
        /// </summary>
        internal static MainActivity Instance { get; private set; }
        private NotificationHelper _notificationHelper;

        /// <summary>
        /// Built on first use and reused afterwards, so every sync handler works through the same
        /// helper.
        /// </summary>
        public NotificationHelper Notification => _notificationHelper ?? (_notificationHelper = new NotificationHelper());

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The tab and toolbar layouts are assigned before base.OnCreate so the Forms activity
            // uses them when it builds its views.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // The order matters: Essentials and Forms are initialised before popups, Init runs
            // before Instance is set, and LoadApplication comes last, after the runtime and sync
            // wiring exist.
            try
            {
                Platform.Init(this, savedInstanceState);
                Forms.Init(this, savedInstanceState);
                RequestPermissions();
                Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
                Init();
                Instance = this;
                LoadApplication(new App());
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the activity is not torn down,
                // although later steps such as LoadApplication may not have run.
                Logger.LogException("OnCreate", "OnCreate", ex.Message, ex, ex.StackTrace, false, true);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Only permissions that are not yet granted are collected, and they go out in one request.
        /// The request is skipped when the list is empty, for example when all three are already
        /// granted.
        /// </summary>
        public void RequestPermissions()
        {
            var requestPermissions = new List<string>();

            if (CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                requestPermissions.Add(Android.Manifest.Permission.ReadExternalStorage);

            }

            if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                requestPermissions.Add(Android.Manifest.Permission.WriteExternalStorage);
            }

            if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted)
            {
                requestPermissions.Add(Android.Manifest.Permission.AccessFineLocation);
            }


            if (requestPermissions.Count > 0)
            {
                ActivityCompat.RequestPermissions(this, requestPermissions.ToArray(), Constants.SYS_REQUESTPERMISSION);
            }
        }

        /// <summary>
        /// Results are first passed to Xamarin.Essentials so that any pending permission requests
        /// it made can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Builds the two configuration objects and hands them, with new LIMS sync components, to
        /// the shared Initialization before any sync handlers are attached.
        /// </summary>
        public void Init()
        {
            var applicationConfig = new ApplicationConfig
            {
                EnvName = _env,
                ApiKey = GetAppKey(_env),
                AppName = Android.App.Application.Context.PackageName,
                AppVersion = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, PackageInfoFlags.Activities).VersionName
            };

            var appConfig = new AppConfig
            {
                DbName = DBNAME,
                BackUpFileName = BACKUPFILENAME,
                BackupFolderName = BACKUPFOLDERNAME,
                LoggerFolderName = LOGGERFOLDERNAME,
                App = Apps.LIMS
            };

            Initialization.Instance.Run(applicationConfig, new LIMSSync(), new LIMSSyncData(), new LIMSSyncService(), appConfig);

            // Detach before attaching so that running Init again, for example when the activity is
            // recreated, leaves each handler subscribed once and a sync event does not fire it
            // twice. Instance is still the activity that attached them last (this one, or the one
            // being replaced), so its handlers are the ones removed.
            var attached = Instance ?? this;
            SyncService.Instance.SyncStarted -= attached.Sync_Started;
            SyncService.Instance.SyncMissed -= attached.Sync_Missed;
            SyncService.Instance.SyncCompleted -= attached.Sync_Completed;
            SyncService.Instance.SyncConnectivityDrop -= attached.Sync_ConnectivityDropped;
            SyncService.Instance.SyncFailed -= attached.Sync_Failed;

            SyncService.Instance.SyncStarted += Sync_Started;
            SyncService.Instance.SyncMissed += Sync_Missed;
            SyncService.Instance.SyncCompleted += Sync_Completed;
            SyncService.Instance.SyncConnectivityDrop += Sync_ConnectivityDropped;
            SyncService.Instance.SyncFailed += Sync_Failed;

            // Removing before adding leaves exactly one subscription however often Init runs;
            // since the handler is static, the same delegate matches across activities.
            PushCriticalAlert -= MessageBoxAsync;
            PushCriticalAlert += MessageBoxAsync;

        }

        /// <summary>
        /// Any exception from the alert is caught here so it cannot escape this async void method.
        /// </summary>
        public static async void MessageBoxAsync(string message)
        {
            try
            {
                await Alert.ShowAlertAsync("Duplicate Sample", message);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Delegates to the shared Initialization and returns its task unchanged.
        /// </summary>
        public Task<bool> ClearDownAsync()
        {
            return Initialization.Instance.ClearDownAsync();
        }

        public void Sync_Started()
        {
            // Posts the notification with id 1, which Sync_Completed and Sync_Failed later cancel.
            Notification.SyncNotification(1, null, "Zallazo Manager");
        }

        public void Sync_Missed()
        {
            Notification.ShowNotification(Constants.MAGICNUMBER_TWO, "Tasks Awaiting Upload", Constants.NOTIFY_PENDINGUPLOADS);
        }

        /// <summary>
        /// Both UI actions are sent to the UI thread because the sync event may arrive on another
        /// thread.
        /// </summary>
        public void Sync_ConnectivityDropped()
        {
            RunOnUiThread(() => DependencyService.Get<ILoading>().HideLoadingPage());
            RunOnUiThread(() => Notification.Alert(Constants.ALERT_CANNOTSYNC, TSpan.Day));
        }

        /// <summary>
        /// Cancels the progress notification, hides the loading page, re-runs the static page
        /// reload actions if they are set, and asks for an organisation when none is selected.
        /// </summary>
        public void Sync_Completed()
        {
            Notification.CancelNotification(1);
            RunOnUiThread(() => DependencyService.Get<ILoading>().HideLoadingPage());
            // The null-conditional call skips the reload when no page has registered its action.
            MainMasterDetailPageViewModel.LoadDataAction?.Invoke(); //Reset Counts
            SamplesPageViewModel.LoadDataAction?.Invoke();

            if (!LimsUtil.IsOrgSelected)
            {
                // The popup push is started without being awaited.
                PopupNavigation.Instance.PushAsync(new SelectOrgPopup());
            }
        }

        /// <summary>
        /// Hides the loading page, then shows an alert and a separate failure notification before
        /// removing the progress notification with id 1.
        /// </summary>
        private void Sync_Failed()
        {
            RunOnUiThread(() => DependencyService.Get<ILoading>().HideLoadingPage());
            Notification.Alert("Sync Failed", TSpan.Day);
            Notification.ShowNotification(Constants.MAGICNUMBER_THREE, "Sync Failed", Constants.ALERT_CANNOTSYNC);
            Notification.CancelNotification(1);
        }

        /// <summary>
        /// Maps each environment to its key; any value not listed falls back to the DEV key.
        /// </summary>
        private static string GetAppKey(EnvironmentName name)
        {
            switch (name)
            {
                case EnvironmentName.DEV:
                    return APIKEY_DEV;
                case EnvironmentName.DT:
                    return APIKEY_DT;
                case EnvironmentName.QA:
                    return APIKEY_QA;
                case EnvironmentName.LIVE:
                    return APIKEY_LIVE;
                default:
                    return APIKEY_DEV;
            }
        }
    }
}
