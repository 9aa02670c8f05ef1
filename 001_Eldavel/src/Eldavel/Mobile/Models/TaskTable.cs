using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Models
{
    /// <summary>
    /// The Task columns the audit screens change; an update writes only these, so the other
    /// columns of the row keep their values.
    /// </summary>
    [Table("Task")]
    public class TaskTable
    {
        [PrimaryKey]
        public int TaskID { get; set; }
        public int TaskStatusID { get; set; }
        public string Started { get; set; }
        public string Completed { get; set; }
        public string CompletionComment { get; set; }
        public string SignedPerson { get; set; }
        public string SignatureBase64 { get; set; }
    }

    public class BulkTasks
    {
        public int TaskID { get; set; }
        public int AssetID { get; set; }
        public int EntityID { get; set; }
    }

    /// <summary>
    /// A signature kept per task in TaskSignatures, where the LMV signature (Signature table) is
    /// linked to its tasks through Map_Signature_Task.
    /// </summary>
    [Table("TaskSignatures")]
    public class Signature : Shared.Models.SharedLmvTM.TaskSignature
    {
        public int TaskID { get; set; }
    }
}
