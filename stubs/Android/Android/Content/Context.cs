// Stand-in for Android.Content (Mono.Android): Context, Intent and the package-manager types the LIMS head calls.
// The stand-in phone has one installed app (PackageName "com.lims.app", VersionName "1.0").
using System;
using System.Collections.Generic;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        /// <summary>Name of the notification system service (GetSystemService).</summary>
        public const string NotificationService = "notification";

        /// <summary>The installed app's package name and version, as the stand-in phone reports them.</summary>
        internal const string InstalledPackageName = "com.lims.app";
        internal const string InstalledVersionName = "1.0";

        // Permissions the user has granted to the app; they persist for the life of the process, as on a phone.
        private static readonly object PermissionGate = new object();
        private static readonly HashSet<string> GrantedPermissions = new HashSet<string>(StringComparer.Ordinal);

        private static readonly PackageManager SharedPackageManager = new PackageManager();
        private static readonly Android.App.NotificationManager SharedNotificationManager = new Android.App.NotificationManager();

        public virtual string PackageName => InstalledPackageName;

        public virtual PackageManager PackageManager => SharedPackageManager;

        public virtual object GetSystemService(string name)
        {
            return name == NotificationService ? SharedNotificationManager : null;
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException(nameof(permission));
            }
            lock (PermissionGate)
            {
                return GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        internal static void GrantPermission(string permission)
        {
            lock (PermissionGate)
            {
                GrantedPermissions.Add(permission);
            }
        }
    }

    /// <summary>An intent; the app only receives it in OnActivityResult.</summary>
    public class Intent
    {
        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1,
        Mnc = 0x2,
        Locale = 0x4,
        Touchscreen = 0x8,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// <summary>Only the app itself is installed on the stand-in phone.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Context.InstalledPackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = packageName, VersionName = Context.InstalledVersionName };
        }
    }
}
