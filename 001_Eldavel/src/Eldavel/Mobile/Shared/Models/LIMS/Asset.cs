/*
 * Holds an asset with the IDs of its building and asset type, and its area and space names as
 * text.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class Asset
    {
        public int AssetId { get; set; }
        public string AssetName { get; set; }
        public int BuildingId { get; set; }
        public int AssetTypeId { get; set; }
        public string AreaName { get; set; }
        public string SpaceName { get; set; }
    }
}
