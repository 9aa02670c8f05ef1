/*
 * Row model for the AssetArea table, tying an area and space name to a building, asset and
 * organisation; AreaId is the key and auto-incremented.
 */
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS.DbModel
{
    [Table("AssetArea")]
    public class AreaTable
    {
        [AutoIncrement]
        [PrimaryKey]
        public int AreaId { get; set; }
        public string AreaName { get; set; }
        public int BuildingId { get; set; }
        public int AssetId { get; set; }
        public int OrgId { get; set; }
        public string SpaceName { get; set; }

        protected const string TABLENAME = "AssetArea";
    }
}
