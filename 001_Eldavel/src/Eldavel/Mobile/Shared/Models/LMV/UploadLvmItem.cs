using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace Eldavel.Mobile.Shared.Models.LMV
{
    /// <summary>
    /// One upload of monitoring-visit work: a completed task with its asset, and the no-access
    /// attempts, signatures and asset requests waiting to go. Any part may be null.
    /// </summary>
    public class UploadLvmItem
    {
        public UploadLvmTaskItem Task { get; set; }
        public Attempts[] Attempts { get; set; }
        public Signatures[] Signatures { get; set; }
        public AssetRequest[] AssetRequests { get; set; }
    }

    public class UploadTaskItem
    {
        public int TaskID { get; set; }
        public int TaskStatusID { get; set; }
        public int EntityID { get; set; }
        public string Started { get; set; }
        public string Completed { get; set; }
        public string CompletionComments { get; set; }
    }

    /// <summary>
    /// The task sent with its asset; AssociatedTasks are the other completed tasks on the same
    /// entity. Associated and AssociatedNotComplete count the entity's other tasks.
    /// </summary>
    public class UploadLvmTaskItem : UploadTaskItem
    {
        public int AssetID { get; set; }
        public int Associated { get; set; }
        public int AssociatedNotComplete { get; set; }
        public UploadTaskItem[] AssociatedTasks { get; set; }
        public UploadAsset Asset { get; set; }
    }

    public class UploadAsset
    {
        public int AssetID { get; set; }
        public int BuildingID { get; set; }
        public int AssetTypeID { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string FurtherComments { get; set; }
        public int? AssetAreaID { get; set; }
        public string LongLat { get; set; }
        public int EntityID { get; set; }
        public UploadEntityPhoto[] Photos { get; set; }
        public UploadEntityNote[] Notes { get; set; }
        public UploadAssetResponse[] AssetResponses { get; set; }
        public UploadAssetAttributeValue[] AttributeValues { get; set; }
        public SamplesTaken[] AssetSamples { get; set; }
        /// <summary>
        /// "Red", "Amber" or "Green": the worst result among the responses.
        /// </summary>
        public string RAG { get; set; }
        /// <summary>
        /// Photos left out because their file could not be read.
        /// </summary>
        public int MissedPhotoCount { get; set; }
    }

    /// <summary>
    /// ImageContent is the picture file as base64, filled in just before the upload.
    /// </summary>
    public class UploadEntityPhoto
    {
        public string ImageName { get; set; }
        public string ImageType { get; set; }
        public string TimeStamp { get; set; }
        public string ImageContent { get; set; }
    }

    public class UploadEntityNote
    {
        public int NoteID { get; set; }
        public int EntityID { get; set; }
        public string Note { get; set; }
        public string Timestamp { get; set; }
    }

    public class UploadAssetResponse
    {
        public int TaskObsID { get; set; }
        public string ResponseJson { get; set; }
        public string RagResult { get; set; }
    }

    public class UploadAssetAttributeValue
    {
        public int AttributeValueID { get; set; }
        public string AttributeValue { get; set; }
        public int AssetID { get; set; }
    }

    /// <summary>
    /// A Task_NoAccess row sent with its photos. Tag holds the comma-separated ids of the tasks
    /// the attempt was for.
    /// </summary>
    public class Attempts : TaskNoAccess
    {
        public UploadEntityPhoto[] Photos { get; set; }
        public int MissedPhotoCount { get; set; }
    }

    /// <summary>
    /// A Signature row sent with the ids of the tasks it signs (from Map_Signature_Task).
    /// </summary>
    public class Signatures : TaskSignature
    {
        public int[] TaskIDs { get; set; }
    }
}
