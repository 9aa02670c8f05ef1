using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LMV
{
    /// <summary>
    /// A no-access attempt on one or more tasks of an entity; Tag holds the comma-separated task
    /// ids, and MarkNoAccess closes those tasks as completed with no access.
    /// </summary>
    [Table("Task_NoAccess")]
    public class TaskNoAccess
    {
        [PrimaryKey, AutoIncrement]
        public int NoAccessID { get; set; }
        public int EntityID { get; set; }
        public int ReasonID { get; set; }
        public string TimeStamp { get; set; }
        public string Comment { get; set; }
        public string Tag { get; set; }
        public bool MarkNoAccess { get; set; }
        public string SignatureBase { get; set; }
        public string SignedPerson { get; set; }
    }

    /// <summary>
    /// Row of Asset_Request: a barcode asked for an asset, sent with the next upload.
    /// </summary>
    public class AssetRequest
    {
        public int AssetRequestID { get; set; }
        public int AssetID { get; set; }
        public string Barcode { get; set; }
        public string RequestedDatetime { get; set; }
    }
}
