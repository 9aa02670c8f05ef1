namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    /// <summary>
    /// Android: shows a downloaded file (base64 content) to the user under the given title.
    /// </summary>
    public interface IFileDialogActivity
    {
        void FileDialogActivity(string base64, string title);
    }

    /// <summary>
    /// iOS: saves a downloaded file (base64 content) under the given name.
    /// </summary>
    public interface IDownloadFile
    {
        void DownloadFile(string base64, string fileName);
    }
}
