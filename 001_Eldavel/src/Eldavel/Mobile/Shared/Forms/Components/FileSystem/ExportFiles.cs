/*
 * Backs up the app's database, pictures and log files by copying them into a staging folder at
 * AppSettings.DBBackupPath, zipping them through the platform IFileSystem service and then
 * deleting the staging folder. ExportDataAsync is the entry point. It shows an alert, creates the
 * staging folder, waits, runs ExportDataProcess on a worker thread and logs any exception without
 * rethrowing it. ExportDataProcess works in a fixed order, because each zip step collects files
 * that earlier steps copied into the staging tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Eldavel.Mobile.Shared.Forms;
using Xamarin.Forms;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Logging;

namespace Eldavel.Mobile.Shared.Forms.Components.FileSystem
{
    public static class ExportFiles
    {
        /// <summary>
        /// Milliseconds the export waits after the "Exporting" alert before copying starts.
        /// </summary>
        const int DELAY_THREETHOUSAND = 3000;

        public static void CreateDirectory(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (directory.Exists)
                return;
            directory.Create();
        }

        /// <summary>
        /// Deletes recursively, including all contents, and does nothing when the path is absent.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public static async Task ExportDataAsync()
        {
            try
            {
                DependencyService.Get<INotification>().Alert("Exporting...!", TSpan.TShort);
                CreateDirectory(AppSettings.DBBackupPath);
                await Task.Delay(DELAY_THREETHOUSAND);
                // The copy runs off the calling thread; ConfigureAwait(true) resumes on the
                // captured context before the success alert is shown.
                await Task.Run(() => { ExportDataProcess(); }).ConfigureAwait(true);               
                DependencyService.Get<INotification>().Alert("Success", TSpan.TShort);
            }
            catch (Exception ex) when (ex != null)
            {
                // A failure at any step ends here, so the success alert is skipped and the caller
                // sees normal completion.
                Logger.LogException("FileSystem", "ExportData", ex.Message, ex, ex.StackTrace, false, true);
            }

        }

        public static void ExportDataProcess()
        {
            string DBBackupFilePath = System.IO.Path.Combine(AppSettings.DBBackupPath, AppSettings.DatabaseFileName);
            // Copies the live database byte for byte; FileMode.Create overwrites a copy left by an
            // earlier run.
            using (BinaryReader reader = new BinaryReader(new FileStream(AppSettings.DbPath, FileMode.Open)))
            using (BinaryWriter writer = new BinaryWriter(new FileStream(DBBackupFilePath, FileMode.Create)))
            {
                byte[] buff = new byte[2048];
                int readLenth;
                // Read returns 0 at end of stream, and only readLenth bytes are written, so the
                // last partial chunk is not padded. A 5000-byte file is copied as 2048, 2048 and
                // 904 bytes.
                while ((readLenth = reader.Read(buff, 0, buff.Length)) > 0)
                {
                    writer.Write(buff, 0, readLenth);
                }
            }
            // Position of the last '/' in the staging path, used to place the zips in its parent
            // folder: "/a/b/Backup" gives "/a/b".
            int i = AppSettings.DBBackupPath.LastIndexOf('/');

            if (AppSettings.PictureFileName != null)
            {

                string pathDir = System.IO.Path.Combine(AppSettings.DBBackupPath, AppSettings.PictureFileName);
                CreateDirectory(pathDir);
                //process only files present
                if (Directory.Exists(AppSettings.PicturesPath))
                {
                    // Recreates the picture subfolder tree under the staging folder so the file
                    // copies below have target directories.
                    foreach (string dirPath in Directory.GetDirectories(AppSettings.PicturesPath, "*", SearchOption.AllDirectories))
                    {
                        Directory.CreateDirectory(dirPath.StringReplace(AppSettings.PicturesPath, pathDir));
                    }
                }
                if (Directory.Exists(AppSettings.PicturesPath))
                {
                    foreach (string filePath in Directory.GetFiles(AppSettings.PicturesPath, "*.*", SearchOption.AllDirectories))
                    {
                        File.Copy(filePath, filePath.StringReplace(AppSettings.PicturesPath, pathDir), true);
                    }
                }

                string backupImages = AppSettings.DBBackupPath.Substring(0, i) + "/" + AppSettings.BackupFolderName + "/" + AppSettings.BackUpPicFileName;
                // Zips every .jpg under the whole staging tree, not only the picture copies.
                DependencyService.Get<IFileSystem>().ExportZip(Directory.GetFiles(AppSettings.DBBackupPath, "*.jpg", SearchOption.AllDirectories), backupImages);
            }
            string logFilePath = System.IO.Path.Combine(AppSettings.DBBackupPath, AppSettings.LoggerFolderName);
            CreateDirectory(logFilePath);
            CreateDirectory(AppSettings.LogFileDir);
            if (Directory.Exists(AppSettings.LogFileDir))
            {
                foreach (string filePath in Directory.GetFiles(AppSettings.LogFileDir, "*.*", SearchOption.AllDirectories))
                {
                    File.Copy(filePath, filePath.StringReplace(AppSettings.LogFileDir, logFilePath), true);
                }
            }
            // The main archive goes in the parent of the staging folder, so it survives the delete
            // below.
            string backupfileName = AppSettings.DBBackupPath.Substring(0, i) + "/" + AppSettings.BackUpFileName;
            // Union drops duplicate paths; .zip picks up any archive that already sits inside the
            // staging tree.
            DependencyService.Get<IFileSystem>().ExportZip(Directory.GetFiles(AppSettings.DBBackupPath, "*.log", SearchOption.AllDirectories)
                        .Union(Directory.GetFiles(AppSettings.DBBackupPath, "*.db", SearchOption.AllDirectories))
                        .Union(Directory.GetFiles(AppSettings.DBBackupPath, "*.zip", SearchOption.AllDirectories)).ToArray(), backupfileName);
            DeleteDirectory(AppSettings.DBBackupPath);


        }

    }
}
