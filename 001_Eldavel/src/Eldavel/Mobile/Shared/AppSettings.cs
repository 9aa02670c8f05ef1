/*
 * Holds process-wide static configuration: file and folder names from Initialize, the app-specific
 * config, and the API key with an optional user token. It also holds the signed-in user, the auth
 * cookie and service hooks for sync and image processing. Initialize should run before DbPath is
 * first read, because DbPath caches its value on that read. Assigning AppSpecificConfig resets the
 * API key, so SetUserToken must be called again afterwards to restore a token.
 */
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Api.Settings;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Environment;
using Eldavel.Mobile.Shared.Image;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;
using System;
using System.IO;
using System.Net;

namespace Eldavel.Mobile.Shared
{
    public static class AppSettings
    {
        /// <summary>
        /// The configured API key and the user token are joined with a colon.
        /// </summary>
        private const string TOKENFORMAT = "{0}:{1}";
        /// <summary>
        /// SaltKey is derived from this constant on every read.
        /// </summary>
        private const string ENCKEY = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// {4} is the app name and {1} a newline, so the result is the app name followed by
        /// version, environment and log level lines.
        /// </summary>
        private const string DEBUGINFO = "{4}{1}Application Version: {0}{1}Environment: {2}{1}LogLevel: {3}";

        private static ApplicationConfig _appConfig;
        private static string _apiKey;
        private static string _picPath = null;
        private static string _dbPath = null;
        private static SyncSettings _syncSettings = new SyncSettings();
        public delegate void PushMessage(string message);
        /// <summary>
        /// A callback that code elsewhere can set to receive critical alert messages; it stays null
        /// until assigned.
        /// </summary>
        public static PushMessage PushCriticalAlert { get; set; }

        /// <summary>
        /// User to the current app is using
        /// </summary>
        public static Apps App { get; private set; }

        public static ApplicationConfig AppSpecificConfig
        {
            get
            {
                return _appConfig;
            }
            // Reading value.ApiKey overwrites any token-combined key set earlier by SetUserToken.
            set
            {
                _appConfig = value;
                _apiKey = value.ApiKey;
            }
        }

        public static string LogFileDir { get; set; }

        public static string ApiKey
        {
            get
            {
                // Holds either the plain configured key or "key:token" after SetUserToken.
                return _apiKey;
            }
        }

        public static Cookie AuthCookie { get; internal set; }
        public static string LogFilePath { get; set; }

        public static string FileViewerUrl
        {
            get
            {
                return AppSpecificConfig?.FileViewerUrl;
            }
        }
        public static string ElearningViewerUrl { get
            {
                return AppSpecificConfig?.ElearningUrl;
            } }

        public static string LIMSUrl
        {
            get
            {
                return AppSpecificConfig?.LIMSUrl;
            }
        }

        public static string DatabaseFileName { get; private set; }
        public static string BackupFolderName { get; private set; }
        public static string LoggerFolderName { get; private set; }
        public static string BackUpFileName { get; private set; }
        public static string BackUpPicFileName { get; private set; }
        public static string PictureFileName { get; private set; }
        public static string PicturesPath { get => _picPath; set => _picPath = value; }
        public static string AssetPath
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            }
        }

        /// <summary>
        /// The path is cached on the first read, so later changes to DatabaseFileName or calls to
        /// Initialize do not affect it. If Initialize has set no path first, it combines the
        /// documents folder with DatabaseFileName.
        /// </summary>
        public static string DbPath { get { return (_dbPath = _dbPath ?? Path.Combine(AssetPath, DatabaseFileName)); } }
        public static string DBBackupPath { get; set; }
        public static string DomainUrl
        {
            get
            {
                return AppSpecificConfig?.ApiUrl;
            }
        }
        public static UserAccount LocalUser { get; set; }
        /// <summary>
        /// The hash is recomputed from ENCKEY on every access.
        /// </summary>
        public static string SaltKey { get { return Sha256HashUtility.GetKeyUsingString(ENCKEY); } }
        public static SyncSettings SyncSettings { get => _syncSettings; set => _syncSettings = value; }
        public static string DebugInfo
        {
            get
            {
                var logLevel = Eldavel.Mobile.Shared.Logging.Logger.LogLevel;
                // With app name "App", version 1.2 and environment "Test", the result is "App",
                // then lines "Application Version: 1.2", "Environment: Test" and "LogLevel: …".
                // Missing config values render as empty text.
                return string.Format(AppSettings.DEBUGINFO, AppSpecificConfig?.AppVersion, System.Environment.NewLine, AppSpecificConfig?.EnvName, logLevel.ToString(), AppSpecificConfig?.AppName);
            }
        }

        /// <summary>
        /// Not all apps will require image compression, so setting a signature prop for it here to save an App.Initialize signature change
        /// </summary>
        public static IImageProcessor<object> ImageProcessor { get; set; }
        public static ISyncService<object, object> SyncTaskService { get; set; }
        public static ISyncServiceBase SyncWrapper { get; set; }
        public static ISyncData<object> SyncData { get; set; }

        /// <summary>
        /// Clears the cookie and user only; the API key, including any token, is kept.
        /// </summary>
        public static void ClearDown()
        {
            AuthCookie = null;
            LocalUser = null;
        }

        public static void SetUserToken(string token)
        {
            // Without a config there is no base key to combine, so the current key is left as is.
            if (AppSpecificConfig == null)
                return;
            // A null token restores the plain key; key "K" with token "T" becomes "K:T".
            _apiKey = token == null ?
                AppSpecificConfig.ApiKey :
                string.Format(TOKENFORMAT, AppSpecificConfig.ApiKey, token);
        }

        public static void Initialize(AppConfig appConfig)
        {
            DatabaseFileName = appConfig.DbName;
            BackupFolderName = appConfig.BackupFolderName;
            LoggerFolderName = appConfig.LoggerFolderName;
            PictureFileName = appConfig.PictureDirectoryName;
            BackUpFileName = appConfig.BackUpFileName;
            BackUpPicFileName = appConfig.BackUpPicFileName;
            // The config path is taken only if DbPath has not yet been read or set, since a cached
            // path takes priority.
            if (_dbPath == null)
                _dbPath = appConfig.DbPath;
            App = appConfig.App;
        }

        /// <summary>
        /// A process-wide flag that anything in the app can read or set; it starts false.
        /// </summary>
        public static bool IsAlertShowed { get; set; } = false;
    }
}
