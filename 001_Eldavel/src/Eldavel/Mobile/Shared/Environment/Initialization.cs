using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Api;
using Eldavel.Mobile.Shared.Api.Base;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Forms.Components.Network;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Shared.Environment
{
    /// <summary>
    /// Start-up of the shared library for an app: configuration, folders, the local database and
    /// the stored user; ClearDownAsync signs out and empties the local data.
    /// </summary>
    public class Initialization
    {
        private const string RESOURCE_SCHEMA = "Eldavel.Mobile.Shared.Data.Schema.sql";

        private static Initialization _instance;

        public static Initialization Instance => _instance ?? (_instance = new Initialization());

        private Initialization()
        {
        }

        public void Run(ApplicationConfig applicationConfig, ISyncServiceBase syncWrapper, ISyncData<object> syncData, ISyncService<object, object> syncTaskService, AppConfig appConfig)
        {
            AppSettings.AppSpecificConfig = applicationConfig;
            AppSettings.Initialize(appConfig);
            AppSettings.SyncWrapper = syncWrapper;
            AppSettings.SyncData = syncData;
            AppSettings.SyncTaskService = syncTaskService;

            AppSettings.LogFileDir = Path.Combine(AppSettings.AssetPath, AppSettings.LoggerFolderName);
            AppSettings.LogFilePath = Path.Combine(AppSettings.LogFileDir, AppSettings.LoggerFolderName + ".log");
            AppSettings.DBBackupPath = Path.Combine(AppSettings.AssetPath, AppSettings.BackupFolderName);

            CreateDatabase();

            // SyncService builds its timer from these settings the first time it is used.
            AppSettings.SyncSettings = SyncSettingData.SyncSettings;
            AppSettings.SyncSettings.DeviceNetwork = new NetworkStatus();

            AccountData.GetLocalUser();
        }

        /// <summary>
        /// Signs out on the server, then forgets the user and deletes the local database; the next
        /// Run creates it again with its fixed rows.
        /// </summary>
        public async Task<bool> ClearDownAsync()
        {
            try
            {
                var response = await AccountService.MobileLogoffAsync();
                AppSettings.ClearDown();
                File.Delete(AppSettings.DbPath);
                return response.Success;
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(Initialization), nameof(ClearDownAsync), ex.Message, ex, ex.StackTrace, false, true);
                return false;
            }
        }

        private static void CreateDatabase()
        {
            string script;
            using (var stream = typeof(Initialization).Assembly.GetManifestResourceStream(RESOURCE_SCHEMA))
            using (var reader = new StreamReader(stream))
            {
                script = reader.ReadToEnd();
            }

            // The script holds no ';' inside a value, so its statements split on ';'.
            var statements = string.Join("\n", script.Split('\n').Where(line => !line.TrimStart().StartsWith("--")))
                .Split(';')
                .Where(statement => !string.IsNullOrWhiteSpace(statement));

            using (var connection = new SQLiteConnection(AppSettings.DbPath))
            {
                connection.RunInTransaction(() =>
                {
                    foreach (var statement in statements)
                        connection.Execute(statement);
                });
            }
        }
    }
}
