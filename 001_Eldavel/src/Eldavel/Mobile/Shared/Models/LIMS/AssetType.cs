/*
 * Holds an asset type's ID and name with an organisation ID.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class AssetType
    {
        public int AssetTypeId { get; set; }
        public string AssetTypeName { get; set; }
        public int OrgId { get; set; }
    }
}
