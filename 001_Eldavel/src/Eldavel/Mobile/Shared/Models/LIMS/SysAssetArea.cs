/*
 * Holds an asset area's ID and name.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class SysAssetArea
    {
        public int AreaId { get; set; }
        public string AreaName { get; set; }
    }
}
