using System;
using Eldavel.Mobile.Shared.Models.IncidentManager.Sync;

namespace Eldavel.Mobile.Data
{
    /// <summary>
    /// Local storage of the incident manager. Its tables and files are not part of this tree and
    /// the download carries nothing to store (IMDownloadData.HasData is always false), so every
    /// member throws NotSupportedException; IMSync logs the exception per item.
    /// </summary>
    public static class IMSyncData
    {
        private const string ERR_NOTSUPPORTED = "The incident manager's local data is not part of this app";

        public static void InsertDownloadedData(IMDownloadData download)
        {
            throw new NotSupportedException(ERR_NOTSUPPORTED);
        }

        public static void DeleteUploadItemData(int incidentId)
        {
            throw new NotSupportedException(ERR_NOTSUPPORTED);
        }

        public static void DeleteAssociatedFiles(UploadIMItem item)
        {
            throw new NotSupportedException(ERR_NOTSUPPORTED);
        }
    }
}
