/*
 * Row model for the Asset table, keyed by AssetId, which unlike AreaTable's key has no
 * AutoIncrement attribute; area and space are stored by name.
 */
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS.DbModel
{
    [Table("Asset")]
    public class AssetTable
    {
        [PrimaryKey]
        public int AssetId { get; set; }
        public string AssetName { get; set; }
        public int BuildingId { get; set; }
        public int AssetTypeId { get; set; }
        public string AreaName { get; set; }
        public string SpaceName { get; set; }
        public int OrgId { get; set; }

        protected const string TABLENAME = "Asset";
    }
}
