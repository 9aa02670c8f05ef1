using System.Collections.Generic;
using Eldavel.Mobile.Shared.Network;

namespace Eldavel.Mobile.Shared.Sync
{
    // UpToDate comes first: a sync service that has not synchronised yet reads as up to date.
    public enum SyncStatus
    {
        UpToDate,
        NotAllowed,
        Uploading,
        Downloading,
        CannotConnect,
        Error,
        Successful
    }

    public delegate void SyncEvent();

    public delegate void SyncNotAllowed(bool isSynchronizing, NetworkState networkState);

    /// <summary>
    /// The app's sync: SyncService uploads, then downloads, through it.
    /// </summary>
    public interface ISyncServiceBase
    {
        bool DownloadSync(int? currentItemId);
        void UploadSync(int? currentItemId);
    }

    /// <summary>
    /// The app's local data that waits for upload.
    /// </summary>
    public interface ISyncData<T>
    {
        List<T> UploadItems { get; }
        T GetUploadItem(int id);
        bool HasIncompleteAudit();
        bool HasPendingUploads();
    }
}
