/*
 * Data shapes for the sync upload payload. LIMSUploadData carries flat arrays of sites, buildings,
 * assets, areas, spaces and samples, plus CoC numbers. The element types can also nest: a site
 * holds buildings, a building holds assets, and an asset holds samples. The asset types form an
 * inheritance chain, so UploadingAsset carries every area field and every space field as well.
 */
using System.Linq;

namespace Eldavel.Mobile.Shared.Models.LIMS.Sync
{
    public class LIMSUploadData
    {
        public UploadSite[] Sites { get; set; }
        public UploadBuilding[] Buildings { get; set; }
        public UploadingAsset[] Assets { get; set; }
        public UploadingAssetArea[] AssetAreas { get; set; }
        public UploadingAssetSpace[] AssetSpaces { get; set; }
        public UploadSample[] Samples { get; set; }
        public string[] CocNos { get; set; }

        /// <summary>
        /// Unlike the download payload, a null array prints as null rather than []. CocNos is not
        /// included in this text.
        /// </summary>
        public override string ToString()
        {
            return "{" +
                $"'Sites': {(Sites != null ? "[" + string.Join(",", Sites?.Select(x => x.ToString())) + "]" : "null")}" +
                $", 'Buildings':{(Buildings != null ? "[" + string.Join(",", Buildings?.Select(x => x.ToString())) + "]" : "null")}" +
                $", 'Assets':{(Assets != null ? "[" + string.Join(",", Assets?.Select(x => x.ToString())) + "]" : "null")}" +
                $", 'AssetAreas':{(AssetAreas != null ? "[" + string.Join(",", AssetAreas?.Select(x => x.ToString())) + "]" : "null")}" +
                $", 'AssetSpaces':{(AssetSpaces != null ? "[" + string.Join(",", AssetSpaces?.Select(x => x.ToString())) + "]" : "null")}" +
                $", 'Samples':{(Samples != null ? "[" + string.Join(",", Samples?.Select(x => x.ToString())) + "]" : "null")}" +
                "}";
        }
    }

    public class UploadSite
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public int OrgId { get; set; }
        public UploadBuilding[] Buildings { get; set; }
    }

    public class UploadBuilding
    {
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public int SiteId { get; set; }
        public int OrgId { get; set; }
        public string Address { get; set; }
        public UploadingAsset[] Assets { get; set; }
    }

    /// <summary>
    /// Through UploadingAssetArea and UploadingAssetSpace, this type also has SpaceId, SpaceName,
    /// AreaId, AssetId, OrgId, AreaName and BuildingId.
    /// </summary>
    public class UploadingAsset : UploadingAssetArea
    {
        public string AssetName { get; set; }
        public int AssetTypeId { get; set; }
        public UploadSample[] Samples { get; set; }
    }

    public class UploadingAssetArea : UploadingAssetSpace
    {
        public string AreaName { get; set; }
        public int BuildingId { get; set; }
    }

    public class UploadingAssetSpace
    {
        public int SpaceId { get; set; }
        public string SpaceName { get; set; }
        public int AreaId { get; set; }
        public int AssetId { get; set; }
        public int OrgId { get; set; }
    }

    /// <summary>
    /// Each sample carries its own CocNo apart from the root CocNos array. DateOfSample is sent as
    /// a string rather than as a DateTime.
    /// </summary>
    public class UploadSample
    {
        public int SampleId { get; set; }
        public int AssetId { get; set; }
        public int AnalysisTypeId { get; set; }

        public string DateOfSample { get; set; }
        public int MatrixTypeId { get; set; }
        public int PrimaryOrgId { get; set; }
        public int SecondaryOrgId { get; set; }
        public string CocNo { get; set; }
        public decimal Temperature { get; set; }
        public string ClientReference { get; set; }
        public string Customer { get; set; }
    }
}
