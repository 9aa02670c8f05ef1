/*
 * Registered with DependencyService, this packs files into a new zip archive, each as a top-level
 * entry named by its file name.
 */
using System.IO;
using System.IO.Compression;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using LIMS.Droid.DependencyClasses;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileSystemService))]
namespace LIMS.Droid.DependencyClasses
{
    public class FileSystemService : IFileSystem
    {
        /// <summary>
        /// Replaces any archive at zipFilePath with one holding the files by their names.
        /// </summary>
        public void ExportZip(string[] files, string zipFilePath)
        {
            // Creates the folder if it is missing.
            Directory.CreateDirectory(Path.GetDirectoryName(zipFilePath));
            // Create mode fails when the file exists, so any older archive is removed first.
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            using (var archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }
        }
    }
}
