namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface IFileSystem
    {
        /// <summary>
        /// Writes the files into the zip archive at zipFilePath.
        /// </summary>
        void ExportZip(string[] files, string zipFilePath);
    }
}
