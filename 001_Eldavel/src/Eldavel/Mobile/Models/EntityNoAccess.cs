using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Models
{
    /// <summary>
    /// One no-access record per building or asset entity; the columns use "Id" casing, unlike
    /// Task_NoAccess.
    /// </summary>
    [Table("Entity_NoAccess")]
    public class EntityNoAccess
    {
        [PrimaryKey, AutoIncrement]
        public int NoAccessId { get; set; }
        public int EntityId { get; set; }
        public int ReasonId { get; set; }
    }

    /// <summary>
    /// Row of sys_NoAccessReasons, also sent in the LMV download.
    /// </summary>
    public class NoAccessReason
    {
        public int ReasonID { get; set; }
        public string ReasonDescription { get; set; }
    }
}
