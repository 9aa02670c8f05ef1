/*
 * Flattens one asset into a single row of IDs and names for its site, building, area, space, asset
 * type and organisation, along with the site address and the customer name.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class MapRecord
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public string Address { get; set; }
        public int AssetId { get; set; }
        public string AssetName { get; set; }
        public int AreaId { get; set; }
        public string AreaName { get; set; }
        public string SpaceName { get; set; }
        public int AssetTypeId { get; set; }
        public int OrgId { get; set; }
        public string CustomerName { get; set; }
    }
}
