/*
 * Row model for the Building table keyed by BuildingId, with SiteId and OrgId as references by id
 * and IsHistory stored as an int.
 */
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS.DbModel
{
    [Table("Building")]
    public class BuildingTable
    {
        [PrimaryKey]
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public string Address { get; set; }

        public int SiteId { get; set; }
        public int OrgId { get; set; }
        public int IsHistory { get; set; }
        public string CustomerName { get; set; }

        protected const string TABLENAME = "Building";
    }
}
