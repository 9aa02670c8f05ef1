/*
 * Row model for the Site table: a site name keyed by SiteId and owned by OrgId.
 */
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS.DbModel
{
    [Table("Site")]
    public class SiteTable
    {
        [PrimaryKey]
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public int OrgId { get; set; }

        protected const string TABLENAME = "Site";
    }
}
