namespace Eldavel.Mobile.Shared.Models.IncidentManager.Sync
{
    /// <summary>
    /// Payload of one incident-manager download. LastSyncDate comes as "dd/MM/yyyy HH:mm:ss".
    /// </summary>
    public class IMDownloadData
    {
        public string LastSyncDate { get; set; }

        /// <summary>
        /// The payload carries no incident content that this app reads, so there is never data to
        /// store.
        /// </summary>
        public bool HasData()
        {
            return false;
        }
    }

    /// <summary>
    /// One finished incident sent to the server.
    /// </summary>
    public class UploadIMItem
    {
        public int IncidentID { get; set; }
    }
}
