namespace Eldavel.Mobile.Models.Sync
{
    /// <summary>
    /// What the asset auditor asks for: changes since the last sync for the tasks it holds.
    /// </summary>
    public class DownloadData
    {
        public string LastSyncDate { get; set; }
        public int[] TaskIDs { get; set; }
    }

    /// <summary>
    /// Response of the asset-auditor download; nothing in this tree reads its content.
    /// </summary>
    public class DownloadAssetAuditorItems
    {
    }
}
